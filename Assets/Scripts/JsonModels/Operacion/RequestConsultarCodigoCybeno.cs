/*
 * Handles the response that carries codigoCybeno and terminos. The constructor turns conReintentos
 * off and registers RootObject with init so the cast finds that type. webRequestParsedCallback
 * forwards the token and mensaje fields to genericHandler with the stored callback and then clears
 * it. The code and terms text stay on the parsed object and are not read in this class.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;

    /// <summary>
    /// Query that returns a Cybeno code and its terms text.
    /// </summary>
    public class RequestConsultarCodigoCybeno : RequestOperacion
    {
        public RequestConsultarCodigoCybeno(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            // Retries are disabled for this query, as they are for the purchase requests.
            base.conReintentos = false;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // Without both rootObject and mensaje, genericHandler gets four nulls and
            // OperationType.None.
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), this.callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Cleared after the handoff, so a repeated parse callback on this instance forwards a
            // null callback.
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
        /// codigoCybeno and terminos are plain strings; the only fields forwarded are token and the
        /// three mensaje values.
        /// </summary>
        public class RootObject
        {
            public string codigoCybeno { get; set; }

            public RequestConsultarCodigoCybeno.Mensaje mensaje { get; set; }

            public string terminos { get; set; }

            public string token { get; set; }
        }
    }
}
