/*
 * Posts a query whose reply lists Tarjeta entries and turns the reply's status into a
 * GenericRootObject for genericHandler. The constructor sets conReintentos and registers
 * RootObject with init. webRequestParsedCallback casts rootObject back to that type, copies the
 * token, codResultado, mostrar and descripcion, and clears the callback once genericHandler has
 * it. PostRootObject describes a request body, but the constructor takes the body already as the
 * postData string, so nothing in this class builds one.
 */
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
    public class RequestConsultarTarjetasAfiliadas : Scripts.Data.RequestPostOperacion
    {
        public RequestConsultarTarjetasAfiliadas(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        { 
            this.conReintentos = true;
            // The cast in webRequestParsedCallback depends on this type argument; changing one
            // without the other makes the cast throw for a non-null reply.
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            // Both a missing reply and a missing mensaje lead to the all-null result, so the token
            // from the reply is lost in either case.
            if (res != null && res.mensaje != null)
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Clearing the callback here means any later run of this method on the same instance
            // passes null to genericHandler.
            callback = null;
        }

        /// <summary>
        /// Marked Serializable, but no code here creates or serializes it; it lists the fields a
        /// body for this query carries, including the token.
        /// </summary>
        [Serializable()]
        public class PostRootObject
        {

            public PostRootObject()
            {
            }

            public string numTelefono { get; set; }

            public string codArea { get; set; }

            public string correoElectronico { get; set; }

            public string canal { get; set; }

            public string version { get; set; }

            public string token { get; set; }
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

        public class Tarjeta
        {

            public Tarjeta()
            {
            }

            public string numeroTarjeta { get; set; }

            public string tokenTarjeta { get; set; }

            public string mascaraTarjeta { get; set; }

            public string estado { get; set; }

            public string tipoTarjeta { get; set; }

            public string nombreTitular { get; set; }
        }

        public class RootObject
        {

            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }

            /// <summary>
            /// The card list is not read by webRequestParsedCallback and is left on rootObject.
            /// </summary>
            public List<Tarjeta> tarjetas { get; set; }

            public string token { get; set; }
        }

    }

}
