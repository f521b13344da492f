/*
 * Sends the emergency top-up and reduces its parsed reply to a GenericRootObject built from the
 * token and from mensaje's result code, display flag and description. The constructor turns
 * retries off and names the reply type. After parsing, webRequestParsedCallback reads the parsed
 * object, hands it with the stored callback to genericHandler and then clears the callback.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    /// <summary>
    /// Emergency (SOS) top-up of the chosen amount; the reply goes to the common handler.
    /// </summary>
    public class RequestTopUpSos : RequestOperacion
    {
        public RequestTopUpSos(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject root = (RootObject)this.rootObject;

            // A reply with no mensaje is handled like a missing reply: all four values go as null,
            // even a token that was sent.
            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject(root.token, root.mensaje.codResultado,
                    root.mensaje.mostrar, root.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }

            callback = null;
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
            public Mensaje mensaje { get; set; }
            public string token { get; set; }
        }
    }
}
