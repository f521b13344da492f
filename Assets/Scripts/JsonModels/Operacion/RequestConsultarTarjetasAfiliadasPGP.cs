/*
 * Posts a query whose reply lists TarjetaRegistrada entries and passes the reply's status on
 * through genericHandler. The constructor sets conReintentos and registers RootObject with init,
 * whose type the callback cast relies on. webRequestParsedCallback copies the token, codResultado
 * and mostrar into a GenericRootObject, then clears the callback. This Mensaje has no descripcion
 * property, so the description slot is always null.
 */
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{

    public class RequestConsultarTarjetasAfiliadasPGP : Scripts.Data.RequestPostOperacion
    {
        public RequestConsultarTarjetasAfiliadasPGP(string uri, Action callback, string postData, string loadingLabel) :
            base(uri, callback, postData, loadingLabel)
        {
            this.conReintentos = true;
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            if (res != null && res.mensaje != null)
            {
                // descripcion is passed as null because this Mensaje has no descripcion property,
                // so any description text in the reply has nowhere to land.
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, null), callback);
            }
            else
            {
                // A null reply or a missing mensaje yields the all-null result.
                genericHandler(new Data.RequestPostOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // Clearing the callback prevents a second run on this instance from passing it to
            // genericHandler again.
            callback = null;
        }

        public class Mensaje
        {

            public Mensaje()
            {
            }

            public string codResultado { get; set; }

            public string mostrar { get; set; }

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

        public class TarjetaRegistrada
        {

            public TarjetaRegistrada()
            {
            }

            /// <summary>
            /// tcppusuariotokenid and cod_area are ints, unlike most fields here, so the reply has
            /// to carry numbers for them.
            /// </summary>
            public int tcppusuariotokenid { get; set; }

            public string usuario { get; set; }

            public string num_tarjeta { get; set; }

            public string emisor { get; set; }

            public string token { get; set; }

            public string destoken { get; set; }

            public string creado_por { get; set; }

            public string creado_el { get; set; }

            public string estado { get; set; }

            public int cod_area { get; set; }

            public string fecha_vence { get; set; }
        }

        public class RootObject
        {

            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }

            /// <summary>
            /// Not read in this class; the registered cards stay on rootObject.
            /// </summary>
            public List<TarjetaRegistrada> tarjetaRegistrada { get; set; }

            public string token { get; set; }
        }

    }
}
