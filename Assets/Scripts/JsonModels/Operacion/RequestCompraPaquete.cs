/*
 * Holds two package-purchase requests with the same flow. Each parses the reply into its own
 * nested RootObject, adjusts mensaje when codResultado is "0", then passes token, code, mostrar
 * and descripcion to genericHandler with OperationType.None and the callback. Both set
 * conReintentos to false. They differ only in the success adjustment: RequestCompraPaquete swaps
 * in a local success label and sets mostrar to "1", while RequestCompraPaqueteClave keeps the
 * server text and sets mostrar to "0".
 */
namespace Scripts.JsonModels.Operacion
{
    using System;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestCompraPaquete : RequestOperacion
    {
        public RequestCompraPaquete(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject o=(RootObject)rootObject;
            if(o!=null && o.mensaje!=null){
                if (o.mensaje.codResultado != null && o.mensaje.codResultado.Equals("0"))
                {
                    // The text comes from compraPaquetes, key labelCompraExitosa; on success the
                    // server's descripcion is discarded.
                    o.mensaje.descripcion=new EtiquetasModel(CodPantalla.compraPaquetes, "labelCompraExitosa").valor;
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
            public Mensaje mensaje { get; set; }
            /// <summary>
            /// numAutorizacion is parsed but not forwarded to GenericRootObject.
            /// </summary>
            public string numAutorizacion { get; set; }
            public string token { get; set; }
        }
    }

    /// <summary>
    /// Same request and reply shape as RequestCompraPaquete, but a success reply keeps the server
    /// description and has mostrar set to "0".
    /// </summary>
    public class RequestCompraPaqueteClave : RequestOperacion
    {
        public RequestCompraPaqueteClave(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // RootObject here resolves to this class's own nested type, the one given to init, not
            // RequestCompraPaquete.RootObject.
            RootObject o=(RootObject)rootObject;
            if(o!=null && o.mensaje!=null){
                if(o.mensaje.codResultado!=null&&o.mensaje.codResultado.Equals("0")){
                    // Only mostrar changes on success: a server "1" alongside code "0" becomes
                    // "0", while error replies keep the server's value.
                    o.mensaje.mostrar = "0";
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
            public Mensaje mensaje { get; set; }
            public string numAutorizacion { get; set; }
            public string token { get; set; }
        }
    }
}
