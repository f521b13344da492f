/*
 * Describes a purchase-history reply and forwards its status, with the caller's callback, to
 * genericHandler. RootObject.retorno lists one Retorno per entry, but webRequestParsedCallback
 * reads only the status fields and never reads the list.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestHistorialCompras : RequestActualizacion
    {

        public class Retorno
        {
            public Retorno()
            {
            }

            public string area { get; set; }
            public string nombre_pais { get; set; }
            public int tcamtsuscripcionpaqueteid { get; set; }
            public int tcamtpaqueteid { get; set; }
            public string nombre_paquete { get; set; }
            /// <summary>
            /// num_celular is an int, so a value past 2,147,483,647 does not fit this property.
            /// </summary>
            public int num_celular { get; set; }
            public int tipo_recurrencia { get; set; }
            public int hora_recurrencia { get; set; }
            public string des_recurrencia { get; set; }
            public string fecha_ejecucion { get; set; }
            /// <summary>
            /// costo_paquete is text, not a number, so any arithmetic on it needs a parse first.
            /// </summary>
            public string costo_paquete { get; set; }
            public string estado { get; set; }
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

        public RequestHistorialCompras(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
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
                // Here any codResultado of 0 or more counts as success: 0 and 4 both give "0" as
                // the third argument, while -1 gives ("-1", "1"). Other handlers, such as
                // RequestEvaluarApp, require exactly 0.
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
