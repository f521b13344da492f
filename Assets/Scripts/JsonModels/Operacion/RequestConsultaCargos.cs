/*
 * Handles the charges query response. The constructor turns conReintentos on and registers
 * RootObject with init. webRequestParsedCallback casts base.rootObject to that type, sends its
 * token, result code, display flag and description to genericHandler with the stored callback, and
 * then clears the callback. The cargo list stays on the parsed object and is not read here.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RequestConsultaCargos : RequestOperacion
    {
        public RequestConsultaCargos(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            // This is true here, while the purchase and terms requests set it to false.
            base.conReintentos = true;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            // This needs both rootObject and mensaje; a response without mensaje is treated like a
            // failed parse, and genericHandler gets four nulls.
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), this.callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Set to null after the handoff, so this instance cannot pass the same callback twice.
            this.callback = null;
        }

        /// <summary>
        /// Every amount-like field, including cantidad, descuento and monto, is a string, so
        /// callers have to parse it before doing arithmetic.
        /// </summary>
        public class Cargo
        {
            public string cantidad { get; set; }

            public string codConcepto { get; set; }

            public string desConcepto { get; set; }

            public string descuento { get; set; }

            public string moneda { get; set; }

            public string monto { get; set; }

            public string tipoConcepto { get; set; }

            public string unidadMedida { get; set; }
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

        public class RootObject
        {
            public List<RequestConsultaCargos.Cargo> cargo { get; set; }

            public RequestConsultaCargos.Mensaje mensaje { get; set; }

            public string token { get; set; }
        }
    }
}
