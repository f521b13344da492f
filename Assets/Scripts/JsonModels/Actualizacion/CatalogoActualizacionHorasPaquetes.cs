/*
 * Replaces the stored hour packages for the session's country with the hours in a parsed response.
 * The constructor marks the request cacheable under HourPackagesSubscriptions before init. On
 * success the catalog entry is deleted. On failure, the cache entry for that operation and the
 * session's phone number is deleted instead.
 */
using Scripts.DataModels;
using Scripts.Data;
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionHorasPaquetes : RequestActualizacion
    {
        public CatalogoActualizacionHorasPaquetes(string uri, Action callback) : base(uri, callback)
        {
            // These are set before init. The same operationType is used below to find the cache
            // entry to delete after a failure.
            this.cacheable = true;
            this.operationType = CacheModel.OperationType.HourPackagesSubscriptions;
            this.init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionHorasPaquetes.RootObject auxObject = (CatalogoActualizacionHorasPaquetes.RootObject)rootObject;

                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        // The old hours are deleted only when at least one new hour exists. An
                        // empty response leaves them in place and still counts as completed.
                        HorasPaquetesModel.deleteAll(Scripts.DataModels.Session.codPais);
                        foreach (CatalogoActualizacionHorasPaquetes.Retorno itemRetorno in auxObject.retorno)
                        {
                            // Every row takes the session's country rather than a value from the
                            // response, so the rows match the deleteAll above.
                            new HorasPaquetesModel
                            {
                                codPais = Scripts.DataModels.Session.codPais,
                                formato = itemRetorno.formato_hora_ampm,
                                hora = itemRetorno.hora_recurrencia
                            }.insert();
                        }
                    }
                    updateCompleted = true;
                }
                catch (Exception)
                {
                    updateCompleted = false;
                }
            }
            if (updateCompleted)
            {
                catalogo.delete();
            }
            else
            {
                // This also runs when rootObject is null and updateCompleted is false. telefono
                // must parse as an Int32, and any failure here is swallowed, so clearing the cache
                // never raises from startUpdate.
                try
                {
                    CacheModel cache = CacheModel.getCacheModel(this.operationType, Int32.Parse(Scripts.DataModels.Session.telefono));
                    if (cache != null)
                    {
                        cache.delete();
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// One recurrence hour; activo is deserialized but not stored.
        /// </summary>
        public class Retorno
        {
            public int hora_recurrencia { get; set; }
            public string formato_hora_ampm { get; set; }
            public int activo { get; set; }
        }

        /// <summary>
        /// The JSON envelope; retorno holds the hours.
        /// </summary>
        public class RootObject
        {
            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<CatalogoActualizacionHorasPaquetes.Retorno> retorno { get; set; }
        }

    }
}
