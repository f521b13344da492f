/*
 * Sends a browsing-block request and forwards the result to genericHandler with
 * OperationType.None. On success the server description is replaced with a local label first.
 * Success means codResultado is exactly the string "0"; any other code keeps the server's
 * descripcion and mostrar.
 */
namespace Scripts.JsonModels.Operacion
{
    using System;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestBloqueoNavegacion : RequestOperacion
    {
        public RequestBloqueoNavegacion(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject o=(RootObject)rootObject;
            if(o!=null && o.mensaje!=null){
                // string.Equals is an exact ordinal match, so " 0" or "00" does not count as
                // success.
                if(o.mensaje.codResultado!=null&&o.mensaje.codResultado.Equals("0")){
                    // The text comes from EtiquetasModel for screen consultaServicios, key
                    // labelOperacionExitosa, and replaces whatever descripcion the server sent.
                    o.mensaje.descripcion=new EtiquetasModel(CodPantalla.consultaServicios, "labelOperacionExitosa").valor;
                    // mostrar is forced to "1" on success whatever the server returned.
                    o.mensaje.mostrar = "1";
                }
                genericHandler(new GenericRootObject(o.token, o.mensaje.codResultado, o.mensaje.mostrar, 
                    o.mensaje.descripcion, CacheModel.OperationType.None), callback);
            }else{
                genericHandler(new GenericRootObject(null, null, null, 
                    null, CacheModel.OperationType.None), callback);
            }
            callback=null;
        }

        // response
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
            /// <summary>
            /// numAutorizacion is parsed but not passed on; only token and the mensaje fields reach
            /// GenericRootObject.
            /// </summary>
            public string numAutorizacion {get;set;}
			public string token { get; set; }
		}
    }

}
