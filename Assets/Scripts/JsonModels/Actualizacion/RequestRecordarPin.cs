/*
 * Handles the reply to a PIN-reminder request. Two cod_error values take the user through a
 * notification box; accepting it removes any CambiarUsuario object and starts the logout
 * coroutine. Every other reply is handed to genericHandler with the caller's callback. The
 * constructor stores the phone number before calling init with RootObject.
 */
using System;
using Scripts.Data;
using Scripts.Controls;
using UnityEngine;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestRecordarPin : RequestActualizacion
    {
        public string numeroTelefono { get; set; }

        public RequestRecordarPin(string uri, Action callback, string loadingLabel, string numTel) : base(uri, callback, loadingLabel)
        {
            numeroTelefono = numTel;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject jRootObject = (RootObject)this.rootObject;
            if (jRootObject != null)
            {
                // For -9909 or -9910 the box text is descripcionError, then " MSJ: ", then the
                // code, so "X" with -9909 shows "X MSJ: -9909". The caller's callback is not
                // invoked on this path, and it is cleared below before the user even answers.
                if (jRootObject.cod_error == -9909 || jRootObject.cod_error == -9910)
                {
                    MyMessageBox.Notification(jRootObject.descripcionError + " MSJ: " + jRootObject.cod_error, "Aceptar", "Cybeno").Callback += (bool response) =>
                    {
                        if (response)
                        {
                            // Without this check, reading gameObject on a null result would throw
                            // when no CambiarUsuario exists.
                            if (UnityEngine.Object.FindObjectOfType(typeof(CambiarUsuario)) != null)
                            {
                                CambiarUsuario cambUsuario = (CambiarUsuario)UnityEngine.Object.FindObjectOfType(typeof(CambiarUsuario));
                                UnityEngine.Object.Destroy(cambUsuario.gameObject);
                            }

                            // Only reached when the box reports true; a false answer does nothing.
                            Coroutiner.StartCoroutine(Bootstrap.Script.logout());
                        }
                    };
                }
                else
                {
                    // Other codes map as in the sibling handlers: cod_error as text, with "0" as
                    // the third argument only for 0.
                    this.genericHandler(new GenericRootObject(null, jRootObject.cod_error.ToString(), jRootObject.cod_error == 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
                }
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }
            this.callback = null;
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public class RootObject
        {
            public RootObject()
            {
            }

            public int cod_error { get; set; }
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
        }
    }
}
