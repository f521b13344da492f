/*
 * Posts a credit-card affiliation and forwards the parsed reply's token, codResultado, mostrar and
 * descripcion to genericHandler with the caller's callback. Here conReintentos is true, unlike the
 * DTH and package purchase requests in this document. TarjetaCredito and PostRootObject model the
 * request body, with card number, expiry, cvv and mask all held as plain strings. Mensaje and
 * RootObject model the reply.
 */
namespace Scripts.JsonModels.Operacion
{
    using System;
    using Scripts.Data;

    public class RequestAfiliarTarjeta : RequestPostOperacion
    {
        public RequestAfiliarTarjeta(string uri, Action callback, string postData, string loadingLabel) : base(uri,callback,postData,loadingLabel) {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback() {
            RootObject o = (RootObject)rootObject;
            if (o!=null && o.mensaje != null) {
                // o.token fills the first GenericRootObject slot, so a token in the reply reaches
                // genericHandler; it is null when the server leaves it out.
                genericHandler(new GenericRootObject(o.token, 
                    o.mensaje.codResultado, o.mensaje.mostrar, o.mensaje.descripcion), callback);
            }else{
                // If nothing was parsed or mensaje is missing, every slot is null, but callback is
                // still passed.
                genericHandler(new GenericRootObject(null, 
                    null, null, null), callback);
            }
            // Cleared after either branch so this instance no longer holds the caller's action.
            callback = null;
        }

        // request

        public class TarjetaCredito
        {
            public TarjetaCredito()
            {
            }

			public string nombreTitular { get; set; }
			public string numeroTarjeta { get; set; }
			/// <summary>
			/// mesExpira and anoExpira are separate strings, and nothing in this class checks their
			/// format or range.
			/// </summary>
			public string mesExpira { get; set; }
			public string anoExpira { get; set; }
			public string cvv { get; set; }
			public string mascaraTarjeta { get; set; }
			public string estado { get; set; }
        }

        // PostData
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

        // response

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
    }
}
