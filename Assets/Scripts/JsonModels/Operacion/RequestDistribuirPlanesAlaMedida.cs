/*
 * Posts a request and turns the parsed reply's token and status into a GenericRootObject, which
 * goes with the callback to genericHandler. The callback is cleared afterwards. Unlike the other
 * requests, the constructor only calls init and never sets conReintentos. PostRootObject lists the
 * body fields, but the constructor takes the body already as the postData string.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestDistribuirPlanesAlaMedida : Scripts.Data.RequestPostOperacion
    {
        public RequestDistribuirPlanesAlaMedida(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        {
            // conReintentos is never set here, so it keeps whatever value the base leaves it with.
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            // When the reply is null or has no mensaje, genericHandler gets the all-null result.
            if (res != null && res.mensaje != null)
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Cleared after use, so a later run on this instance does not pass the callback on
            // again.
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

            public string token { get; set; }
        }

        [Serializable()]
        public class PostRootObject
        {

            public PostRootObject()
            {
            }

            public string numTelefono { get; set; }

            public string codArea { get; set; }

            /// <summary>
            /// A single string; any structure inside it is not built or checked by this class.
            /// </summary>
            public string saldosDistribuidos { get; set; }

            public string canal { get; set; }

            public string version { get; set; }

            public string token { get; set; }
        }
    }
}
