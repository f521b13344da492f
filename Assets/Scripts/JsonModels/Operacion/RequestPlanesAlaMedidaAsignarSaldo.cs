/*
 * Parses a reply made of a mensaje block and a token, and forwards both, with the stored callback,
 * to genericHandler. conReintentos is true, and init registers RootObject, the type
 * webRequestParsedCallback casts rootObject back to.
 */
using Scripts.DataModels;
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestPlanesAlaMedidaAsignarSaldo : Data.RequestOperacion
    {
        public RequestPlanesAlaMedidaAsignarSaldo(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            if (response != null && response.mensaje != null)
            {
                // The reply token is forwarded as the first argument, with codResultado, mostrar
                // and descripcion passed through unchanged.
                this.genericHandler(new GenericRootObject(response.token, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
            }
            else
            {
                // A missing reply or mensaje yields an all-null status, and the callback is still
                // handed on.
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

            // Cleared after the hand-off, so the instance no longer holds the delegate.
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

            public RequestPlanesAlaMedidaAsignarSaldo.Mensaje mensaje { get; set; }
            public string token { get; set; }
        }

    }
}
