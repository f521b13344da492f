/*
 * Sends one request, reads its JSON reply into RootObject, and reduces that reply to a
 * GenericRootObject. That object carries the token plus the codResultado, mostrar and descripcion
 * of mensaje, and is passed with the caller's callback to genericHandler. The constructor must
 * call init<RootObject>(), because webRequestParsedCallback later casts rootObject to this exact
 * type. It sets conReintentos to false, where the sibling request classes set it to true.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestNuevaConsulta : RequestOperacion
    {
        public RequestNuevaConsulta(string uri, Action callback, string loadingLabel) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = false;
            init<RootObject>();
        }
        
        public override void webRequestParsedCallback()
        {

            // A null rootObject survives the cast as null and ends up in the else branch below.
            RootObject root = (RootObject)this.rootObject;

            // Both the root and its mensaje must exist; a reply that lacks mensaje is handled the
            // same as no reply at all.
            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject
                    (
                        root.token,
                        root.mensaje.codResultado,
                        root.mensaje.mostrar,
                        root.mensaje.descripcion,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }
            else
            {
                // Fallback with all four values null and OperationType.None, so genericHandler
                // still receives the callback on an empty or malformed reply.
                genericHandler(new GenericRootObject
                    (
                        null, 
                        null, 
                        null, 
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Releases the delegate after handing it off; a repeated call would pass null to
            // genericHandler instead of running the callback twice.
            callback = null;
        }

        /// <summary>
        /// Status block of the reply; only codResultado, mostrar and descripcion are forwarded, and
        /// the other fields stay on the parsed object.
        /// </summary>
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

        /// <summary>
        /// Top-level reply shape; token is forwarded as the first GenericRootObject argument.
        /// </summary>
        public class RootObject
        {
            public Mensaje mensaje { get; set; }
            public string descripcion { get; set; }
            public string casoid { get; set; }
            public string token { get; set; }
        }
    }
}
