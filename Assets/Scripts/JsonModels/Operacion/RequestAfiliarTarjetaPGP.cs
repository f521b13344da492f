/*
 * Posts a card affiliation like RequestAfiliarTarjeta but parses the reply as
 * RequestParametrosPGP.RootObject, which must expose mensaje and token. Both the init call and the
 * cast name that class. The token and message fields go to genericHandler with the callback, and
 * all four are null when the reply or its mensaje is missing.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestAfiliarTarjetaPGP : RequestPostOperacion
    {
        public RequestAfiliarTarjetaPGP(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
        {
            conReintentos = true;
            init<RequestParametrosPGP.RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RequestParametrosPGP.RootObject o = (RequestParametrosPGP.RootObject)rootObject;
            if (o != null && o.mensaje != null)
            {
                genericHandler(new GenericRootObject(o.token, o.mensaje.codResultado, o.mensaje.mostrar, o.mensaje.descripcion), callback);
            }
            else
            {
                genericHandler(new GenericRootObject(null, null, null, null), callback);
            }
            callback = null;
        }
    }
}
