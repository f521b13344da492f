/*
 * Handles the referral query response. Before init registers RootObject, the constructor marks the
 * request cacheable and tags it with OperationType.Referrals. webRequestParsedCallback forwards
 * the token and mensaje fields to genericHandler with the stored callback and then clears it. The
 * wsReferido list is mapped from the JSON and not read here.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using System.Collections.Generic;

    public class RequestConsultaReferidos : RequestOperacion
    {
        public RequestConsultaReferidos(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            base.conReintentos = false;
            // The request is made cacheable and tagged Referrals here; webRequestParsedCallback
            // passes that tag to genericHandler.
            base.cacheable = true;
            base.operationType = CacheModel.OperationType.Referrals;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                // The operationType set in the constructor is passed instead of None, unlike most
                // of the other request classes.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, base.operationType), this.callback);
            }
            else
            {
                // Even the all-null fallback keeps the Referrals tag, so it reaches genericHandler
                // on both paths.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, base.operationType), this.callback);
            }
            // Cleared after the handoff, so this instance cannot pass the callback a second time.
            this.callback = null;
        }

        /// <summary>
        /// This type, like RootObject and WsReferido here, carries the Serializable attribute.
        /// </summary>
        [Serializable]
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

        [Serializable]
        public class RootObject
        {
            public RequestConsultaReferidos.Mensaje mensaje { get; set; }

            public string token { get; set; }

            public List<RequestConsultaReferidos.WsReferido> wsReferido { get; set; }
        }

        /// <summary>
        /// Each entry describes one referral, including its state, dates and premioId; every field
        /// is a string.
        /// </summary>
        [Serializable]
        public class WsReferido
        {
            public string estado { get; set; }

            public string fecha_Creacion { get; set; }

            public string fechaPortabilidad { get; set; }

            public string fechaPremiacion { get; set; }

            public string nomReferido { get; set; }

            public string numBeneficiado { get; set; }

            public string numReferido { get; set; }

            public string premioId { get; set; }

            public string tcPortTransacEstado { get; set; }

            public string tcWsReferidoId { get; set; }
        }
    }
}
