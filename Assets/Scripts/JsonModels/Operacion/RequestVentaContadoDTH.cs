/*
 * Posts a DTH sale whose body the caller supplies as a string, and declares the data classes for
 * the sale and the reply. PostRootObject groups header fields with a Venta, lists of Paquete and
 * Deco, and a Pago. The reply RootObject holds only a status mensaje. The constructor names the
 * reply type and turns retries off. After parsing, webRequestParsedCallback just runs the stored
 * callback and clears it.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    /// <summary>
    /// Posts a DTH sale (cash or financed kit) without retries.
    /// </summary>
    public class RequestVentaContadoDTH : RequestPostOperacion
    {
        /// <summary>
        /// postData goes to the base as a ready string; this class does not build or check it.
        /// </summary>
        public RequestVentaContadoDTH(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            // Without retries, a sale is not registered twice after a lost reply.
            conReintentos = false;
            init<RootObject>();
        }

        /// <summary>
        /// The common handler is skipped: the callback runs whatever mensaje says, and the caller
        /// checks codResultado (and a null rootObject) itself.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            // The callback field may be null, and invoking a null delegate would throw, so it is
            // checked first.
            if (this.callback != null)
                this.callback();

            // Cleared after the call so the request no longer keeps the delegate.
            callback = null;
        }

        public class Venta
        {
            public string apellido1 { get; set; }
            public string ciudad { get; set; }
            public string ciudadI { get; set; }
            public string codCuenta { get; set; }
            public string codCuota { get; set; }
            /// <summary>
            /// The int fields here (codDireccion, codModPago, codVendealer, numFijo, numOtro,
            /// telCybeno) hold 0 when never set, where a string field holds null.
            /// </summary>
            public int codDireccion { get; set; }
            public string codIdent { get; set; }
            public int codModPago { get; set; }
            public int codVendealer { get; set; }
            public string codigoTipoCuenta { get; set; }
            public string comentario { get; set; }
            public string comuna { get; set; }
            public string comunaI { get; set; }
            public string contrato { get; set; }
            public string correo { get; set; }
            public string dirFact { get; set; }
            public string dirInst { get; set; }
            public string instalacionId { get; set; }
            public string nomResponsable { get; set; }
            public string nombre { get; set; }
            /// <summary>
            /// numFijo is an int while numMovil is a string, so a leading zero or plus sign can
            /// survive only in numMovil.
            /// </summary>
            public int numFijo { get; set; }
            public string numIdent { get; set; }
            public string numIdentTrib { get; set; }
            public string numMovil { get; set; }
            public int numOtro { get; set; }
            public string provincia { get; set; }
            public string provinciaI { get; set; }
            public string region { get; set; }
            public string regionI { get; set; }
            public int telCybeno { get; set; }
            public string tipoCliente { get; set; }
            public string tipoLinea { get; set; }
            public string usrRegistro { get; set; }
            public string ventaId { get; set; }
        }

        public class Paquete
        {
            public string codPaquete { get; set; }
            public string tipoPaquete { get; set; }
            /// <summary>
            /// This is a double, while every other amount in this file is a string, such as
            /// montoCobro, impTarifa and montoEquipoContado.
            /// </summary>
            public double precioPaquete { get; set; }
        }

        public class Deco
        {
            public string codArticulo { get; set; }
            public string codMoneda { get; set; }
            public string codPlanTarif { get; set; }
            public string impTarifa { get; set; }
            public string tipoDeco { get; set; }
            public string tipoEquipo { get; set; }
            public string usuario { get; set; }
        }

        public class Pago
        {
            public string codCliente { get; set; }
            public string correo { get; set; }
            public string fechaCobro { get; set; }
            public string montoCobro { get; set; }
            public string pais { get; set; }
            /// <summary>
            /// Spelled with a capital L, unlike Venta.tipoCliente; C# member names are
            /// case-sensitive, so these are two different names.
            /// </summary>
            public string tipoCLiente { get; set; }
            public string usuario { get; set; }
            public string desToken { get; set; }
            public string fechaVencimiento { get; set; }
            public string marcaTarjeta { get; set; }
            public string numeroTarjeta { get; set; }
            public string token { get; set; }
        }

        public class PostRootObject
        {
            public string codPais { get; set; }
            public string numTelefono { get; set; }
            public string version { get; set; }
            public string token { get; set; }
            public string canal { get; set; }
            public string refPagoFinanciado { get; set; }
            public string desc_region { get; set; }
            public string desc_provincia { get; set; }
            public string desc_ciudad { get; set; }
            public string desc_comuna { get; set; }
            public string desc_region_inst { get; set; }
            public string desc_provincia_inst { get; set; }
            public string desc_ciudad_inst { get; set; }
            public string desc_comuna_inst { get; set; }
            /// <summary>
            /// "D" for a debit card charge, "C" for a credit card charge.
            /// </summary>
            public string tipoCobro { get; set; }
            /// <summary>
            /// venta, paquetes, decos and pago are references and stay null until the caller sets
            /// them.
            /// </summary>
            public Venta venta { get; set; }
            public List<Paquete> paquetes { get; set; }
            public List<Deco> decos { get; set; }
            public Pago pago { get; set; }
            public string montoEquipoContado { get; set; }
        }

        //response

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
            /// Unlike the RootObject of RequestTopUpSos and similar requests, this reply has no
            /// token property, so no token can be read from it.
            /// </summary>
            public Mensaje mensaje { get; set; }
        }
    }
}
