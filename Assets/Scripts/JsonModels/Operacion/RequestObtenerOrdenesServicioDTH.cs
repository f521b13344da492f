/*
 * Fetches OrdenesServicio entries into RootObject. By default it reports the mensaje status to
 * genericHandler with the caller's callback: this.operationType on success, or all nulls with
 * OperationType.None when root or mensaje is missing. When ignoreErrorState is set at
 * construction, the reply is not examined and the callback runs directly, whatever the reply
 * holds.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerOrdenesServicioDTH : RequestOperacion
    {
        /// <summary>
        /// Fixed at construction and defaults to false; it chooses between the direct-callback path
        /// and the genericHandler path.
        /// </summary>
        private readonly bool ignoreErrorState;
        public RequestObtenerOrdenesServicioDTH(string uri, Action callback, string loadingLabel, bool ignoreErrorState = false) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            this.ignoreErrorState = ignoreErrorState;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // On this path genericHandler is never called and the method returns before the
            // callback is cleared, so the reference stays set after the call.
            if (ignoreErrorState)
            {
                if (this.callback != null)
                    this.callback();

                return;
            }

            // A null rootObject casts to null and leads to the fallback branch.
            RootObject root = (RootObject)this.rootObject;

            // mensaje must exist; a reply with ordenesServicio but no mensaje is handled like an
            // empty one.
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
                // Fallback with no operation type, so genericHandler still gets the callback.
                genericHandler(new GenericRootObject
                    (
                        null,
                        null,
                        null,
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Reached only on the genericHandler path; it drops the callback reference.
            callback = null;
        }

        /// <summary>
        /// Every value, including ids and creado_el, is a string.
        /// </summary>
        public class OrdenesServicio
        {
            public string id_orden_servicio { get; set; }
            public string id_venta { get; set; }
            public string estado { get; set; }
            public string creado_el { get; set; }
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

        /// <summary>
        /// RequestObtenerOrdenesServicioDTHBackground also parses into this type, so changing it
        /// affects both requests.
        /// </summary>
        public class RootObject
        {
            public List<OrdenesServicio> ordenesServicio { get; set; }
            public Mensaje mensaje { get; set; }
        }
    }
}
