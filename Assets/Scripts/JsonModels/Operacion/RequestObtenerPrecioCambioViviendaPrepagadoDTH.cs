/*
 * Fetches a single costoCambioVivienda value into RootObject and reports the mensaje status to
 * genericHandler with the caller's callback. On success the operation type is this.operationType
 * and the token is null. If root or mensaje is missing, all values are null and the type is
 * OperationType.None. The cost itself is left on rootObject and is not read here.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerPrecioCambioViviendaPrepagadoDTH : RequestOperacion
    {
        public RequestObtenerPrecioCambioViviendaPrepagadoDTH(string uri, Action callback, string loadingLabel) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {

            // A null rootObject becomes a null root and takes the fallback branch.
            RootObject root = (RootObject)this.rootObject;

            // Both root and mensaje are required before any status value is read.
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
                // Fallback that still hands the callback to genericHandler, with no operation
                // type.
                genericHandler(new GenericRootObject
                    (
                        null,
                        null,
                        null,
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Drops the callback after handing it off, so a later call forwards null.
            callback = null;
        }

        /// <summary>
        /// Only codResultado, mostrar and descripcion are forwarded.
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

        public class RootObject
        {
            /// <summary>
            /// Kept as a string, so arithmetic on the cost needs parsing first.
            /// </summary>
            public string costoCambioVivienda { get; set; }
            public Mensaje mensaje { get; set; }
        }
    }
}
