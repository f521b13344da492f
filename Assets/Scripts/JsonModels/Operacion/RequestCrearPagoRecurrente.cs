/*
 * Posts a request to create a recurring payment and maps the parsed reply's codResultado to one of
 * several outcomes. The constructor sets conReintentos to false and registers RootObject with
 * init. For "-5555", webRequestParsedCallback stores the reply token in Session and rewrites
 * descripcion from a label with saldoActual filled in, then calls the callback. For "-2" and "-3"
 * it calls the callback with nothing else. Any other code goes to genericHandler, and the callback
 * is also called directly when the code is negative and suscripcionExitosa is "1". The callback is
 * cleared at the end.
 */
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestCrearPagoRecurrente : Scripts.Data.RequestPostOperacion
    {
        public RequestCrearPagoRecurrente(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        {
            // Set to false here, whereas the query requests set it to true.
            this.conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            if (res != null && res.mensaje != null)
            {
                // A null code skips every special case and reaches the generic path at the end of
                // this block, with a null codResultado.
                if (res.mensaje.codResultado != null)
                {
                    // Equals is exact, so only the literal "-5555" takes this branch; "-5555"
                    // never reaches the numeric check further down.
                    if (res.mensaje.codResultado.Equals("-5555")) {
                        if (res.token != null)
                        {
                            // The token is stored before the callback runs, so the callback
                            // already sees the new Session.token. A null token leaves the stored
                            // one unchanged.
                            DataModels.Session.token = res.token;
                        }

                        // Every "@valor" in the label text is replaced with saldoActual; a null
                        // saldoActual formats as an empty string. For example, a label "Saldo
                        // @valor" with saldoActual "1500" becomes "Saldo 1500". Because res is the
                        // same object as rootObject, the new descripcion is visible to anyone
                        // reading rootObject.
                        res.mensaje.descripcion = new Scripts.DataModels.EtiquetasModel(DataModels.CodPantalla.suscripcionesPagoRecurrente, "mensajeAplicarPagoHoy").valor.Replace("@valor", string.Format("{0}",res.saldoActual));

                        if (this.callback != null)
                        {
                            this.callback();
                        }
                    }

                    else if (res.mensaje.codResultado.Equals("-2") || res.mensaje.codResultado.Equals("-3")) {
                        // For "-2" and "-3" the callback runs directly, without genericHandler.
                        // Unlike "-5555", Session.token is left unchanged here.
                        if (this.callback != null)
                        {
                            this.callback();
                        }
                    }
                    else
                    {
                        // genericHandler gets the callback here, and the check below may call the
                        // callback again directly on the same run.
                        genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);


                        int codResultado;
                        // A code that is not an integer, such as "ERR", fails TryParse, and only
                        // genericHandler is used.
                        if (int.TryParse(res.mensaje.codResultado, out codResultado))
                        {
                            // Example: a code of "-10" with suscripcionExitosa "1" leads to
                            // genericHandler followed by a direct callback. A code of "-10" with
                            // "0" leads only to genericHandler, and so does "10" with "1".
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
                    genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
                }
            }
            else
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }

            callback = null;
        }

        /// <summary>
        /// Nested inside PostRootObject as the card part of the body; it holds a masked number and
        /// a token, not the full card number.
        /// </summary>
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
        /// Lists the fields of a body for this request. Nothing here builds it, since the
        /// constructor takes the body already as the postData string.
        /// </summary>
        [Serializable()]
        public class PostRootObject
        {

            public PostRootObject()
            {
            }

            public string numTelefono { get; set; }

            public string numTelefonoDestino { get; set; }

            public string codCliente { get; set; }

            public string codArea { get; set; }

            public string correoElectronico { get; set; }

            public string diaInicioSuscripcion { get; set; }

            public string horaInicioSuscripcion { get; set; }

            public string aplicarHoy { get; set; }

            public TarjetaCredito tarjetaCredito { get; set; }

            public string canal { get; set; }

            public string version { get; set; }

            public string token { get; set; }

            public string estadoSuscripcion { get; set; }

            public string idSuscripcionPago { get; set; }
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

            public string saldoActual { get; set; }

            public string idLogTrans { get; set; }

            /// <summary>
            /// Compared with the exact string "1"; any other value, or null, blocks the extra
            /// callback.
            /// </summary>
            public string suscripcionExitosa { get; set; }
        }

    }

}
