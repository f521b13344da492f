/*
 * Requests the Deco offers together with a cantidadMaxima value and parses them into RootObject.
 * It passes the mensaje status to genericHandler with the caller's callback, tagging success with
 * this.operationType and a null token. A missing root or mensaje is reported with all-null values
 * and OperationType.None. The decos list and cantidadMaxima are not read here; they remain on
 * rootObject for code that runs after the callback.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerDecos : RequestOperacion
    {
        public RequestObtenerDecos(string uri, Action callback, string loadingLabel) : 
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {

            // Relies on the type registered by init<RootObject>() in the constructor; a null
            // rootObject gives a null root.
            RootObject root = (RootObject)this.rootObject;

            // Success needs mensaje; decos alone does not make a reply count as valid.
            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject
                    (
                        null, //Setearlo en null o le quedará la misma del request anterior.
                        root.mensaje.codResultado,
                        root.mensaje.mostrar,
                        root.mensaje.descripcion,
                        this.operationType
                    ), callback);
            }
            else
            {
                // Empty-reply path with all four values null and OperationType.None, so the
                // callback is still handed to genericHandler.
                genericHandler(new GenericRootObject
                    (
                        null,
                        null,
                        null,
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Releases the callback once it is handed off, so a repeated call forwards null.
            callback = null;
        }

        /// <summary>
        /// Numeric JSON values go into int and double properties (precio is a double), while dates
        /// such as creado_el and codes such as cod_moneda stay strings.
        /// </summary>
        public class Deco
        {
            public int tcamtdthconfdecoid { get; set; }
            public string cod_plan_tarif { get; set; }
            public double precio { get; set; }
            public string titulo { get; set; }
            public string descripcion { get; set; }
            public string tipo_equipo { get; set; }
            public int orden { get; set; }
            public int tcamtpais { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public int cod_articulo { get; set; }
            public string tipo_deco { get; set; }
            public string usuario { get; set; }
            public string cod_moneda { get; set; }
            public string moneda { get; set; }
        }

        /// <summary>
        /// Only codResultado, mostrar and descripcion reach GenericRootObject.
        /// </summary>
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

        public class RootObject
        {
            /// <summary>
            /// cantidadMaxima is typed as string, so any numeric limit check has to parse it first.
            /// </summary>
            public string cantidadMaxima { get; set; }
            public List<Deco> decos { get; set; }
            public Mensaje mensaje { get; set; }
        }
    }
}
