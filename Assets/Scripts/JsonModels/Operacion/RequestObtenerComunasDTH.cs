/*
 * Fetches Comuna entries, each a code and a description, into RootObject. It hands the result
 * code, display flag and description from mensaje to genericHandler together with the caller's
 * callback. A successful reply is tagged with this.operationType and a null token. A reply with no
 * root or no mensaje is reported as all nulls with OperationType.None. The comunas list itself is
 * left on rootObject and is not checked here.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerComunasDTH : RequestOperacion
    {
        public RequestObtenerComunasDTH(string uri, Action callback, string loadingLabel) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {

            // If rootObject is null the cast yields null, which leads to the fallback branch.
            RootObject root = (RootObject)this.rootObject;

            // The mensaje block must be present; a reply with comunas but no mensaje still counts
            // as empty.
            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject
                    (
                        null, //Setearlo en null o le quedará la misma del request anterior.
                        root.mensaje.codResultado,
                        root.mensaje.mostrar,
                        root.mensaje.descripcion,
                        this.operationType
                    ), callback);
            }
            else
            {
                // Fallback that still delivers the callback through genericHandler, with no
                // operation type attached.
                genericHandler(new GenericRootObject
                    (
                        null,
                        null,
                        null,
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Clears the reference so the same callback is not passed on again by a later call.
            callback = null;
        }

        /// <summary>
        /// Status block; three of its fields feed GenericRootObject and the rest stay on the parsed
        /// object.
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
        /// Code and description, both strings.
        /// </summary>
        public class Comuna
        {
            public string codComuna { get; set; }
            public string descripcion { get; set; }
        }

        /// <summary>
        /// There is no token here, so the success branch passes null for it.
        /// </summary>
        public class RootObject
        {
            public Mensaje mensaje { get; set; }
            public List<Comuna> comunas { get; set; }
        }
    }
}
