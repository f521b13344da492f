/*
 * Handles the package query response. The constructor turns conReintentos on and registers
 * RootObject with init. When the response is parsed, webRequestParsedCallback casts
 * base.rootObject, passes its token and mensaje fields to genericHandler with the stored callback,
 * and clears that callback. The paquetes list is mapped from the JSON and left on the parsed
 * object.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RequestConsultaPaquetes : RequestOperacion
    {
        public RequestConsultaPaquetes(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            // Retries are enabled for this query, unlike the purchase requests, which disable
            // them.
            base.conReintentos = true;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // A response missing mensaje takes the same fallback as a null rootObject:
            // genericHandler gets four nulls and OperationType.None.
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), this.callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Cleared after the handoff, so a second call on this instance forwards a null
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
        /// fechaAlta, fechaVencimiento and cantidad arrive as strings and stay unparsed.
        /// </summary>
        public class Paquete
        {
            public string cantidad { get; set; }

            public string descPromocion { get; set; }

            public string fechaAlta { get; set; }

            public string fechaVencimiento { get; set; }

            public string promocion { get; set; }

            public string tipoPromocion { get; set; }
        }

        public class RootObject
        {
            public RequestConsultaPaquetes.Mensaje mensaje { get; set; }

            public List<RequestConsultaPaquetes.Paquete> paquetes { get; set; }

            public string token { get; set; }
        }
    }
}
