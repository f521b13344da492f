/*
 * Posts a request with conReintentos set to false and registers RootObject with init. Once parsing
 * finishes, webRequestParsedCallback calls the callback without looking at rootObject and without
 * using genericHandler, then clears it. Any result code in mensaje, along with numAutorizacion and
 * numReferenciaPago, is therefore left on rootObject for the callback to examine.
 * RequestRootObject lists request fields but is not built in this class.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestCredixDTH : Scripts.Data.RequestPostOperacion
    {

        public RequestCredixDTH(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        {
            this.conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // No status check runs here, so the callback is called for a success reply, an error
            // reply and a reply that failed to parse alike.
            if (this.callback != null)
            {
                this.callback();
            }

            // Clearing the callback means a second run on this instance does not call it again.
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

        public class RootObject
        {

            public RootObject()
            {
            }

            public string numAutorizacion { get; set; }

            public string numReferenciaPago { get; set; }
  
            /// <summary>
            /// Not read in this class; unlike the other requests, the status is never passed to
            /// genericHandler.
            /// </summary>
            public Mensaje mensaje { get; set; }
        }

        /// <summary>
        /// Not used by this class; the constructor takes the body already as the postData string.
        /// Every field is a string, including importeTotal and numCuotas.
        /// </summary>
        public class RequestRootObject
        {

            public RequestRootObject()
            {
            }

            public string codPais { get; set; }

            public string numTelefono { get; set; }

            public string version { get; set; }

            public string token { get; set; }

            public string canal { get; set; }

            public string numTarjeta { get; set; }

            public string numCVV { get; set; }

            public string fechaVencimiento { get; set; }

            public string importeTotal { get; set; }

            public string numCuotas { get; set; }
        }

    }

}
