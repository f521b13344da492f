/*
 * Sends a request without a post body and parses a reply that holds a list of DispositivoTugo
 * entries. The constructor sets conReintentos and registers RootObject with init.
 * webRequestParsedCallback hands the reply's token and status fields, along with the callback, to
 * genericHandler, then clears the callback. The device list is not read here and stays on
 * rootObject.
 */
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{

    public class RequestDispositivosTuGo : Scripts.Data.RequestOperacion
    {
        public RequestDispositivosTuGo(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel, null, false)
        {
            this.conReintentos = true;
            // The cast in webRequestParsedCallback depends on this type argument; if rootObject
            // held a different non-null type, the cast would throw.
            init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            // When the reply is null or has no mensaje, the all-null result is used and the token
            // is dropped.
            if (res != null && res.mensaje != null)
            {
                genericHandler(new Data.RequestOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new Data.RequestOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Cleared after use, so another run on this instance passes null to genericHandler.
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

        public class DispositivoTugo
        {

            public DispositivoTugo()
            {
            }

            public string idDispositivo { get; set; }

            public string marca { get; set; }

            public string app { get; set; }

            public string tipoDispositivo { get; set; }

            public string nombreDispositivo { get; set; }

            public string estadoConexion { get; set; }

            /// <summary>
            /// The timestamps stay as strings; nothing in this class parses them.
            /// </summary>
            public string creadoEl { get; set; }

            public string actualizadoEl { get; set; }
        }

        public class RootObject
        {

            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }

            /// <summary>
            /// Not read by webRequestParsedCallback; the devices are left on rootObject.
            /// </summary>
            public List<DispositivoTugo> dispositivoTugo { get; set; }

            public string token { get; set; }
        }

    }

}
