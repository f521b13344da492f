/*
 * Asks whether a line is subscribed to data sharing, with retries turned on. After parsing,
 * webRequestParsedCallback forwards only the token and the mensaje code, show flag and description
 * to genericHandler with OperationType.None. estaSuscrito stays on the parsed RootObject and is
 * not passed along.
 */
using System;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion.DataSharing
{
    public class RequestDataSharingEstaSuscrito : RequestOperacion
    {
        public RequestDataSharingEstaSuscrito(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            // Passes null in the argument slot where RequestDiscoveryMSISDN passes its header
            // dictionary.
            this.init<RootObject>(null);
        }
        
        override 
        public void webRequestParsedCallback(){
            RootObject theRootObject = (RootObject)rootObject;
            // A reply without mensaje is treated like no reply: four nulls go to genericHandler,
            // so any estaSuscrito value in that reply is not reported.
            if (theRootObject != null && theRootObject.mensaje != null) {
                genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
            } else {
                genericHandler(new GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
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

        public class RootObject
        {
            public RootObject()
            {
            }
            public bool estaSuscrito { get; set; }
            public Mensaje mensaje { get; set; }
            public string token { get; set; }
        }
    }
}
