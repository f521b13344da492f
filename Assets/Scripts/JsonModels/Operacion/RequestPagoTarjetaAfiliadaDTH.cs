/*
 * Parses a payment reply into RootObject and either shows a notification built from
 * contratacionDTH labels or calls the inherited genericHandler. The dialog path is taken when
 * codResultado is non-null and differs from CODIGO_RESULTADO_SESSION_EXPIRADA and
 * respAcreditacion.cod_error is present. On that path the token is saved to Session and the
 * callback run only once the dialog reports back. All other replies go to genericHandler with
 * token and status, or with nulls when the reply or mensaje is missing. conReintentos is false,
 * and the callback field is cleared at the end of the method.
 */
using Scripts.DataModels;
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestPagoTarjetaAfiliadaDTH : Data.RequestOperacion
    {
        public RequestPagoTarjetaAfiliadaDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            // A null codResultado or the session-expired code skips the dialog and reaches
            // genericHandler through the else-if further down.
            if (response != null && response.mensaje != null && response.mensaje.codResultado != null && !response.mensaje.codResultado.Equals(CODIGO_RESULTADO_SESSION_EXPIRADA))
            {
                if (response.respAcreditacion != null && response.respAcreditacion.cod_error != null)
                {
                    string msgTxt = string.Empty;

                    // Codes "0" and "-3" both show the authorization number; "0" leads with
                    // pagoExitoso and "-3" with errorAcreditacion.
                    if (response.respAcreditacion.cod_error.Equals("0") || response.respAcreditacion.cod_error.Equals("-3"))
                    {
                        // Example: autorizacion "A1" replaces "@valor" in the numAutorizacion
                        // label, and that text follows the first label after one space.
                        msgTxt = string.Format("{0} {1}",
                            (response.respAcreditacion.cod_error.Equals("0") ? new EtiquetasModel(CodPantalla.contratacionDTH, "pagoExitoso").valor : new EtiquetasModel(CodPantalla.contratacionDTH, "errorAcreditacion").valor),
                            new EtiquetasModel(CodPantalla.contratacionDTH, "numAutorizacion").valor.Replace("@valor", response.respAcreditacion.autorizacion));
                    }
                    else
                    {
                        // For any other code, e.g. "12" with codResolucion "05", the text is
                        // mensaje_error, or errorCobro when that is null, followed by " MSJ: 05".
                        msgTxt = string.Format("{0} MSJ: {1}",
                            (response.respAcreditacion.mensaje_error != null ? response.respAcreditacion.mensaje_error : new EtiquetasModel(CodPantalla.contratacionDTH, "errorCobro").valor),
                            response.respAcreditacion.codResolucion);
                    }

                    // The field is set to null at the end of this method; if the dialog reports
                    // back after that, reading this.callback would give null, so the local keeps
                    // the delegate for the lambda.
                    Action notificationCallback = this.callback;

                    // The bool result is ignored, so the token update and the callback happen for
                    // either value, and genericHandler is not used on this path.
                    Controls.MyMessageBox.Notification(msgTxt, "Aceptar", "Cybeno").Callback += (bool response2) =>
                    {
                        // Only a non-null token overwrites Session.token.
                        if (response.token != null)
                        {
                            Session.token = response.token;
                        }

                        if (notificationCallback != null)
                        {
                            notificationCallback();
                        }
                    };
                }
                else if (response != null && response.mensaje != null)
                {
                    // Reached when respAcreditacion or its cod_error is absent; the status goes
                    // through genericHandler with the reply token.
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

            public RequestPagoTarjetaAfiliadaDTH.Mensaje mensaje { get; set; }
            public string numAutorizacion { get; set; }
            public string referencia { get; set; }
            public string token { get; set; }
            public string idLogTrans { get; set; }
            public RequestPagoTarjetaAfiliadaDTH.RespAcreditacion respAcreditacion { get; set; }
        }

    }
}
