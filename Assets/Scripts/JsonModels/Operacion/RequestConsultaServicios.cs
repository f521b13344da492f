/*
 * Handles the services query response. The constructor turns conReintentos on and registers
 * RootObject with init. A result code of "-3303" while Session.codPais equals 0x1f7 and
 * Session.aplicaBloqueoNavegacion is true makes webRequestParsedCallback run the stored callback
 * directly. Every other response goes to genericHandler with that callback. The callback is
 * cleared on every path.
 */
namespace Scripts.JsonModels.Operacion
{
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class RequestConsultaServicios : RequestOperacion
    {
        public RequestConsultaServicios(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
        {
            base.conReintentos = true;
            base.init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                // All three conditions must hold. Code "-3303" with any other codPais, or with
                // aplicaBloqueoNavegacion false, still goes to genericHandler.
                if (((rootObject.mensaje.codResultado != null) && rootObject.mensaje.codResultado.Equals("-3303")) && ((Session.codPais == 0x1f7) && Session.aplicaBloqueoNavegacion))
                {
                    // This path skips genericHandler entirely, so the response's token, display
                    // flag and description are not passed on.
                    if (this.callback != null)
                    {
                        this.callback();
                    }
                    this.callback = null;
                }
                else
                {
                    base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion, CacheModel.OperationType.None), this.callback);
                }
            }
            else
            {
                // A null rootObject or mensaje leads to a GenericRootObject of four nulls.
                base.genericHandler(new Scripts.Data.RequestOperacion.GenericRootObject(null, null, null, null, CacheModel.OperationType.None), this.callback);
            }
            // Runs after both branches, so the callback is null once this method returns,
            // whichever path ran.
            this.callback = null;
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
            public RequestConsultaServicios.Mensaje mensaje { get; set; }

            public List<RequestConsultaServicios.Servicio> servicios { get; set; }

            public string token { get; set; }
        }

        /// <summary>
        /// Each service entry holds strings only, including url and estadoTransaccion; none of them
        /// is read here.
        /// </summary>
        public class Servicio
        {
            public string codServicio { get; set; }

            public string descServicio { get; set; }

            public string estado { get; set; }

            public string estadoTransaccion { get; set; }

            public string tipo { get; set; }

            public string url { get; set; }
        }
    }
}
