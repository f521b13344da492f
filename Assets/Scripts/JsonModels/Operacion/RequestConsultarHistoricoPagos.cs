/*
 * Handles the payment history response for a POST request. The constructor turns conReintentos on
 * and registers RootObject with init, and the postData argument goes to RequestPostOperacion as
 * given. webRequestParsedCallback sends the token, result code, display flag and description to
 * genericHandler through RequestPostOperacion's four-argument GenericRootObject, then clears the
 * callback. The cobrosHistoricos list is mapped from the JSON but not read here.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RequestConsultarHistoricoPagos : RequestPostOperacion
    {
        public RequestConsultarHistoricoPagos(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            // Retries are enabled for this history query.
            base.conReintentos = true;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // A missing mensaje is handled like a null rootObject, so genericHandler gets four
            // nulls.
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                // All four server values are forwarded here, token and descripcion included.
                // RequestConsultaDebitoAutomaticoDTH passes null in those two positions.
                base.genericHandler(new Scripts.Data.RequestPostOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }
            // Cleared after the handoff, so a second call on this instance passes genericHandler a
            // null callback.
            callback = null;
        }

        /// <summary>
        /// transactionid is the only integer field; montoCobro and fechaEjecucion stay strings.
        /// </summary>
        public class CobrosHistorico
        {
            public string codCliente { get; set; }

            public string descripcion_ejecucion { get; set; }

            public string estado { get; set; }

            public string fechaEjecucion { get; set; }

            public string montoCobro { get; set; }

            public string numeroAutorizacion { get; set; }

            public string numTelefonoDestino { get; set; }

            public string tipo { get; set; }

            public int transactionid { get; set; }
        }

        public class Mensaje
        {
            public string clase { get; set; }

            public string codResultado { get; set; }

            public string descripcion { get; set; }

            public string estadoRecarga { get; set; }

            public string excepcion { get; set; }

            public string metodo { get; set; }

            public string modulo { get; set; }

            public string mostrar { get; set; }

            public string origen { get; set; }

            public string tipoExcepcion { get; set; }

            public string tuxedoEjecutado { get; set; }

            public string tuxedoRespuesta { get; set; }
        }

        /// <summary>
        /// All seven fields are strings, including codArea, numTelefonoDestino and version.
        /// </summary>
        public class PostRootObject
        {
            public string canal { get; set; }

            public string codArea { get; set; }

            public string correoElectronico { get; set; }

            public string numTelefono { get; set; }

            public string numTelefonoDestino { get; set; }

            public string token { get; set; }

            public string version { get; set; }
        }

        public class RootObject
        {
            public List<RequestConsultarHistoricoPagos.CobrosHistorico> cobrosHistoricos { get; set; }

            public RequestConsultarHistoricoPagos.Mensaje mensaje { get; set; }

            public string token { get; set; }
        }
    }
}
