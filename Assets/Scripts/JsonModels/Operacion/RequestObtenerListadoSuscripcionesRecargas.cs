/*
 * Sends a POST carrying postData, parses the reply into RootObject and forwards its token and
 * mensaje status to genericHandler with the caller's callback. It derives from
 * RequestPostOperacion instead of RequestOperacion. It uses the four-argument GenericRootObject
 * constructor, so no operation type is passed on either the success or the empty branch. The
 * suscripcion list stays on rootObject for code that runs after the callback.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerListadoSuscripcionesRecargas : RequestPostOperacion
    {

        /// <summary>
        /// postData is handed to the RequestPostOperacion base along with uri, callback and the
        /// loading label.
        /// </summary>
        public RequestObtenerListadoSuscripcionesRecargas(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // A null rootObject casts to null and takes the else branch.
            RootObject root = (RootObject)this.rootObject;

            // Both root and mensaje must be present for the token and status to be forwarded.
            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject(root.token, root.mensaje.codResultado, root.mensaje.mostrar, root.mensaje.descripcion), callback);
            }
            else
            {
                // Empty reply: four nulls, again through the overload without an operation type.
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }

            // Clears the callback after handing it off; a repeated call forwards null.
            callback = null;
        }

        public class Mensaje
        {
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
        /// <summary>
        /// numTelefonoDestino, dia_recurrencia and hora_recurrencia are ints, while importe and
        /// proximaFechaEjecucion are strings and need parsing for arithmetic or date use.
        /// </summary>
        public class Suscripcion
        {
            public int id { get; set; }
            public string importe { get; set; }
            public string tipoRecurrencia { get; set; }
            public string descripcionEstado { get; set; }
            public int numTelefonoDestino { get; set; }
            public string tarjeta { get; set; }
            public string proximaFechaEjecucion { get; set; }
            public string token_tarjeta_afiliada { get; set; }
            public int dia_recurrencia { get; set; }
            public int hora_recurrencia { get; set; }
        }

        /// <summary>
        /// suscripcion holds a list of Suscripcion entries; token is the value forwarded first to
        /// GenericRootObject.
        /// </summary>
        public class RootObject
        {
            public Mensaje mensaje { get; set; }
            public List<Suscripcion> suscripcion { get; set; }
            public string token { get; set; }
        }
    }
}
