/*
 * Fetches the notification inbox as a cacheable request under
 * CacheModel.OperationType.Notifications. startUpdate stores nothing. webRequestParsedCallback
 * checks that estado reads "OK"; if it does not, it deletes the cache entry for that operation
 * type and the session's phone number. The caller's callback runs whatever the outcome, and only
 * once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
namespace Scripts.JsonModels.Actualizacion
{
    public class RequestBuzonNotificaciones : RequestActualizacion
    {
        public class Retorno
        {
            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            public string tcamtpushnotid { get; set; }
            public string asunto { get; set; }
            public string leido { get; set; }
            public string fechaProgramada { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public RequestBuzonNotificaciones(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            // Because cacheable is set, this type's expiry time is the one that
            // CatalogoActualizacionObtenerTiemposCache saves for the name BUZONNOTIFICACIONES.
            cacheable = true;
            operationType = CacheModel.OperationType.Notifications;

            init<RootObject>();
        }

        public override void startUpdate()
        {
        }

        public override void webRequestParsedCallback()
        {
            bool isOk = false;
            try {
                RootObject o = (RootObject)rootObject;
                // estado is compared without regard to case, so "ok" counts. A failed cast is
                // swallowed and treated as not OK.
                if (o != null && o.estado != null && o.estado.ToUpperInvariant().Equals("OK")) {
                    isOk = true;
                }
            } catch (Exception e) {
            }

            if (!isOk) {
                try {
                    // Session.telefono must parse as an int. If it does not, or the lookup throws,
                    // the exception is swallowed and the callback still runs.
                    var cacheItem = CacheModel.getCacheModel(operationType, int.Parse(Session.telefono));
                    if (cacheItem != null) {
                        cacheItem.delete();
                    }
                } catch (Exception e) {
                }
            }

            if (callback != null)
            {
                callback();
            }
            // Clearing callback means a second call does not notify the caller again.
            callback = null;
        }
    }
}
