/*
 * Posts a terms-acceptance request and, once the response is parsed, runs the stored callback
 * whatever the response contains. The constructor turns conReintentos off and registers RootObject
 * with init. webRequestParsedCallback never reads the parsed object and never calls
 * genericHandler, so the result codes in mensaje are not checked here.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using System;
    using UnityEngine;

    public class RequestConfirmarTerminosDTH : RequestPostOperacion
    {
        public RequestConfirmarTerminosDTH(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            base.conReintentos = false;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            // The null check lets callers pass no callback. Clearing it afterward makes a repeated
            // parse callback on this instance do nothing.
            if (this.callback != null)
            {
                this.callback();
            }
            this.callback = null;
        }

        public class Mensaje
        {
            public string clase { get; set; }

            public string codResultado { get; set; }

            public string descripcion { get; set; }

            public string estadoRecarga { get; set; }

            public string excepcion { get; set; }

            public string metodo { get; set; }

            public string modulo { get; set; }

            public string mostrar { get; set; }

            public string origen { get; set; }

            public string tipoExcepcion { get; set; }

            public string tuxedoEjecutado { get; set; }

            public string tuxedoRespuesta { get; set; }
        }

        public class RequestRootObject
        {
            public bool aceptaTerminos { get; set; }

            public string canal { get; set; }

            public string codPais { get; set; }

            public string correoElectronico { get; set; }

            public string numContrato { get; set; }
        }

        /// <summary>
        /// Only mensaje is mapped from the response. It has no token field, so this request leaves
        /// Session.token unchanged.
        /// </summary>
        public class RootObject
        {
            public RequestConfirmarTerminosDTH.Mensaje mensaje { get; set; }
        }
    }
}
