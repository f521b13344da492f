/*
 * Sends a request whose reply carries mensaje, token and an AprovisionamientoPortacion block, and
 * forwards the token and message to genericHandler with OperationType.None and the callback. After
 * that call it may also invoke the callback directly, depending on the numeric value of
 * codResultado. The amounts and units in AprovisionamientoPortacion are strings that this class
 * does not read.
 */
namespace Scripts.JsonModels.Operacion
{
    using System;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestCalcularSaldoDatosPortar : RequestOperacion
    {
        public RequestCalcularSaldoDatosPortar(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject o=(RootObject)rootObject;
            if(o!=null && o.mensaje != null){
                genericHandler(new GenericRootObject(o.token, o.mensaje.codResultado, o.mensaje.mostrar,
                    o.mensaje.descripcion, CacheModel.OperationType.None), callback);
            }else{
                genericHandler(new GenericRootObject(null, null, null,
                    null, CacheModel.OperationType.None), callback);
            }
            // The handler runs callback for a success code; for an error code (below zero) it is
            // called here as well, so the caller can clear its input.
            int codResultado;
            // int.TryParse fails on null, empty, non-numeric or out-of-range codes, so none of
            // those trigger the direct call. For example, "-3" parses to -3 and runs callback,
            // while "0" and "5" do not. The null check covers a callback that was never supplied.
            if(o!=null && o.mensaje!=null && int.TryParse(o.mensaje.codResultado, out codResultado) && codResultado<0 && callback!=null){
                callback();
            }
            // Cleared only after the possible direct call, because the check above still reads
            // callback.
            callback=null;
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

        public class AprovisionamientoPortacion
        {
            public AprovisionamientoPortacion()
            {
            }

			public string cantidadAcreditar { get; set; }
			public string cantidadRestante { get; set; }
			public string unidadAcreditar { get; set; }
			public string unidadRestante { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {
            }

			public Mensaje mensaje { get; set; }
			public AprovisionamientoPortacion aprovisionamientoPortacion { get; set; }
			public string token { get; set; }
        }
    }
}
