/*
 * Parses a bill-payment reply and either shows a notification dialog or calls the inherited
 * genericHandler. The dialog is used when mensaje has a non-null codResultado other than
 * CODIGO_RESULTADO_SESSION_EXPIRADA and respAcreditacion has a cod_error. Its text is built from
 * pagoFactura labels, and the token is stored in Session and the callback run only when the dialog
 * reports back. Every other case goes to genericHandler with the reply's token and status, or with
 * all nulls if the reply or mensaje is missing.
 */
using Scripts.DataModels;
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestPagoFactura : Data.RequestOperacion
    {
        public RequestPagoFactura(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            // The session-expired code is kept out of the dialog path and reaches genericHandler
            // through the else-if below, as does a reply whose codResultado is null.
            if (response != null && response.mensaje != null && response.mensaje.codResultado != null && !response.mensaje.codResultado.Equals(CODIGO_RESULTADO_SESSION_EXPIRADA))
            {
                if (response.respAcreditacion != null && response.respAcreditacion.cod_error != null)
                {
                    string msgTxt = string.Empty;

                    // cod_error "0" and "-3" share the authorization format and differ only in the
                    // leading label: "0" picks pagoExitoso and "-3" picks errorAcreditacion.
                    if (response.respAcreditacion.cod_error.Equals("0") || response.respAcreditacion.cod_error.Equals("-3"))
                    {
                        // Example: with autorizacion "123456", the numAutorizacion label has its
                        // "@valor" placeholder replaced by 123456 and is joined to the first label
                        // with one space.
                        msgTxt = string.Format("{0} {1}",
                            (response.respAcreditacion.cod_error.Equals("0") ? new EtiquetasModel(CodPantalla.pagoFactura, "pagoExitoso").valor : new EtiquetasModel(CodPantalla.pagoFactura, "errorAcreditacion").valor),
                            new EtiquetasModel(CodPantalla.pagoFactura, "numAutorizacion").valor.Replace("@valor", response.respAcreditacion.autorizacion));
                    }
                    else
                    {
                        // Any other cod_error, say "5" with mensaje_error null and codResolucion
                        // "51", gives the errorCobro label followed by " MSJ: 51"; a non-null
                        // mensaje_error takes the label's place.
                        msgTxt = string.Format("{0} MSJ: {1}",
                            (response.respAcreditacion.mensaje_error != null ? response.respAcreditacion.mensaje_error : new EtiquetasModel(CodPantalla.pagoFactura, "errorCobro").valor),
                            response.respAcreditacion.codResolucion);
                    }

                    // The bool the dialog passes is not examined, so the same steps run for either
                    // value, and genericHandler is not called on this path.
                    Controls.MyMessageBox.Notification(msgTxt, "Aceptar", "Cybeno").Callback += (bool response2) =>
                    {
                        // Session.token changes only when the reply carries a token; a null token
                        // leaves the earlier session value in place.
                        if (response.token != null)
                        {
                            Session.token = response.token;
                        }

                        // this.callback is read when the dialog reports back, not when it opens,
                        // and this method never clears the field, so whatever delegate the field
                        // holds at that moment is the one run.
                        if (this.callback != null)
                        {
                            this.callback();
                        }
                    };
                }
                else if (response != null && response.mensaje != null)
                {
                    // Reached when respAcreditacion or its cod_error is missing; the reply token
                    // is forwarded with the status.
                    this.genericHandler(new GenericRootObject(response.token, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
                }
                else
                {
                    this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
                }
            }
            else if (response != null && response.mensaje != null)
            {
                this.genericHandler(new GenericRootObject(response.token, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }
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

        public class RespAcreditacion
        {
            public RespAcreditacion()
            {

            }

            public string cod_error { get; set; }
            public string desc_error { get; set; }
            public string autorizacion { get; set; }
            public string referencia { get; set; }
            public string codResolucion { get; set; }
            public string desResolucion { get; set; }
            public string mensaje_error { get; set; }
            public int tcamtlogid { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {

            }

            public RequestPagoFactura.Mensaje mensaje { get; set; }
            public string numAutorizacion { get; set; }
            public string referencia { get; set; }
            public string token { get; set; }
            public string idLogTrans { get; set; }
            public RequestPagoFactura.RespAcreditacion respAcreditacion { get; set; }
        }

    }
}
