/*
 * Fetches the secondary numbers linked for data sharing, with retries on. The reply's phoneDto
 * list pairs each phone with its subscriberId. webRequestParsedCallback reports only the token and
 * mensaje to genericHandler, tagged OperationType.None, and then clears the callback.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion.DataSharing
{
    public class RequestDataSharingNumerosSecundarios : RequestOperacion
    {
        public RequestDataSharingNumerosSecundarios(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            this.init<RootObject>(null);
        }
        
        override 
        public void webRequestParsedCallback(){
            RootObject theRootObject = (RootObject)rootObject;
            // Both the root and its mensaje must be present; otherwise genericHandler gets four
            // nulls. phoneDto never reaches genericHandler in either case and stays only on the
            // parsed RootObject.
            if (theRootObject != null && theRootObject.mensaje != null) {
                genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
            } else {
                genericHandler(new GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
            }
            // Released after its single hand-off.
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

        public class PhoneDto
        {
            public PhoneDto()
            {
            }
            /// <summary>
            /// The phone and subscriberId are strings here, while RequestDataSharingValidarNumero
            /// parses subscriberId as an int.
            /// </summary>
            public string phone { get; set; }
            public string subscriberId { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {
            }
            public Mensaje mensaje { get; set; }
            public System.Collections.Generic.List<PhoneDto> phoneDto { get; set; }
            public string token { get; set; }
        }
    }
}
