/*
 * Handles the reply to a password change request. One specific error code shows a notification and
 * can start a logout. Every other reply goes to genericHandler as a code, a status flag and a
 * description. startUpdate stores nothing.
 */
using System;
using Scripts.Data;
using Scripts.Controls;
namespace Scripts.JsonModels.Actualizacion
{
    public class RequestCambiarContrasena : RequestActualizacion
    {
        public class RootObject
        {
            public int cod_error { get; set; }
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
        }

        public RequestCambiarContrasena(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {//se ejecuta en main thread
            var o = (RootObject)rootObject;
            if (o != null)
            {
                // This single cod_error value skips genericHandler. It shows the description
                // together with the code, and accepting the notification starts the logout
                // coroutine. The caller's callback is never invoked on this path, because it is
                // cleared below.
                if (o.cod_error == -9412) {

                    MyMessageBox.Notification(o.descripcionError + " MSJ: " + o.cod_error.ToString(), "Aceptar", "Cybeno", null).Callback += delegate(bool response) {
                        if (response) {
                            Data.Coroutiner.StartCoroutine(Bootstrap.Script.logout());
                        }
                    };
                } else {
                    // As elsewhere, a code of 0 gives status "0" and any other code gives "1".
                    genericHandler(new GenericRootObject(null, o.cod_error.ToString(),
                        o.cod_error == 0 ? "0" : "1", o.descripcionError), callback);
                }
            }
            else
            {
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }
            callback = null;
        }

        public override void startUpdate()
        {
        }
    }
}
