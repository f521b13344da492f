/*
 * Activates or deactivates a service, with retries on. After parsing, webRequestParsedCallback
 * passes the token and the mensaje code, show flag and description to genericHandler, tagged
 * OperationType.None. The numAutorizacion returned in the reply stays on the parsed RootObject.
 */
using System;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion
{
    public class RequestActivarDesactivarServicio : RequestOperacion
    {
        public RequestActivarDesactivarServicio(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            // Passes null in the argument slot that RequestDiscoveryMSISDN fills with its header
            // dictionary.
            this.init<RootObject>(null);
        }
        
        override 
        public void webRequestParsedCallback(){
            RootObject theRootObject = (RootObject)rootObject;
            // Only a reply with mensaje is reported. Without mensaje, four nulls go to
            // genericHandler and numAutorizacion is not passed on.
            if (theRootObject != null && theRootObject.mensaje != null) {
                genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
            } else {
                genericHandler(new GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
            }
            // Cleared once genericHandler has been given the callback.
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
            public string numAutorizacion { get; set; }
            public string token { get; set; }
        }
    }
}
