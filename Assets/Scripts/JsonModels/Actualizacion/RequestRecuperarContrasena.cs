/*
 * Maps the reply to a password-recovery request onto a GenericRootObject and passes it, with the
 * caller's callback, to genericHandler. init receives RootObject, so the later cast matches.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestRecuperarContrasena : RequestActualizacion
    {
        public RequestRecuperarContrasena(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        /// <summary>
        /// The result is built from cod_error alone, with descripcionError as the last argument: 0
        /// gives ("0", "0") and -5 gives ("-5", "1"). estado is ignored, and a null reply gives
        /// four nulls. callback is cleared afterwards.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            RootObject jRootObject = (RootObject)this.rootObject;
            if (jRootObject != null)
            {
                this.genericHandler(new GenericRootObject(null, jRootObject.cod_error.ToString(), jRootObject.cod_error == 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }
            this.callback = null;
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public class RootObject
        {
            public RootObject()
            {
            }

            public int cod_error { get; set; }
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
        }
    }
}
