/*
 * Parses a reply made of a mensaje block and a token, rewrites the status text on success, and
 * hands token and status to genericHandler with the stored callback. conReintentos is true and
 * init registers RootObject, which the callback casts rootObject back to. The callback field is
 * cleared after either branch.
 */
using Scripts.DataModels;
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestPasaSaldo : Data.RequestOperacion
    {
        public RequestPasaSaldo(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            if (response != null && response.mensaje != null)
            {
                // Only codResultado "0" is rewritten. For example, a reply with codResultado "0"
                // and mostrar "0" reaches the handler with mostrar "1" and the pasaSaldo
                // labelOperacionExitosa text as descripcion. Any other code, null included, passes
                // through unchanged.
                if (response.mensaje.codResultado != null && response.mensaje.codResultado.Equals("0"))
                {
                    // The parsed object itself is modified, so anything reading rootObject
                    // afterwards sees the replaced text and flag.
                    response.mensaje.descripcion = new EtiquetasModel(CodPantalla.pasaSaldo, "labelOperacionExitosa").valor;
                    response.mensaje.mostrar = "1";
                }
                this.genericHandler(new GenericRootObject(response.token, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
            }
            else
            {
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

            public RequestPasaSaldo.Mensaje mensaje { get; set; }
            public string token { get; set; }
        }

    }
}
