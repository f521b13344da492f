/*
 * Posts a data-sharing distribution body and handles the reply. The constructor passes the
 * postData string to the base POST request. webRequestParsedCallback forwards the token and
 * mensaje to genericHandler using the four-argument GenericRootObject, without the OperationType
 * argument that the GET data-sharing requests add. Retries are not switched on here.
 * bolsasValidadas, which pairs each idBolsa with an afectada flag, stays on the parsed RootObject.
 */
using Scripts.Data;
using System.Collections.Generic;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion.DataSharing
{
    public class RequestDataSharingRealizarDistribucion : RequestPostOperacion
    {
		public RequestDataSharingRealizarDistribucion(string uri,System.Action callback, string postData, string loadingLabel) : base(uri,callback,postData,loadingLabel){
			this.init<RootObject>(null);
		}
		
		override 
		public void webRequestParsedCallback(){
			RootObject theRootObject = (RootObject)rootObject;
			// A missing mensaje sends four nulls, even when bolsasValidadas parsed.
			if (theRootObject != null && theRootObject.mensaje != null) {
				genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion), callback);
			} else {
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}
			// Cleared after use so the request no longer references the caller's delegate.
			callback = null;
		}
		
		public class BolsasValidada
		{
			public BolsasValidada()
			{
			}
			public string idBolsa { get; set; }
			public bool afectada { get; set; }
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
			public System.Collections.Generic.List<BolsasValidada> bolsasValidadas { get; set; }
			public Mensaje mensaje { get; set; }
			public string token { get; set; }
		}
    }
}
