/*
 * Parses the reply of an identification-types query into RootObject and hands only its mensaje
 * status to the inherited genericHandler, together with the stored callback. The constructor sets
 * conReintentos before it calls init with RootObject. webRequestParsedCallback then casts
 * rootObject back to that same type, so both must name the same class.
 */
using Scripts.DataModels;
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerTiposIdDTH : Data.RequestOperacion
    {
        public RequestObtenerTiposIdDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // A null rootObject, or one without mensaje, takes the else branch below rather than
            // having its fields read.
            RootObject response = (RootObject)this.rootObject;

            if (response != null && response.mensaje != null)
            {
                // The token argument is null and operationType is passed as a fifth argument;
                // identificaciones stays on the parsed object and is not read here.
                this.genericHandler(new GenericRootObject(null, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion, operationType), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

            // Cleared after the hand-off, so a later run of this method passes null rather than
            // the same delegate again.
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
        public class Identificacion
        {
            public Identificacion()
            {

            }

            public string codIdentificacion { get; set; }
            public string descripcion { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {

            }

            public RequestObtenerTiposIdDTH.Mensaje mensaje { get; set; }
            public List<RequestObtenerTiposIdDTH.Identificacion> identificaciones { get; set; }
        }

    }
}
