/*
 * Background fetch of the suscripcionesActivasMTH list, with retries and the Usage operation type,
 * parsed into the nested RootObject. The parse callback only fires the callback. mensaje is not
 * checked here, so callers read rootObject, including its result code, themselves.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using System.Collections.Generic;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestMisConsumosDTHBackground : RequestOperacionBackground {

        /// <summary>
        /// loadingLabel defaults to null and caching to true; unlike RequestMisConsumosBackground,
        /// there is no forced-save option.
        /// </summary>
        public RequestMisConsumosDTHBackground(string uri, Action callback, string loadingLabel = null, bool isCacheable = true)
            : base(uri, callback, loadingLabel) {
            conReintentos = true;
            cacheable = isCacheable;
            operationType = CacheModel.OperationType.Usage;
            this.init<RootObject>();
        }
            
        public override void webRequestParsedCallback ()
		{
            // Runs even when nothing was parsed, then callback is cleared so it fires at most
            // once.
            if (callback != null)
                callback();
            callback = null;
		}

        /// <summary>
        /// The day counts are ints and read 0 when a key is missing; the dates stay strings in
        /// whatever format the server sends.
        /// </summary>
        public class SuscripcionesActivasMTH
        {
            public SuscripcionesActivasMTH()
            {
            }

            public string benefitCode { get; set; }
            public string phone { get; set; }
            public string promotion { get; set; }
            public string promotionStartDate { get; set; }
            public string subscriptionStartIn { get; set; }
            public string subscriptionValidUntil { get; set; }
            public string target { get; set; }
            public int totalDias { get; set; }
            public int totalDiasConsumidos { get; set; }
            public int totalDiasDisponibles { get; set; }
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

            public List<SuscripcionesActivasMTH> suscripcionesActivasMTH { get; set; }
            public Mensaje mensaje { get; set; }
        }
            
	}

}
