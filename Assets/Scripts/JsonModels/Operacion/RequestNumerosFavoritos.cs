/*
 * Requests a list of Listado entries and parses it into RootObject. The reply's token and mensaje
 * status are then reported to genericHandler together with the caller's callback. The constructor
 * sets conReintentos and then calls init<RootObject>(), which fixes the type that
 * webRequestParsedCallback casts rootObject to. The listado entries are not examined here; they
 * remain on the parsed rootObject for code that runs after the callback.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestNumerosFavoritos : RequestOperacion
    {
        public RequestNumerosFavoritos(string uri, Action callback, string loadingLabel) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {

            // The cast relies on init<RootObject>() in the constructor; a null rootObject becomes
            // a null root and takes the else branch.
            RootObject root = (RootObject)this.rootObject;

            // Success needs both root and mensaje; if mensaje is missing, the reply is treated
            // like an empty one even when listado is filled.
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
                // All-null values with OperationType.None, so the callback still reaches
                // genericHandler when nothing usable came back.
                genericHandler(new GenericRootObject
                    (
                        null,
                        null,
                        null,
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Clears the stored callback once it has been passed on, so a second call cannot hand
            // the same delegate over again.
            callback = null;
        }

        /// <summary>
        /// Only codResultado, mostrar and descripcion are copied into GenericRootObject; the
        /// remaining fields are kept only on the deserialized object.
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
        /// Every value, including puedeModificar and puedeEliminar, is typed as string, so readers
        /// compare text rather than booleans or numbers.
        /// </summary>
        public class Listado
        {
            public string codGrupo { get; set; }
            public string grupo { get; set; }
            public string desGrupo { get; set; }
            public string desLista { get; set; }
            public string codLista { get; set; }
            public string lista { get; set; }
            public string numero { get; set; }
            public string puedeModificar { get; set; }
            public string puedeEliminar { get; set; }
        }

        /// <summary>
        /// Only mensaje and token are checked in webRequestParsedCallback; nothing checks listado,
        /// so readers must allow for it being null.
        /// </summary>
        public class RootObject
        {
            public Mensaje mensaje { get; set; }
            public List<Listado> listado { get; set; }
            public string token { get; set; }
        }

    }
}
