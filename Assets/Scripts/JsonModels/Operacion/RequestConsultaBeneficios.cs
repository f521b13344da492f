/*
 * Handles the benefits query response. webRequestParsedCallback casts the parsed object, passes
 * its token and mensaje fields to genericHandler with the stored callback, then clears the
 * callback. The constructor turns conReintentos off and registers RootObject with init so the cast
 * finds the expected type. The premioResponse list is mapped from the JSON but is not read in this
 * class.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RequestConsultaBeneficios : RequestOperacion
    {
        public RequestConsultaBeneficios(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            base.conReintentos = false;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // Server values are forwarded only when both rootObject and mensaje are non-null.
            // Otherwise genericHandler gets a GenericRootObject of four nulls and
            // OperationType.None.
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), this.callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Cleared after the handoff, so a later call on this instance passes a null callback.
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

        public class PremioResponse
        {
            public string descripcion { get; set; }

            public string tcreferidopremioid { get; set; }
        }

        public class RootObject
        {
            public RequestConsultaBeneficios.Mensaje mensaje { get; set; }

            /// <summary>
            /// Each entry pairs a descripcion with a tcreferidopremioid, both kept as strings.
            /// </summary>
            public List<RequestConsultaBeneficios.PremioResponse> premioResponse { get; set; }

            public string token { get; set; }
        }
    }
}
