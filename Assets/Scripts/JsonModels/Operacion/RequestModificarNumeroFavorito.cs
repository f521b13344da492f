/*
 * Runs the request with retries, parses the reply into RootObject, and reports mensaje's result
 * fields and token through genericHandler. The result is tagged OperationType.None, so it carries
 * no cache category.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using Scripts.Data;

	public class RequestModificarNumeroFavorito : RequestOperacion {
		
		public RequestModificarNumeroFavorito(string uri, Action callback, string loadingLabel)
			: base(uri, callback, loadingLabel){
            // Retries are enabled; cacheable is not set, so it keeps the base class default.
            conReintentos = true;
            this.init<RootObject>();
		}

		public override void webRequestParsedCallback()
		{
            RootObject r = (RootObject)rootObject;

			// numAutorizacion is parsed but not forwarded, so callers read it from rootObject.
			if ((r != null) && (r.mensaje != null)) {
				genericHandler(new GenericRootObject(r.token,
				                                             r.mensaje.codResultado,
				                                             r.mensaje.mostrar,
				                                             r.mensaje.descripcion,
				                                             Scripts.DataModels.CacheModel.OperationType.None),
				                   callback);
			} else
				genericHandler(new GenericRootObject(null, null, null, null, Scripts.DataModels.CacheModel.OperationType.None), callback);

			// Cleared so the callback cannot be delivered twice.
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
            public string token { get; set; }
        }
	}
}
