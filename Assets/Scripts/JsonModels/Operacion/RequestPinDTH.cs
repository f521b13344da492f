/*
 * Parses a reply carrying estado, mensajeEnviado, telefono, pin and a mensaje block, and hands
 * only the mensaje status and the stored callback to genericHandler. conReintentos is set to true
 * before init registers RootObject. The callback casts rootObject back to that type and clears the
 * callback field after either branch.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestPinDTH : Data.RequestOperacion
    {
        public RequestPinDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            if (response != null && response.mensaje != null)
            {
                // The token argument is null and no operationType is passed; estado, telefono and
                // pin are not read here.
                this.genericHandler(new GenericRootObject(null, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
            }
            else
            {
                // Without a reply or mensaje, the handler receives an all-null status but still
                // gets the callback.
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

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

            public int estado { get; set; }
            public string mensajeEnviado { get; set; }
            public string telefono { get; set; }
            public string pin { get; set; }
            public RequestPinDTH.Mensaje mensaje { get; set; }
        }

    }
}
