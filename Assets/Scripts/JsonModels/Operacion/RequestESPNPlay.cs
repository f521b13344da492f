/*
 * Sends a request without a post body, with conReintentos set to false, and parses a reply that
 * carries a url and a mensaje. webRequestParsedCallback passes the mensaje status fields to
 * genericHandler with the callback, then clears the callback. The url is not read here and stays
 * on rootObject.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestESPNPlay : Scripts.Data.RequestOperacion
    {
        public RequestESPNPlay(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel, null, false)
        {
            this.conReintentos = false;
            init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject) this.rootObject;

            if (res != null && res.mensaje != null)
            {
				// string.Empty fills the token slot because RootObject has no token property. The
				// fallback below passes null instead, so the two paths differ in that slot.
				genericHandler(new Data.RequestOperacion.GenericRootObject(string.Empty, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                // Used when the reply is null or has no mensaje.
                genericHandler(new Data.RequestOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Cleared after use, so a repeated run on this instance passes null to genericHandler.
            callback = null;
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

            /// <summary>
            /// Not read in this class.
            /// </summary>
            public string url { get; set; }

            public Mensaje mensaje { get; set; }
        }

    }

}
