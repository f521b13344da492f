/*
 * Sends a password-change request and forwards the parsed reply's token, codResultado, mostrar and
 * descripcion to genericHandler with OperationType.None and the caller's callback. The server
 * message is passed on unchanged. A null reply or one without mensaje produces a GenericRootObject
 * with all four values null, and the callback reference is dropped after either branch.
 */
namespace Scripts.JsonModels.Operacion
{
    using System;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestCambioContrasena : RequestOperacion
    {
        public RequestCambioContrasena(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            conReintentos = true;
            // RootObject here holds only mensaje and token; the cast in webRequestParsedCallback
            // depends on this same type.
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject o=(RootObject)rootObject;
            if(o!=null && o.mensaje!=null){
                genericHandler(new GenericRootObject(o.token, o.mensaje.codResultado, o.mensaje.mostrar, 
                    o.mensaje.descripcion, CacheModel.OperationType.None), callback);
            }else{
                genericHandler(new GenericRootObject(null, null, null, 
                    null, CacheModel.OperationType.None), callback);
            }
            callback=null;
        }

        public class Mensaje {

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
            public Mensaje mensaje{get;set;}
			public string token { get; set; }
		}
    }
}
