/*
 * Posts a query whose reply holds a list of Suscripcion entries and reduces that reply to the
 * shared result shape. The constructor sets conReintentos and hands RootObject to init. Once the
 * reply is parsed, webRequestParsedCallback casts rootObject back to RootObject, copies the token
 * and three Mensaje fields into a GenericRootObject, and passes that with the callback to
 * genericHandler. It then clears the callback. The suscripcion list is never read here and stays
 * on rootObject.
 */
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
    public class RequestConsultarPagoRecurrente : Scripts.Data.RequestPostOperacion
    {
        public RequestConsultarPagoRecurrente(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        {
            this.conReintentos = true;
            // The type given to init has to match the cast in webRequestParsedCallback; if
            // rootObject held any other non-null type, that cast would throw InvalidCastException.
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            // A null reply, or a reply without mensaje, falls to the all-null GenericRootObject,
            // so genericHandler still gets a result and the token is dropped.
            if (res != null && res.mensaje != null)
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Once the callback has been handed on, it is cleared, so a second run of this method
            // on the same instance passes null to genericHandler.
            callback = null;
        }

        public class Mensaje
        {

            public Mensaje()
            {
            }

            public string codResultado { get; set; }

            public string mostrar { get; set; }

            public string descripcion { get; set; }

            public string origen { get; set; }

            public string clase { get; set; }

            public string metodo { get; set; }

            public string modulo { get; set; }

            public string excepcion { get; set; }

            public string tuxedoEjecutado { get; set; }

            public string tuxedoRespuesta { get; set; }

            public string estadoRecarga { get; set; }

            public string tipoExcepcion { get; set; }
        }

        public class Suscripcion
        {

            public Suscripcion()
            {
            }

            public string fechaCicloFacturacion { get; set; }

            public int id { get; set; }

            public string tipoRecurrencia { get; set; }

            public string descripcionEstado { get; set; }

            public int numTelefonoDestino { get; set; }

            public string tarjeta { get; set; }

            public string proximaFechaEjecucion { get; set; }

            public string token_tarjeta_afiliada { get; set; }

            public int dia_recurrencia { get; set; }

            public int hora_recurrencia { get; set; }
        }

        /// <summary>
        /// Only mensaje and token are read from this object; the suscripcion list is left for
        /// whoever reads rootObject.
        /// </summary>
        public class RootObject
        {

            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }

            public List<Suscripcion> suscripcion { get; set; }

            public string token { get; set; }
        }

    }

}
