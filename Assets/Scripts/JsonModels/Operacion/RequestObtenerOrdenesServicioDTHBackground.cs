/*
 * Background variant that parses into RequestObtenerOrdenesServicioDTH.RootObject and reports it
 * like that class's default path. The mensaje status goes to genericHandler with
 * this.operationType, or all nulls with OperationType.None when root or mensaje is missing. It
 * uses the fixed label "Cargando" and has no ignoreErrorState option.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    public class RequestObtenerOrdenesServicioDTHBackground : RequestOperacionBackground
    {
        public RequestObtenerOrdenesServicioDTHBackground(string uri, Action callback) : 
            base(uri, callback, "Cargando")
        {
            conReintentos = true;
            // Registers the foreground class's nested RootObject, which the cast in
            // webRequestParsedCallback must match.
            init<RequestObtenerOrdenesServicioDTH.RootObject>();
        }

        public override void webRequestParsedCallback()
        {

            RequestObtenerOrdenesServicioDTH.RootObject root = (RequestObtenerOrdenesServicioDTH.RootObject)this.rootObject;

            if (root != null && root.mensaje != null)
            {
                genericHandler(new GenericRootObject
                    (
                        null, //Setearlo en null o le quedará la misma del request anterior.
                        root.mensaje.codResultado,
                        root.mensaje.mostrar,
                        root.mensaje.descripcion,
                        this.operationType
                    ), callback);
            }
            else
            {
                // Fallback that still passes the callback on, tagged with OperationType.None.
                genericHandler(new GenericRootObject
                    (
                        null,
                        null,
                        null,
                        null,
                        DataModels.CacheModel.OperationType.None
                    ), callback);
            }

            // Drops the callback after use, so a later call forwards null.
            callback = null;
        }

    }
}
