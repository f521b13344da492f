/*
 * Handles the response to a third-party purchase by passing the parsed token, result code, display
 * flag and description to genericHandler together with the stored callback. The constructor turns
 * conReintentos off and registers RootObject with init, so the cast in webRequestParsedCallback
 * matches the parsed type.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using UnityEngine;

    public class RequestCompraTerceros : RequestOperacion
    {
        public RequestCompraTerceros(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            base.conReintentos = false;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // If rootObject or mensaje is null, genericHandler gets a GenericRootObject with all
            // four text fields null, and the callback is still passed along.
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), this.callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Clearing callback after the handoff means that a second call on this instance passes
            // genericHandler a null callback.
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
        /// numAutorizacion is mapped from the response, but webRequestParsedCallback forwards only
        /// token and the mensaje fields.
        /// </summary>
        public class RootObject
        {
            public RequestCompraTerceros.Mensaje mensaje { get; set; }

            public string numAutorizacion { get; set; }

            public string token { get; set; }
        }
    }
}
