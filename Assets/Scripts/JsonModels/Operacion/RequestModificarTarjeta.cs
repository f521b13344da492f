/*
 * Sends postData through RequestPostOperacion with retries and parses the reply into RootObject.
 * It then reports mensaje's result fields and token to genericHandler without an operation type.
 * PostRootObject and TarjetaCredito mirror request-side data and are not used for parsing.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using Scripts.Data;

    public class RequestModificarTarjeta : RequestPostOperacion {

        public RequestModificarTarjeta(string uri, Action callback, string postData, string loadingLabel)
            : base(uri, callback, postData, loadingLabel) {
            conReintentos = true;
            // Only the response model RootObject is registered; the request body is already a
            // string in postData when the constructor runs.
            this.init<RootObject>();
        }

        public override void webRequestParsedCallback ()
		{
            RootObject r = (RootObject)rootObject;

            // Uses the four-argument GenericRootObject, so no OperationType is attached, unlike
            // the cacheable operations.
            if ((r != null) && (r.mensaje != null)) {
                genericHandler(new GenericRootObject(r.token,
                                                             r.mensaje.codResultado,
                                                             r.mensaje.mostrar,
                                                             r.mensaje.descripcion),
                                   callback);
            } else
                genericHandler(new GenericRootObject(null, null, null, null), callback);

            // Cleared so the callback cannot be delivered twice.
            callback = null;
		}

        /// <summary>
        /// Card data nested in PostRootObject; every field, including the expiry month and year, is
        /// a string.
        /// </summary>
        public class TarjetaCredito
        {
            public TarjetaCredito()
            {
            }

            public string nombreTitular { get; set; }
            public string numeroTarjeta { get; set; }
            public string mesExpira { get; set; }
            public string anoExpira { get; set; }
            public string cvv { get; set; }
            public string mascaraTarjeta { get; set; }
            public string estado { get; set; }
            public string tokenTarjeta { get; set; }
        }

        /// <summary>
        /// Request-side model holding phone, area code, card, email, channel, version and token;
        /// the response is parsed into RootObject instead.
        /// </summary>
        public class PostRootObject
        {
            public PostRootObject()
            {
            }

            public string numTelefono { get; set; }
            public string codArea { get; set; }
            public TarjetaCredito tarjetaCredito { get; set; }
            public string correoElectronico { get; set; }
            public string canal { get; set; }
            public string version { get; set; }
            public string token { get; set; }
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

        /// <summary>
        /// The reply carries only mensaje and a token.
        /// </summary>
        public class RootObject
        {
            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }
            public string token { get; set; }
        }
            
	}
}
