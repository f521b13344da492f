/*
 * Parses a reply that pairs a mensaje status with a token, several identifiers and a Parametros
 * block, and forwards the token and status to genericHandler with the stored callback.
 * conReintentos is set to false before init registers RootObject, which webRequestParsedCallback
 * casts rootObject back to, and the callback field is cleared after either branch. The file also
 * declares AgreagarTarjetaRootObject and ModificarTarjetaRootObject, shapes that this class's own
 * methods do not read.
 */
using Scripts.DataModels;
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestParametrosPGP : Data.RequestOperacion
    {
        public RequestParametrosPGP(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            // Only mensaje decides the branch; parametros, transaccionId and the other identifiers
            // stay on the parsed object.
            if (response != null && response.mensaje != null)
            {
                this.genericHandler(new GenericRootObject(response.token, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
            }
            else
            {
                // A missing reply or mensaje still passes the callback on, with every status field
                // null.
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

            callback = null;
        }

        /// <summary>
        /// All eight fields are strings, from codArea and numTelefono through desToken to
        /// emailUsuario.
        /// </summary>
        public class AgreagarTarjetaRootObject
        {
            public AgreagarTarjetaRootObject()
            {

            }

            public string codArea { get; set; }
            public string numTelefono { get; set; }
            public string tipoTarjeta { get; set; }
            public string desToken { get; set; }
            public string canal { get; set; }
            public string token { get; set; }
            public string version { get; set; }
            public string emailUsuario { get; set; }
        }

        /// <summary>
        /// Shares codArea, numTelefono, canal, token and version with AgreagarTarjetaRootObject,
        /// but names its email field correoElectronico and nests the card as a
        /// RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada instead of flat tipoTarjeta and
        /// desToken fields.
        /// </summary>
        public class ModificarTarjetaRootObject
        {
            public ModificarTarjetaRootObject()
            {

            }

            public string codArea { get; set; }
            public string numTelefono { get; set; }
            public string canal { get; set; }
            public string token { get; set; }
            public string version { get; set; }
            public string correoElectronico { get; set; }
            public RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta { get; set; }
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

        /// <summary>
        /// Parameter set in the reply. impTrans is declared int here, while
        /// RequestPagoPasarelaDTH.Parametros declares it double, so the two classes are not
        /// interchangeable for that field.
        /// </summary>
        public class Parametros
        {
            public Parametros()
            {

            }

            public string idVersion { get; set; }
            public string idEntidad { get; set; }
            public string idComercio { get; set; }
            public string idUsuario { get; set; }
            public string idtm { get; set; }
            public string opcToken { get; set; }
            public string idPedido { get; set; }
            public string codPais { get; set; }
            public int impTrans { get; set; }
            public string codMon { get; set; }
            public string timeTrans { get; set; }
            public string idioma { get; set; }
            public string ipOrigen { get; set; }
            public string firmToken { get; set; }
            public string urlOK { get; set; }
            public string urlKO { get; set; }
            public string sNombreEvento { get; set; }
            public string emailUsuario { get; set; }
            public string urlpgp { get; set; }
            public string sIdWindow { get; set; }
            public int tcamtlogid { get; set; }
            public string destoken { get; set; }
        }

        public class RootObject
        {
            public RootObject()
            {

            }

            /// <summary>
            /// Together with token, the only member webRequestParsedCallback reads.
            /// </summary>
            public RequestParametrosPGP.Mensaje mensaje { get; set; }
            public string token { get; set; }
            public string numAutorizacion { get; set; }
            public string transaccionId { get; set; }
            public string referencia { get; set; }
            public string idLogTrans { get; set; }
            public RequestParametrosPGP.Parametros parametros { get; set; }
        }

    }
}
