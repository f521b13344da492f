/*
 * Turns this request's parsed reply into a GenericRootObject for genericHandler, together with the
 * caller's callback. startUpdate is empty, so nothing is stored locally.
 */
using System;
using Scripts.Data;
namespace Scripts.JsonModels.Actualizacion
{
    public class RequestAgregarNumeroAfiliado : RequestActualizacion
    {
        public class RootObject
        {
            public int cod_error { get; set; }
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
        }

        public RequestAgregarNumeroAfiliado(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {//se ejecuta en main thread
            var o = (RootObject)rootObject;
            if (o != null)
            { 
                // cod_error is passed on as text and reduced to a status flag: 0 gives "0", and
                // any other code, such as 5, gives "1". An unparsed reply passes all nulls
                // instead.
                genericHandler(new GenericRootObject(null, o.cod_error.ToString(), 
                    o.cod_error == 0 ? "0" : "1", o.descripcionError), callback);
            }
            else
            {
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }
            // The callback has already been handed to genericHandler. Clearing it here means this
            // object cannot pass it on again.
            callback = null;
        }

        public override void startUpdate()
        {
        }
    }
}
