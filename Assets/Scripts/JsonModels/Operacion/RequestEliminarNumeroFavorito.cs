/*
 * Sends a request without a post body and reduces the parsed reply to a GenericRootObject holding
 * the token, codResultado, mostrar and descripcion, which goes with the callback to
 * genericHandler. The constructor sets conReintentos and registers RootObject with init. The
 * callback is cleared after use. numAutorizacion is parsed but never read here.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestEliminarNumeroFavorito : Scripts.Data.RequestOperacion
    {
        public RequestEliminarNumeroFavorito(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel, null, false)
        {
            this.conReintentos = true;
            // The cast in webRequestParsedCallback relies on RootObject being the type registered
            // here.
            init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            // When the reply is null or lacks mensaje, the all-null result is used and the token
            // is dropped.
            if (res != null && res.mensaje != null)
            {
                genericHandler(new Data.RequestOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new Data.RequestOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Cleared after use, so a second run on this instance passes null to genericHandler.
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

            public Mensaje mensaje { get; set; }

            /// <summary>
            /// Not read in this class; it stays on rootObject.
            /// </summary>
            public string numAutorizacion { get; set; }

            public string token { get; set; }
        }

    }
}
