/*
 * Fetches detailed usage with retries and tags the result with the Usage operation type; callers
 * choose whether it is cached and whether a save to cache is forced. The parsed RootObject becomes
 * a GenericRootObject, passed with the callback to genericHandler. The nested classes form a tree:
 * RootObject holds ConsumoGeneral groups, each with ConsumoDetalle items, which can nest, and
 * per-line LineasSecundaria entries. RequestMisConsumosBackground reuses this RootObject as its
 * parse target.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using System.Collections.Generic;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestMisConsumos : RequestOperacion {

        /// <summary>
        /// The defaults give a cached request without a forced save: new RequestMisConsumos(uri,
        /// cb, label) sets cacheable to true and forceSaveCache to false.
        /// </summary>
        public RequestMisConsumos(string uri, Action callback, string loadingLabel, bool isCacheable = true, bool forceCache = false)
            : base(uri, callback, loadingLabel) {
            conReintentos = true;
            cacheable = isCacheable;
            operationType = CacheModel.OperationType.Usage;
            forceSaveCache = forceCache;
            this.init<RootObject>();
        }

        public override void webRequestParsedCallback ()
		{
            RootObject r = (RootObject)rootObject;
            // Only mensaje's codResultado, mostrar and descripcion, plus token, are forwarded.
            // consumoGeneral stays in rootObject for the caller to read.
            if ((r != null) && (r.mensaje != null)) {
                genericHandler(new GenericRootObject(r.token,
                                                             r.mensaje.codResultado,
                                                             r.mensaje.mostrar,
                                                             r.mensaje.descripcion,
                                                             operationType),
                                   callback);
            } else
                genericHandler(new GenericRootObject(null, null, null, null, operationType), callback);

            // Cleared so the callback cannot run twice from this object.
            callback = null;
		}

        /// <summary>
        /// Same fields as the Mensaje types in the other operations, but a separate class; each
        /// request type binds its own copy.
        /// </summary>
        [Serializable]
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

        /// <summary>
        /// A usage item. consumoDetalle has this same type, so items can nest to any depth, and
        /// code walking them must recurse and handle null lists. Flags and quantities are strings,
        /// not bools or numbers, so callers parse or compare text.
        /// </summary>
        [Serializable]
        public class ConsumoDetalle
        {
            public ConsumoDetalle()
            {
            }

            public string tipoConsumo { get; set; }
            public string tipo { get; set; }
            public string tipoRed { get; set; }
            public string tipoAgrupacion { get; set; }
            public string codigoPass { get; set; }
            public string codServSuplIdProdOfer { get; set; }
            public string codProdContratado { get; set; }
            public string cantidadInicial { get; set; }
            public string cantidadConsumida { get; set; }
            public string cantidadExcedente { get; set; }
            public string cantidadAcumuladoDisponible { get; set; }
            public string cantidadDisponible { get; set; }
            public string formatoCantidadExcedente { get; set; }
            public string formatoCantidadInicial { get; set; }
            public string formatoCantidadConsumida { get; set; }
            public string formatoCantidadAcumuladoDisponible { get; set; }
            public string formatoCantidadDisponible { get; set; }
            public string cantidadContratada { get; set; }
            public string flagInfinito { get; set; }
            public string flagGratuito { get; set; }
            public string flagDefaultInfinito { get; set; }
            public string fechaVencimiento { get; set; }
            public string codigosTipBonos { get; set; }
            public string fechaRenovacion { get; set; }
            public string flagRecurrente { get; set; }
            public List<ConsumoDetalle> consumoDetalle { get; set; }
        }

        /// <summary>
        /// Usage of one secondary line within a ConsumoGeneral group, with raw and formatted
        /// quantities side by side.
        /// </summary>
        [Serializable]
        public class LineasSecundaria
        {
            public LineasSecundaria()
            {
            }

            public string numTelefono { get; set; }
            public string tipoLinea { get; set; }
            public string tipoAgrupacion { get; set; }
            public string cantidadInicial { get; set; }
            public string cantidadConsumida { get; set; }
            public string cantidadDisponible { get; set; }
            public string formatoCantidadInicial { get; set; }
            public string formatoCantidadConsumida { get; set; }
            public string formatoCantidadDisponible { get; set; }
        }

        /// <summary>
        /// A usage group. Its four rangoDistribucion values are the only doubles in this model and
        /// read 0 when absent; every other quantity is a string.
        /// </summary>
        [Serializable]
        public class ConsumoGeneral
        {
            public ConsumoGeneral()
            {
            }

            public string etiqueta { get; set; }
            public string tipoConsumo { get; set; }
            public string tipoAgrupacion { get; set; }
            public string cantidadInicial { get; set; }
            public string cantidadConsumida { get; set; }
            public string cantidadExcedente { get; set; }
            public string cantidadDisponible { get; set; }
            public string cantidadAcumuladoDisponible { get; set; }
            public string formatoCantidadExcedente { get; set; }
            public string formatoCantidadInicial { get; set; }
            public string formatoCantidadConsumida { get; set; }
            public string formatoCantidadDisponible { get; set; }
            public string formatoCantidadAcumuladoDisponible { get; set; }
            public string flagInfinito { get; set; }
            public string flagGratuito { get; set; }
            public string contratadoLineaPrincipal { get; set; }
            public string contratadoLineaSecundaria { get; set; }
            public string formatoContratadoLineaPrincipal { get; set; }
            public string formatoContratadoLineaSecundaria { get; set; }
            public string tipoDistribucion { get; set; }
            public double rangoDistribucionDatos { get; set; }
            public double rangoDistribucionSMS { get; set; }
            public double rangoDistribucionVoz { get; set; }
            public double rangoDistribucionDinero { get; set; }
            public List<ConsumoDetalle> consumoDetalle { get; set; }
            public List<LineasSecundaria> lineasSecundarias { get; set; }
        }
            
        /// <summary>
        /// origen appears at the root as well as inside mensaje; only mensaje and token are read by
        /// the callback above.
        /// </summary>
        [Serializable]
        public class RootObject
        {
            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }
            public string origen { get; set; }
            public string token { get; set; }
            public List<ConsumoGeneral> consumoGeneral { get; set; }
        }
            
	}
}
