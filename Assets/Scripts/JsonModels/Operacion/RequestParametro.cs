/*
 * Describes a request whose reply is parsed into RootObject, a mensaje block and a single string
 * value, but whose completion step only runs the stored callback. The constructor calls init with
 * RootObject and does not assign conReintentos, so it keeps whatever value the base class gives
 * it.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestParametro : Data.RequestOperacion
    {
        public RequestParametro(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // The parsed reply is not inspected and genericHandler is not called; the null check
            // covers a request created without a callback.
            if (this.callback != null)
            {
                this.callback();
            }

            // Cleared after the call, so running this method again does nothing.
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

            public RequestParametro.Mensaje mensaje { get; set; }
            public string value { get; set; }
        }

    }
}
