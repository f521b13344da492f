/*
 * Posts a request to create a recurring top-up and decides from codResultado whether to call the
 * callback directly or to go through genericHandler. The constructor sets conReintentos to false
 * and registers RootObject with init. "-5555", "-2" and "-3" all store the reply token in Session
 * and then call the callback. Any other code goes to genericHandler, and if that code is a
 * negative integer and suscripcionExitosa is "1", the callback is also called directly. The
 * callback is cleared at the end.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestCrearRecargaRecurrente : Scripts.Data.RequestPostOperacion
    {
        public RequestCrearRecargaRecurrente(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        {
            this.conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            if (res != null && res.mensaje != null)
            {
                // All three codes are matched exactly and take the same path. Unlike the payment
                // request, "-2" and "-3" update the token here too, and no description is
                // rewritten.
                if (res.mensaje.codResultado != null && (res.mensaje.codResultado.Equals("-5555") || res.mensaje.codResultado.Equals("-2") || res.mensaje.codResultado.Equals("-3")))
                {
                    if (res.token != null)
                    {
                        // The token is updated before the callback so that the callback sees it; a
                        // null token leaves Session.token as it was.
                        DataModels.Session.token = res.token;
                    }

                    if (this.callback != null)
                    {
                        this.callback();
                    }
                }
                else
                {
                    // Every other code goes here, including a null codResultado, which then fails
                    // TryParse below.
                    genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);


                    int codResultado;
                    // TryParse returns false for a null or non-numeric code, which leaves
                    // genericHandler as the only handling.
                    if (int.TryParse(res.mensaje.codResultado, out codResultado))
                    {
                        // Example: a code of "-8" with suscripcionExitosa "1" reaches both
                        // genericHandler and a direct callback. A code of "-8" with "0", or "0"
                        // with "1", reaches only genericHandler.
                        if (codResultado < 0 && res.suscripcionExitosa != null && res.suscripcionExitosa.Equals("1"))
                        {
                            if (this.callback != null)
                            {
                                this.callback();
                            }
                        }
                    }
                }
            }
            else
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Cleared on every path, so a later run on this instance does nothing further with the
            // callback.
            callback = null;
        }

        [Serializable()]
        public class TarjetaCredito
        {

            public TarjetaCredito()
            {
            }

            public string mascaraTarjeta { get; set; }

            public string tokenTarjeta { get; set; }
        }

        /// <summary>
        /// Lists the fields of a body for this request, with TarjetaCredito nested inside. Nothing
        /// here builds it; the constructor takes postData already as a string.
        /// </summary>
        [Serializable()]
        public class PostRootObject
        {

            public PostRootObject()
            {
            }

            public string numTelefono { get; set; }

            public string numTelefonoDestino { get; set; }

            public string correoElectronico { get; set; }

            public string codArea { get; set; }

            public string codRecarga { get; set; }

            public string frecuenciaSuscripcion { get; set; }

            public string vencimientoSuscripcion { get; set; }

            public string diaInicioSuscripcion { get; set; }

            public string horaInicioSuscripcion { get; set; }

            public string aplicarHoy { get; set; }

            public TarjetaCredito tarjetaCredito { get; set; }

            public string canal { get; set; }

            public string version { get; set; }

            public string token { get; set; }

            public string estadoSuscripcion { get; set; }

            public string idSuscripcionRecarga { get; set; }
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

            public string token { get; set; }

            public string idLogTrans { get; set; }
            
            /// <summary>
            /// Compared only with the exact string "1" in the negative-code check.
            /// </summary>
            public string suscripcionExitosa { get; set; }
        }

    }

}
