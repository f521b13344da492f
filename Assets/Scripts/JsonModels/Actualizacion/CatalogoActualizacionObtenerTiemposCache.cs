/*
 * Applies a server catalog of cache expiry times to the client's local cache settings. startUpdate
 * walks every retorno entry, maps its nombre to one of the client's request types, and saves
 * tiempo_expiracion_cache as that type's maxTime through ConfiguracionCacheModel.insertOrUpdate.
 * The catalogo record is deleted only after a pass without exceptions. webRequestParsedCallback
 * then notifies the caller once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;
using Scripts.JsonModels.Operacion;
namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionObtenerTiemposCache : RequestActualizacion
    {
        public CatalogoActualizacionObtenerTiemposCache(string uri, Action callback)
            : base(uri, callback, string.Empty)
        {
            // startUpdate casts rootObject to this same RootObject, so the type passed here must
            // stay in step with that cast; a mismatch would make the cast throw and the update
            // fail.
            init<RootObject>();
        }

        #region roots
        public class Retorno
        {
            public int tcamtopcionlogid { get; set; }
            public string nombre { get; set; }
            public string descripcion { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string modificado_el { get; set; }
            public string modificado_por { get; set; }
            public int aplica_cache { get; set; }
            /// <summary>
            /// Of all the entry's fields, only nombre and this one are read by startUpdate. The
            /// value is copied unchanged into maxTime.
            /// </summary>
            public int tiempo_expiracion_cache { get; set; }
            public int tiempo_expiracion_redis { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        #endregion

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    var tiemposCache = (RootObject)rootObject;
                    // An empty or missing retorno list skips all work but still counts as success.
                    // The catalogo record is then deleted and the existing cache settings are left
                    // as they were.
                    if (tiemposCache != null && tiemposCache.retorno != null && tiemposCache.retorno.Count > 0)
                    {
                        foreach (var tiempoCache in tiemposCache.retorno)
                        {//se itera por cada retorno
                            /* se coloca null para que, si el nombre que llega desde el cátalogo
                             * no corresponde a ninguna de las opciones que el cliente maneja,
                             * no se actualice ninguna configuración*/
                            Type VariableCacheItemType = null;
                            if (tiempoCache.nombre != null)
                            {
                                // Names are compared after ToUpperInvariant, so letter case from
                                // the server does not matter. For example, "consultaDocumentos"
                                // becomes "CONSULTADOCUMENTOS" and selects RequestSaldoPostpago. A
                                // null nombre leaves the type unset, so the entry is skipped.
                                if (tiempoCache.nombre.ToUpperInvariant().Equals("CONSULTADOCUMENTOS"))
                                    VariableCacheItemType = typeof(RequestSaldoPostpago);
                                else if (tiempoCache.nombre.ToUpperInvariant().Equals("MICUENTACONSUMO"))
                                    VariableCacheItemType = typeof(RequestMiCuenta);
                                else if (tiempoCache.nombre.ToUpperInvariant().Equals("CONSUMOGENERAL"))
                                    VariableCacheItemType = typeof(RequestMisConsumos);
                                else if (tiempoCache.nombre.ToUpperInvariant().Equals("CONSULTAREFERIDOS"))
                                    VariableCacheItemType = typeof(RequestConsultaReferidos);
                                else if (tiempoCache.nombre.ToUpperInvariant().Equals("BUZONNOTIFICACIONES"))
                                    VariableCacheItemType = typeof(RequestBuzonNotificaciones);
                                else if (tiempoCache.nombre.ToUpperInvariant().Equals("HORASSUSCRIPCION"))
                                    VariableCacheItemType = typeof(CatalogoActualizacionHorasPaquetes);
                            }

                            //si se reconoció el tipo, se actualiza su configuración de cache
                            if (VariableCacheItemType != null)
                            {
                                // Each matched entry gets a fresh model that carries only maxTime.
                                // insertOrUpdate receives the mapped request type, which ties the
                                // setting to that request class.
                                var configuracionCache = new ConfiguracionCacheModel();
                                configuracionCache.maxTime = tiempoCache.tiempo_expiracion_cache;

                                configuracionCache.insertOrUpdate(VariableCacheItemType);
                            }
                        }
                        
                    }
                    // This line is reached only if every entry was processed without an exception.
                    // Any throw goes to the catch, which leaves updateCompleted false and keeps
                    // the catalogo record. Settings already written for earlier entries stay in
                    // place.
                    updateCompleted = true;
                }
                catch (Exception e)
                {
                    updateCompleted = false;
                }
            }
            //en caso de éxito eliminar el cátalogo
            if (updateCompleted)
                catalogo.delete();
        }

        public override void webRequestParsedCallback()
        {//se ejecuta on main thread
            if (callback != null)
            {
                callback();
                // Clearing callback after the call means that calling this method again does
                // nothing.
                callback = null;
            }
        }

    }
}
