/*
 * Parses a payment reply into RootObject and forwards the reply token and mensaje status to
 * genericHandler with the stored callback. conReintentos is set to false before init registers
 * RootObject, and webRequestParsedCallback casts rootObject back to that type. The parametros
 * block stays on the parsed object and is not read in this method, and the callback field is
 * cleared after either branch.
 */
using Scripts.DataModels;
using System;

namespace Scripts.JsonModels.Operacion
{
    public class RequestPagoPasarelaDTH : Data.RequestOperacion
    {

        public RequestPagoPasarelaDTH(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            conReintentos = false;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject response = (RootObject)this.rootObject;

            if (response != null && response.mensaje != null)
            {
                // Unlike the query requests, the first argument is the reply token rather than
                // null, and no operationType is passed.
                this.genericHandler(new GenericRootObject(response.token, response.mensaje.codResultado, response.mensaje.mostrar, response.mensaje.descripcion), this.callback);
            }
            else
            {
                // Without a reply or mensaje, the handler still gets the callback, with token and
                // status all null.
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }

            // Cleared only after genericHandler has been given this.callback, so the handler
            // receives the original delegate.
            callback = null;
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
        /// Parameter set returned with the reply: impTrans is a double, tcamtlogid an int, and all
        /// other fields are strings.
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
            public double impTrans { get; set; }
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
            /// The only nested block the callback reads; its codResultado, mostrar and descripcion
            /// pass through unchanged.
            /// </summary>
            public RequestPagoPasarelaDTH.Mensaje mensaje { get; set; }
            public string numAutorizacion { get; set; }
            public string referencia { get; set; }
            public string token { get; set; }
            public string idLogTrans { get; set; }
            public RequestPagoPasarelaDTH.Parametros parametros { get; set; }
        }

    }
}
