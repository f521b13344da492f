/*
 * Describes a recurring-payment history reply and reports its status through genericHandler,
 * together with the caller's callback. Each Retorno is one list entry under RootObject.retorno,
 * and webRequestParsedCallback does not look at them.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestHistorialPagosRecurrentes : RequestActualizacion
    {
        public class Retorno
        {
            public Retorno()
            {
            }

            /// <summary>
            /// An entry's fecha and hora are separate strings, and RootObject also has a fecha of
            /// its own; these are distinct fields.
            /// </summary>
            public string fecha { get; set; }
            public string hora { get; set; }
            /// <summary>
            /// montof is text, so parse it before doing arithmetic with it.
            /// </summary>
            public string montof { get; set; }
            public string operacion { get; set; }
            public string descripcion { get; set; }
            public string emisor { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {
            }

            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }

        }

        public RequestHistorialPagosRecurrentes(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            RootObject jRootObject = (RootObject)this.rootObject;
            if (jRootObject != null)
            {
                // A codResultado of 0 or more maps to "0" in the third argument and a negative one
                // maps to "1": 12 gives ("12", "0") and -2 gives ("-2", "1"). A null reply sends
                // four nulls.
                this.genericHandler(new GenericRootObject(null, jRootObject.codResultado.ToString(), jRootObject.codResultado >= 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }
            this.callback = null;
        }
    }
}
