/*
 * Fetches the account summary with retries and caching under the MyAccount operation type.
 * webRequestParsedCallback turns the parsed RootObject into a GenericRootObject tagged with that
 * type and passes it, with the callback, to genericHandler. The nested classes give the response
 * shape that init binds to.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using System.Collections.Generic;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestMiCuenta : RequestOperacion {

        public RequestMiCuenta(string uri, Action callback, string loadingLabel)
            : base(uri, callback, loadingLabel) {
            // The three flags are set before init<RootObject>(). Here cacheable is fixed to true,
            // unlike RequestMisConsumos, where the caller chooses.
            conReintentos = true;
            cacheable = true;
            operationType = CacheModel.OperationType.MyAccount;
            this.init<RootObject>();
        }

        public override void webRequestParsedCallback ()
		{
            RootObject r = (RootObject)rootObject;
            // A response counts only when mensaje is present. Without it, or without any parse,
            // the all-null result still carries operationType, so it is classed under MyAccount
            // either way.
            if ((r != null) && (r.mensaje != null)) {
                genericHandler(new GenericRootObject(r.token,
                                                             r.mensaje.codResultado,
                                                             r.mensaje.mostrar,
                                                             r.mensaje.descripcion,
                                                             operationType),
                                   callback);
            } else
                genericHandler(new GenericRootObject(null, null, null, null, operationType), callback);

            // Cleared so this request cannot deliver its callback again.
            callback = null;
		}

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
        /// One usage line of the summary. Amounts arrive as strings, and the formato* fields hold
        /// the display form beside each raw value.
        /// </summary>
        [Serializable]
        public class Consumo
        {
            public Consumo()
            {
            }

            public string tipoConsumo { get; set; }
            public string cantidadInicial { get; set; }
            public string cantidadConsumida { get; set; }
            public string cantidadExcedente { get; set; }
            public string formatoCantidadExcedente { get; set; }
            public string formatoCantidadInicial { get; set; }
            public string formatoCantidadConsumida { get; set; }
        }
            
        /// <summary>
        /// Balances and contract data are all strings as sent. token is forwarded to
        /// GenericRootObject along with mensaje's result fields; the rest stays in rootObject for
        /// the caller.
        /// </summary>
        [Serializable]
        public class RootObject
        {
            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }
            public string nombreCliente { get; set; }
            public string direccionCliente { get; set; }
            public string correoCliente { get; set; }
            public string codPlanTarifario { get; set; }
            public string planTarifario { get; set; }
            public string fechaActivacion { get; set; }
            public string descTerminal { get; set; }
            public string codCuenta { get; set; }
            public string codCliente { get; set; }
            public string fechaUltRenov { get; set; }
            public string mesesContrato { get; set; }
			public string saldoPendiente { get; set; }
            public string saldoMora { get; set; }
			public string saldoPrepago { get; set; }
            public List<Consumo> consumos { get; set; }
            public string token { get; set; }

            public string saldoFinanciamiento { get; set; }
            public string numCuota { get; set; }
            public string montoCuota { get; set; }
        }
            

	}
}
