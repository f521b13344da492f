/*
 * Posts postData with retries, parses the reply into RootObject, and reports its result code and
 * mostrar flag to genericHandler. It may then also call the callback directly, depending on that
 * code. Pago and PostRootObject describe request-side data and are not used for parsing.
 */
using System;
using Scripts.Data;

public class RequestModificarDebitoAutomaticoDTH : RequestPostOperacion {
    
    public RequestModificarDebitoAutomaticoDTH(string uri, Action callback, string postData, string loadingLabel)
        : base(uri, callback, postData, loadingLabel) {
        conReintentos = true;
        this.init<RootObject>();
    }

    public override void webRequestParsedCallback ()
	{
		RootObject r = (RootObject)rootObject;

        if ((r != null) && (r.mensaje != null)) {
            // Token and description are passed as null, so only codResultado and mostrar reach the
            // handler.
            genericHandler(new GenericRootObject(null, r.mensaje.codResultado, r.mensaje.mostrar, null), callback);
            if (callback != null) {
                int intCodResultado;
                // Decides the direct call. A negative code such as "-5" calls back, while "0" or
                // "3" does not. Text that is not an integer, including null, also calls back.
                if (int.TryParse(r.mensaje.codResultado, out intCodResultado)) {
                    if (intCodResultado < 0)
                        callback();
                }
                else {
                    callback();
                }
            }
        }
        else {
            // Without mensaje, the result is all-null, and the callback also runs directly right
            // after.
            genericHandler(new GenericRootObject(null, null, null, null), callback);
            if (callback != null)
                callback();
        }

        // Cleared so no later step can run the callback again.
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
    }

    /// <summary>
    /// Payment data; every field, amounts and dates included, is a string.
    /// </summary>
    public class Pago
    {
        public Pago()
        {
        }

        public string codCliente { get; set; }
        public string correo { get; set; }
        public string desToken { get; set; }
        public string fechaCobro { get; set; }
        public string fechaVencimiento { get; set; }
        public string marcaTarjeta { get; set; }
        public string montoCobro { get; set; }
        public string numeroTarjeta { get; set; }
        public string tipoCLiente { get; set; }
        public string token { get; set; }
        public string usuario { get; set; }
    }

    /// <summary>
    /// Request-side wrapper that adds country code, phone, version, token and channel around a
    /// Pago.
    /// </summary>
    public class PostRootObject
    {
        public PostRootObject()
        {
        }
        public string codPais { get; set; }
        public string numTelefono { get; set; }
        public string version { get; set; }
        public string token { get; set; }
        public string canal { get; set; }
        public Pago pago { get; set; }
    }
}
