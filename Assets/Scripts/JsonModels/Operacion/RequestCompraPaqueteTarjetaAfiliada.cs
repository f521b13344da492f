/*
 * Posts a package purchase that names the card only by tokenTarjeta and tipoTarjeta. The reply's
 * token, codResultado, mostrar and descripcion go to genericHandler through the four-argument
 * GenericRootObject constructor, together with the caller's callback. conReintentos is false, and
 * the server text is passed on unchanged with no local label on success.
 */
using System;
using Scripts.Data;
namespace Scripts.JsonModels.Operacion
{
	public class RequestCompraPaqueteTarjetaAfiliada : RequestPostOperacion
	{
		public RequestCompraPaqueteTarjetaAfiliada (string uri, Action callback, string postData, string loadingLabel) : base(uri,callback,postData,loadingLabel) {
			conReintentos = false;
			init<RootObject>();
		}

		public override void webRequestParsedCallback() {
			RootObject o = (RootObject)rootObject;
			if (o!=null && o.mensaje != null) {
				genericHandler(new GenericRootObject(o.token, 
					o.mensaje.codResultado, o.mensaje.mostrar, o.mensaje.descripcion), callback);
			}else{
				// Used when nothing was parsed or mensaje is missing; all four values are null and
				// callback is still passed.
				genericHandler(new GenericRootObject(null, 
					null, null, null), callback);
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
			
			public Mensaje mensaje { get; set; }
			public string numAutorizacion { get; set; }
			/// <summary>
			/// numAutorizacion, autorizacionMTH and transactionId are parsed into RootObject, but
			/// webRequestParsedCallback does not pass them on.
			/// </summary>
			public string autorizacionMTH { get; set; }
			public string transactionId { get; set; }
			public string token { get; set; }
		}

		// request
		public class TarjetaCredito
		{
			public TarjetaCredito()
			{
			}
			
			public string tokenTarjeta { get; set; }
			public string tipoTarjeta { get; set; }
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
			public string codPaquete { get; set; }
			public string palabraClave { get; set; }
			public string canal { get; set; }
			public string version { get; set; }
			public string token { get; set; }
		}


	}
}
