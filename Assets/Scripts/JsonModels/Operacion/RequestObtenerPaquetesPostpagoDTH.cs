/*
 * Parses a reply holding a list of PaquetesDisponible and a mensaje into RootObject. Once parsing
 * is done, it only invokes the caller's callback. No status is passed to genericHandler, so the
 * callback must read rootObject itself, including mensaje, to learn the outcome.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerPaquetesPostpagoDTH : RequestOperacion
    {
        public RequestObtenerPaquetesPostpagoDTH(string uri, Action callback, string loadingLabel) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // Guarded because the callback is cleared just below; a repeated call does nothing.
            if (this.callback != null)
                this.callback();

            // Ensures the callback fires at most once through this method.
            callback = null;
        }

        /// <summary>
        /// Both values are strings.
        /// </summary>
        public class PaquetesDisponible
        {
            public string palabraClave { get; set; }
            public string paquete { get; set; }
        }

        public class Mensaje
        {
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
            public List<PaquetesDisponible> paquetesDisponibles { get; set; }
            /// <summary>
            /// Not checked here; callers read it from rootObject.
            /// </summary>
            public Mensaje mensaje { get; set; }
        }
    }
}
