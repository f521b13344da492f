/*
 * Posts a DTH equipment purchase and turns the parsed reply into a GenericRootObject, which goes
 * to genericHandler with the caller's callback. The constructor sets conReintentos to false and
 * calls init<RootObject>(), so the reply is later read from rootObject as this class's nested
 * RootObject. webRequestParsedCallback reads only the mensaje part of that reply. Deco,
 * NotificaCobro and PostRootObject give the shape of a request body, and Mensaje and RootObject
 * give the shape of the reply.
 */
using Scripts.Data;
using Scripts.DataModels;
using System;
using System.Collections.Generic;

namespace JsonModels.Operacion
{
    public class RequestCompraEquipoDTH : RequestPostOperacion
    {
        public RequestCompraEquipoDTH(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            conReintentos = false;
            // The type given to init must be the one webRequestParsedCallback casts rootObject to;
            // a different type would make that cast throw.
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // A null rootObject passes through the cast as null and falls into the else branch, so
            // genericHandler is still called once.
            RootObject o = (RootObject)rootObject;
            if (o != null && o.mensaje != null)
            {
                // The reply model has no token, so the token slot is null even on success. Only
                // codResultado, mostrar and descripcion are forwarded, and the server text is
                // passed on unchanged.
                genericHandler(new GenericRootObject(null, o.mensaje.codResultado,
                        o.mensaje.mostrar, o.mensaje.descripcion), callback);
            }
            else
            {
                // Reached when nothing was parsed or the reply lacked mensaje; all four values are
                // null, but the callback is still handed over.
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }

            // After this, a repeated invocation would pass null to genericHandler instead of the
            // caller's action.
            callback = null;
        }

        public class Deco
        {
            public Deco()
            {
            }

            public string codArticulo { get; set; }
            public string codMoneda { get; set; }
            public string codPlanTarif { get; set; }
            public string impTarifa { get; set; }
            public string tipoDeco { get; set; }
            public string tipoEquipo { get; set; }
            public string usuario { get; set; }
        }

        public class NotificaCobro
        {
            public NotificaCobro()
            {
            }

            public string codCliente { get; set; }
            public string codResolucion { get; set; }
            public string desResolucion { get; set; }
            public string fechaPro { get; set; }
            public string monto { get; set; }
            public string numAut { get; set; }
            public string pan { get; set; }
            public string tipoCobro { get; set; }
        }

        public class PostRootObject
        {
            public PostRootObject()
            {
            }

            public string codPais { get; set; }
            public string numTelefono { get; set; }
            public string version { get; set; }
            public string token { get; set; }
            public string canal { get; set; }
            public string dthVentaId { get; set; }
            /// <summary>
            /// decos is a list, so one purchase body can carry several Deco entries, each with its
            /// own article, plan, amount and user fields.
            /// </summary>
            public List<Deco> decos { get; set; }
            public NotificaCobro notificaCobro { get; set; }
            public string usuario { get; set; }
        }

        //response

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

        public class RootObject
        {
            public RootObject()
            {
            }

            public string oSiD { get; set; }

            public Mensaje mensaje { get; set; }
        }
    }
}
