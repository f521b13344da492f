/*
 * Parses the reply of a plan-types query, whose RootObject carries a list of Paquete entries and a
 * mensaje block, and forwards only the mensaje status to genericHandler with the stored callback.
 * The constructor sets conReintentos to true and calls init with RootObject, and
 * webRequestParsedCallback relies on that by casting rootObject to the same type. After either
 * branch the callback field is set to null.
 */
using Scripts.DataModels;
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerTiposPlanDTH : Data.RequestOperacion
    {
        public RequestObtenerTiposPlanDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            // Both parts must be present before codResultado, mostrar and descripcion can be read;
            // otherwise the else branch sends an all-null status, so the callback is still passed
            // on.
            if (response != null && response.mensaje != null)
            {
                // No token is forwarded here, unlike the payment requests, and operationType is
                // passed as a fifth argument.
                this.genericHandler(new GenericRootObject(null, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion, operationType), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

            callback = null;
        }


        /// <summary>
        /// One entry of paquetes. precio_paquete is typed double and tcamtdthpaquetesid,
        /// cantidad_canales and tcamtpais are typed int, while every other field, creado_el
        /// included, is kept as a string.
        /// </summary>
        public class Paquete
        {
            public Paquete()
            {

            }

            public int tcamtdthpaquetesid { get; set; }
            public string cod_paquete { get; set; }
            public string tipo_paquete { get; set; }
            public double precio_paquete { get; set; }
            public string titulo { get; set; }
            public string descripcion { get; set; }
            public int cantidad_canales { get; set; }
            public string url_canales { get; set; }
            public int tcamtpais { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string cod_moneda { get; set; }
            public string moneda { get; set; }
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

            public List<RequestObtenerTiposPlanDTH.Paquete> paquetes { get; set; }
            public RequestObtenerTiposPlanDTH.Mensaje mensaje { get; set; }
        }


    }
}
