/*
 * Sends a request without a post body, with conReintentos set to false, and reduces the parsed
 * reply to a GenericRootObject for genericHandler. The reply carries only mensaje, so no token is
 * available. The token slot is therefore always passed as null, and the callback is cleared after
 * use.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestDebitoAutomaticoPGP : Scripts.Data.RequestOperacion
    {
        public RequestDebitoAutomaticoPGP(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel, null, false)
        {
            this.conReintentos = false;
            // The cast in webRequestParsedCallback relies on RootObject being the type registered
            // here.
            init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            if (res != null && res.mensaje != null)
            {
                // The token is passed as null because RootObject has no token property.
                genericHandler(new Data.RequestOperacion.GenericRootObject(null, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                // Reached when the reply is null or lacks mensaje; the result is all null, just as
                // on the other path apart from the status fields.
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

        }

    }

}
