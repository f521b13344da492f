/*
 * Describes a personalized-offer reply and, once it is parsed, only runs the caller's callback
 * without looking at rootObject. RootObject.retorno lists offers, and each Retorno carries its own
 * claves list of Clave and detalle list of Detalle. All three types repeat
 * tcamtofertapersonalizadaid, so a Clave or Detalle can be tied to its offer by comparing that
 * value.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestOfertaPersonalizada : RequestActualizacion
    {

        public class Clave
        {
            public Clave()
            {
            }

            public int tcamtofertaclavesid { get; set; }
            public int tcamtofertapersonalizadaid { get; set; }
            public string palabra_clave { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string nombre { get; set; }
            public string descripcion { get; set; }
        }

        public class Detalle
        {
            public Detalle()
            {
            }

            public int tcamtofertadetalleid { get; set; }
            public int tcamtofertapersonalizadaid { get; set; }
            /// <summary>
            /// tipo_valor, valor_actual and valor_sugerido are all strings, so any numeric
            /// comparison between the current and suggested values needs a parse first.
            /// </summary>
            public string tipo_valor { get; set; }
            public string valor_actual { get; set; }
            public string valor_sugerido { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
        }

        public class Retorno
        {
            public Retorno()
            {
            }

            public string area { get; set; }
            public int tcamtofertapersonalizadaid { get; set; }
            public string nombre { get; set; }
            public string descripcion { get; set; }
            /// <summary>
            /// tipo_oferta, suscripcion, boton_rechazar and caduca are ints rather than bools, so
            /// tests on them must compare numbers.
            /// </summary>
            public int tipo_oferta { get; set; }
            public string bono_mth { get; set; }
            public string estado { get; set; }
            /// <summary>
            /// orden here is an int, whereas survey Pregunta.orden is a string. Sorting on this one
            /// is numeric, so 2 comes before 10.
            /// </summary>
            public int orden { get; set; }
            public string fecha_finaliza { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string modificado_el { get; set; }
            public string modificado_por { get; set; }
            public string cod_plan { get; set; }
            public int suscripcion { get; set; }
            public int boton_rechazar { get; set; }
            public int caduca { get; set; }
            public string img64 { get; set; }
            /// <summary>
            /// num_celular is nullable here, so an offer can arrive without a number. Check
            /// HasValue before reading Value, which throws when the value is empty.
            /// </summary>
            public int? num_celular { get; set; }
            public List<Clave> claves { get; set; }
            public List<Detalle> detalle { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {
            }

            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public RequestOfertaPersonalizada(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            // The null check, together with clearing callback, means a second call does nothing.
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }
    }
}
