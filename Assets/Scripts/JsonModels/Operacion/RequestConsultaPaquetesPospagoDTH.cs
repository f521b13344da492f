/*
 * Handles the postpaid package query response. The constructor turns conReintentos on and
 * registers RootObject with init. webRequestParsedCallback sends the result code, display flag and
 * description to genericHandler with the stored callback, then clears it. paquetesDisponibles is
 * mapped from the JSON but not read here.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RequestConsultaPaquetesPospagoDTH : RequestOperacion
    {
        public RequestConsultaPaquetesPospagoDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            base.conReintentos = true;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                // Passes null as the token because this RootObject has none. It also passes
                // base.operationType, which this constructor does not set, so the value is
                // whatever RequestOperacion holds.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, base.operationType), this.callback);
            }
            else
            {
                // The fallback uses OperationType.None rather than base.operationType, so the two
                // branches can tag the result differently.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Cleared after the handoff, so a repeated call on this instance passes a null
            // callback.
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

        /// <summary>
        /// Each entry pairs a palabraClave with a paquete name, both strings.
        /// </summary>
        public class PaqueteDisponible
        {
            public string palabraClave { get; set; }

            public string paquete { get; set; }
        }

        public class RootObject
        {
            public RequestConsultaPaquetesPospagoDTH.Mensaje mensaje { get; set; }

            public List<RequestConsultaPaquetesPospagoDTH.PaqueteDisponible> paquetesDisponibles { get; set; }
        }
    }
}
