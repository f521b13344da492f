/*
 * Parses the reply of a coverage-zone query into RootObject, a list of ZonasDeCobertura plus a
 * mensaje block, and passes the mensaje status and the stored callback to genericHandler.
 * conReintentos is set to true before init registers RootObject, which webRequestParsedCallback
 * later casts rootObject back to. The callback field is cleared once the hand-off is done.
 */
using Scripts.DataModels;
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerZonasCoberturaDTH : Data.RequestOperacion
    {
        public RequestObtenerZonasCoberturaDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            if (response != null && response.mensaje != null)
            {
                // Only mensaje is read; the zone list is not touched in this method, the token
                // argument is passed as null and operationType is added.
                this.genericHandler(new GenericRootObject(null, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion, operationType), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

            // Set to null after either branch, so this instance no longer refers to the delegate
            // once it has been passed on.
            callback = null;
        }

        /// <summary>
        /// Each zone is three strings, provincia, ciudad and zona, with no numeric fields.
        /// </summary>
        public class ZonasDeCobertura
        {
            public ZonasDeCobertura()
            {

            }

            public string provincia { get; set; }
            public string ciudad { get; set; }
            public string zona { get; set; }
        }

        public class Mensaje
        {
            public Mensaje()
            {

            }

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
            public RootObject()
            {

            }

            public List<RequestObtenerZonasCoberturaDTH.ZonasDeCobertura> zonasDeCobertura { get; set; }
            public RequestObtenerZonasCoberturaDTH.Mensaje mensaje { get; set; }
        }


    }
}
