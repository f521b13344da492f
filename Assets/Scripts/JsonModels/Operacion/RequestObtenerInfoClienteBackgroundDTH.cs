/*
 * Loads InfoNumVirtual identifiers, DecoContratado entries, a list of plans and a PlanActivo into
 * RootObject. It derives from RequestOperacionBackground and passes the fixed label "Cargando"
 * instead of taking a label from the caller. Its parsed callback skips both genericHandler and the
 * mensaje check: it only runs the callback if one is set. The caller must therefore inspect
 * rootObject, including mensaje, to tell success from failure.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerInfoClienteBackgroundDTH : RequestOperacionBackground
    {
        public RequestObtenerInfoClienteBackgroundDTH(string uri, Action callback) : 
            base(uri, callback, "Cargando")
        {
            conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // The null check matters because the callback is cleared below; a second call does
            // nothing.
            if (this.callback != null)
                this.callback();

            // Cleared after the first run, so the callback fires at most once through this method.
            callback = null;
        }

        /// <summary>
        /// Identifiers are typed as int here, while DecoContratado holds numAbonado and numVirtual
        /// as strings, so matching the two needs a conversion.
        /// </summary>
        public class InfoNumVirtual
        {
            public int codCliente { get; set; }
            public int codCuenta { get; set; }
            public int numAbonado { get; set; }
            public int numVirtual { get; set; }
            public int segmento { get; set; }
            public int ventaId { get; set; }
        }

        public class PlanActivo
        {
            public string codigoPaquete { get; set; }
            public string descPaquete { get; set; }
        }

        /// <summary>
        /// Parsed but not examined by webRequestParsedCallback; callers read it from rootObject.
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

        /// <summary>
        /// All values are strings, including dates and numbers such as fechaInstalacion and
        /// numeroSC.
        /// </summary>
        public class DecoContratado
        {
            public string codArticulo { get; set; }
            public string estado { get; set; }
            public string tipoEquipo { get; set; }
            public string tipoStb { get; set; }
            public string descripcion { get; set; }
            public string fechaInstalacion { get; set; }
            public string numAbonado { get; set; }
            public string numVirtual { get; set; }
            public string numeroSC { get; set; }
            public string numeroStb { get; set; }
        }


        /// <summary>
        /// planes reuses RequestObtenerTiposPlanDTH.Paquete, so changing that nested class changes
        /// how this reply is read.
        /// </summary>
        public class RootObject
        {
            public InfoNumVirtual infoNumVirtual { get; set; }
            public List<DecoContratado> decosContratados { get; set; }
            public List<RequestObtenerTiposPlanDTH.Paquete> planes { get; set; }
            public PlanActivo planActivo { get; set; }
            public Mensaje mensaje { get; set; }
        }

    }
}
