/*
 * Checks a phone number for data sharing, with retries on. RootObject carries a valido flag, an
 * integer subscriberId, mensaje and token. webRequestParsedCallback passes only the token and
 * mensaje fields to genericHandler with OperationType.None.
 */
using System;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion.DataSharing
{
    public class RequestDataSharingValidarNumero : RequestOperacion
    {
        public RequestDataSharingValidarNumero(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            this.init<RootObject>(null);
        }

        override 
        public void webRequestParsedCallback(){
            RootObject theRootObject = (RootObject)rootObject;
            // valido and subscriberId never reach genericHandler. A reply without mensaje reports
            // four nulls even when valido parsed.
            if (theRootObject != null && theRootObject.mensaje != null) {
                genericHandler(new GenericRootObject(theRootObject.token, theRootObject.mensaje.codResultado, theRootObject.mensaje.mostrar, theRootObject.mensaje.descripcion, CacheModel.OperationType.None), callback);
            } else {
                genericHandler(new GenericRootObject(null, null, null, null, CacheModel.OperationType.None), callback);
            }
            // Dropped after use so the request keeps no reference to the caller's delegate.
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
            public bool valido { get; set; }
            /// <summary>
            /// Parsed as an int here but as a string in PhoneDto and Distribucion, so passing it on
            /// needs a conversion.
            /// </summary>
            public int subscriberId { get; set; }
            public Mensaje mensaje { get; set; }
            public string token { get; set; }
        }
    }
}
