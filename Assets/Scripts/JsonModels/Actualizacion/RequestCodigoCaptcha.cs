/*
 * Requests a captcha and reports the outcome through genericHandler, using codResultado as the
 * result code. startUpdate stores nothing. Unlike the catalog replies, retorno here is a single
 * object rather than a list.
 */
using System;
using Scripts.Data;
using Scripts.DataModels;
namespace Scripts.JsonModels.Actualizacion
{
    public class RequestCodigoCaptcha : RequestActualizacion
    {
        public class Retorno
        {
            public string captchaid { get; set; }
            public string captchabase64 { get; set; }
            public string estado { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
        }

        public class RootObject
        {
            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public Retorno retorno { get; set; }
        }

        /// <summary>
        /// This constructor fills the request fields itself instead of calling the three-argument
        /// base constructor the other requests use. Its server list is the set of servers whose
        /// tipo is 1, as saved by CatalogoActualizacionServidores.
        /// </summary>
        public RequestCodigoCaptcha(string uri, Action callback, string loadingLabel)
        {
            this.uri = uri;
            this.callback = callback;
            this.servidores = ServidoresModel.traerServidorTipo(1);
            this.servidorActual = 0;
            this.loadingLabel = loadingLabel;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {//se ejecuta en main thread
            var o = (RootObject)rootObject;
            if (o != null)
            { 
                // codResultado 0 gives status "0", and any other value gives "1". The first
                // argument is null, not retorno.
                genericHandler(new GenericRootObject(null, o.codResultado.ToString(), 
                    o.codResultado == 0 ? "0" : "1", o.descripcionError), callback);
            }
            else
            {
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }
            // Clearing callback means a second call cannot pass it on again.
            callback = null;
        }

        public override void startUpdate()
        {
        }
    }
}
