/*
 * Handles the response to a balance purchase request. The constructor sets conReintentos to false
 * and registers RootObject through init, and webRequestParsedCallback casts base.rootObject back
 * to that type. A result code that is present and is not the session-expired code, together with a
 * respAcreditacion that has a cod_error, leads to a notification built from screen labels. On that
 * path the stored callback runs only from the message box's Callback handler, after any non-null
 * token is copied into Session.token. Every other shape of response goes to genericHandler with
 * the stored callback.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Controls;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using UnityEngine;

    public class RequestCompraSaldo : RequestOperacion
    {
        public RequestCompraSaldo(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            base.conReintentos = false;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // The respAcreditacion path needs all of these: a non-null rootObject, a non-null
            // mensaje, a non-null codResultado, and a codResultado other than
            // CODIGO_RESULTADO_SESSION_EXPIRADA. A session-expired code or a missing code falls
            // through to the outer else branches.
            if ((rootObject != null) && ((rootObject.mensaje != null) && ((rootObject.mensaje.codResultado != null) && !rootObject.mensaje.codResultado.Equals(CODIGO_RESULTADO_SESSION_EXPIRADA))))
            {
                if ((rootObject.respAcreditacion != null) && (rootObject.respAcreditacion.cod_error != null))
                {
                    string mensaje = string.Empty;
                    // Both "0" and "-3" produce a message that carries the authorization number.
                    // Any other value, such as "5", takes the error-text branch below.
                    if (rootObject.respAcreditacion.cod_error.Equals("0") || rootObject.respAcreditacion.cod_error.Equals("-3"))
                    {
                        // For cod_error "-3" and autorizacion "1234", the text is the
                        // errorAcreditacion label, a space, then the numAutorizacion label with
                        // each "@valor" replaced by "1234". For "0", the first part is the
                        // compraExitosa label instead.
                        mensaje = string.Format("{0} {1}", !rootObject.respAcreditacion.cod_error.Equals("0") ? new EtiquetasModel(CodPantalla.compraSaldo, "errorAcreditacion").valor : new EtiquetasModel(CodPantalla.compraSaldo, "compraExitosa").valor, new EtiquetasModel(CodPantalla.compraSaldo, "numAutorizacion").valor.Replace("@valor", rootObject.respAcreditacion.autorizacion));
                    }
                    else
                    {
                        // The server's mensaje_error is used when it is non-null; otherwise the
                        // errorCobro label is used. codResolucion follows the literal " MSJ: "
                        // separator.
                        mensaje = string.Format("{0} MSJ: {1}", (rootObject.respAcreditacion.mensaje_error != null) ? rootObject.respAcreditacion.mensaje_error : new EtiquetasModel(CodPantalla.compraSaldo, "errorCobro").valor, rootObject.respAcreditacion.codResolucion);
                    }
                    MyMessageBox box1 = MyMessageBox.Notification(mensaje, "Aceptar", "Cybeno", null);
                    // The token update and the callback wait until the box raises Callback,
                    // whatever response it passes. genericHandler is not called on this path, so
                    // none of its handling applies to a displayed respAcreditacion result.
                    box1.Callback += response => {
                        if (rootObject.token != null)
                        {
                            Session.token = rootObject.token;
                        }
                        if (this.callback != null)
                        {
                            this.callback();
                        }
                    };
                }
                else if ((rootObject != null) && (rootObject.mensaje != null))
                {
                    // Reached when respAcreditacion or its cod_error is null. The token and
                    // mensaje fields are then passed to genericHandler, as the other request
                    // classes do.
                    base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
                }
                else
                {
                    base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
                }
            }
            else if ((rootObject != null) && (rootObject.mensaje != null))
            {
                // When mensaje is present but codResultado is null or is the session-expired code,
                // genericHandler receives the server's token, code, display flag and description.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
            }
            else
            {
                // With no parsed object or no mensaje, genericHandler receives a GenericRootObject
                // whose four text fields are all null, tagged OperationType.None.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
            }
        }

        /// <summary>
        /// Of these fields, webRequestParsedCallback reads only codResultado, mostrar and
        /// descripcion.
        /// </summary>
        public class Mensaje
        {
            public string clase { get; set; }

            public string codResultado { get; set; }

            public string descripcion { get; set; }

            public string estadoRecarga { get; set; }

            public string excepcion { get; set; }

            public string metodo { get; set; }

            public string modulo { get; set; }

            public string mostrar { get; set; }

            public string origen { get; set; }

            public string tipoExcepcion { get; set; }

            public string tuxedoEjecutado { get; set; }

            public string tuxedoRespuesta { get; set; }
        }

        public class RespAcreditacion
        {
            public string autorizacion { get; set; }

            public string cod_error { get; set; }

            public string codResolucion { get; set; }

            public string desc_error { get; set; }

            public string desResolucion { get; set; }

            public string mensaje_error { get; set; }

            public string referencia { get; set; }

            /// <summary>
            /// This is the only non-string field in the respAcreditacion block, and
            /// webRequestParsedCallback does not read it.
            /// </summary>
            public int tcamtlogid { get; set; }
        }

        public class RootObject
        {
            public RequestCompraSaldo.Mensaje mensaje { get; set; }

            public string numAutorizacion { get; set; }

            public RequestCompraSaldo.RespAcreditacion respAcreditacion { get; set; }

            public string referencia { get; set; }

            public string token { get; set; }

            public string idLogTrans { get; set; }
        }
    }
}
