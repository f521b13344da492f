/*
 * Requests the line's last calls with retries on and parses the reply as a RootObject holding a
 * status mensaje, the call events and a new token. After parsing, webRequestParsedCallback wraps
 * the token and the status fields in a GenericRootObject and passes it, with the stored callback,
 * to genericHandler, then clears the callback. The events themselves are not read here.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    /// <summary>
    /// Request for the line's last calls; the token from the response is passed on to the
    /// common handler.
    /// </summary>
    public class RequestUltimasLlamadas : RequestOperacion
    {
        public RequestUltimasLlamadas(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject root = (RootObject)this.rootObject;

            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject(root.token, root.mensaje.codResultado,
                    root.mensaje.mostrar, root.mensaje.descripcion), callback);
            }
            else
            {
                // Reached when nothing was parsed or mensaje is missing; a token sent without
                // mensaje is dropped too.
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }

            // The handler already received the delegate as an argument, so clearing the field does
            // not stop that call.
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

        public class Evento
        {
            public string destino { get; set; }
            /// <summary>
            /// Date, time and amount come as strings, and this class does no parsing or formatting
            /// of them.
            /// </summary>
            public string fechaEvento { get; set; }
            public string horaEvento { get; set; }
            public string formatoCantidad { get; set; }
        }

        public class RootObject
        {
            public Mensaje mensaje { get; set; }
            /// <summary>
            /// Can be null when the server sends no calls.
            /// </summary>
            public List<Evento> evento { get; set; }
            public string token { get; set; }
        }
    }
}
