/*
 * Posts a bolsa-validation body, passed in as a string, and handles the reply in the same way as
 * the distribution request. The token and mensaje go to genericHandler through the four-argument
 * GenericRootObject. The per-bolsa afectada flags in bolsasValidadas remain on the parsed
 * RootObject.
 */
using Scripts.Data;
using System.Collections.Generic;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion.DataSharing
{
    public class RequestDataSharingValidaBolsasAfectadas : RequestPostOperacion
    {
		public RequestDataSharingValidaBolsasAfectadas(string uri,System.Action callback, string postData, string loadingLabel) : base(uri,callback,postData,loadingLabel){
			// No retry flag is set here, unlike the GET data-sharing requests, so this POST keeps
			// whatever conReintentos the base request gives it.
			this.init<RootObject>(null);
		}

        override 
        public void webRequestParsedCallback(){
            RootObject theRootObject = (RootObject)rootObject;
            // Root and mensaje must both parse; otherwise genericHandler gets four nulls.
            // bolsasValidadas is never reported through genericHandler.
            if (theRootObject != null && theRootObject.mensaje != null) {
                genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion), callback);
            } else {
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }
            // Cleared after the single hand-off so the request stops referencing the callback.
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
