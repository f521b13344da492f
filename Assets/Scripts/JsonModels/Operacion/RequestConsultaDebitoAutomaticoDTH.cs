/*
 * Queries automatic-debit enrollment. getPostRootString builds the JSON body from Session values.
 * The instance posts it with conReintentos on, and webRequestParsedCallback passes the result code
 * and display flag to genericHandler before clearing the callback. Its GenericRootObject comes
 * from RequestPostOperacion and takes four arguments; the first and last are passed as null. The
 * cliente and respuesta sections are mapped from the JSON but not read here.
 */
namespace Scripts.JsonModels.Operacion
{
    using LitJson;
    using Scripts;
    using Scripts.Data;
    using Scripts.DataModels;
    using System;
    using UnityEngine;

    public class RequestConsultaDebitoAutomaticoDTH : RequestPostOperacion
    {
        public RequestConsultaDebitoAutomaticoDTH(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            base.conReintentos = true;
            base.init<RootObject>(null);
        }

        /// <summary>
        /// Static, so it needs no instance. Each call reads Session at that moment, so it has to
        /// run after those session fields are filled or the body carries their defaults.
        /// </summary>
        public static string getPostRootString()
        {
            PostRootObject data = new PostRootObject();
            // codPais is converted to text because every PostRootObject field is a string.
            data.codPais = Session.codPais.ToString();
            data.numTelefono = Session.telefono;
            data.version = Session.versionApps;
            data.token = Session.token;
            // "ELREVAN" is a fixed channel value sent with every request of this kind.
            data.canal = "ELREVAN";
            data.usuario = Session.email;
            // idCliente is always sent as an empty string, while codCliente carries the session's
            // client code.
            data.idCliente = string.Empty;
            data.codCliente = Session.codCliente;
            // LitJson's JsonMapper writes the public properties, so the PostRootObject property
            // names become the JSON keys.
            return JsonMapper.ToJson(data);
        }

        public override void webRequestParsedCallback()
        {
            RootObject rootObject = (RootObject) base.rootObject;
            if ((rootObject != null) && (rootObject.mensaje != null))
            {
                // The first and last arguments are null. This RootObject has no token, and
                // mensaje.descripcion is not forwarded, whereas RequestConsultarHistoricoPagos
                // passes both.
                base.genericHandler(new Scripts.Data.RequestPostOperacion.GenericRootObject(null, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, null), this.callback);
            }
            else
            {
                base.genericHandler(new Scripts.Data.RequestPostOperacion.GenericRootObject(null, null, null, null), this.callback);
            }
            // Cleared after the handoff, so a repeated call on this instance passes a null
            // callback.
            this.callback = null;
        }

        /// <summary>
        /// Holds the enrolled client's card, contact and billing data. Dates and montoCobro are
        /// plain strings and are not parsed here.
        /// </summary>
        public class Cliente
        {
            public string codArea { get; set; }

            public string codCliente { get; set; }

            public string correo { get; set; }

            public string creadoEl { get; set; }

            public string creadoPor { get; set; }

            public string desToken { get; set; }

            public string estado { get; set; }

            public string fechaCobro { get; set; }

            public string fechaVencimiento { get; set; }

            public string idCliente { get; set; }

            public string marcaTarjeta { get; set; }

            public string modificadoEl { get; set; }

            public string modificadoPor { get; set; }

            public string montoCobro { get; set; }

            public string nombres { get; set; }

            public string numeroAbonado { get; set; }

            public string numeroTarjeta { get; set; }

            public string primerApellido { get; set; }

            public string segundoApellido { get; set; }

            public string telefono { get; set; }

            public string telefonoNotificaciones { get; set; }

            public string tipoCliente { get; set; }

            public string token { get; set; }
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

        public class PostRootObject
        {
            public string canal { get; set; }

            public string codCliente { get; set; }

            public string codPais { get; set; }

            public string idCliente { get; set; }

            public string numTelefono { get; set; }

            public string token { get; set; }

            public string usuario { get; set; }

            public string version { get; set; }
        }

        /// <summary>
        /// A second result block alongside mensaje. Only mensaje.codResultado and mensaje.mostrar
        /// decide what genericHandler receives.
        /// </summary>
        public class Respuesta
        {
            public string clase { get; set; }

            public string codResultado { get; set; }

            public string descripcion { get; set; }

            public string metodo { get; set; }
        }

        public class RootObject
        {
            public RequestConsultaDebitoAutomaticoDTH.Cliente cliente { get; set; }

            public RequestConsultaDebitoAutomaticoDTH.Mensaje mensaje { get; set; }

            public RequestConsultaDebitoAutomaticoDTH.Respuesta respuesta { get; set; }
        }
    }
}
