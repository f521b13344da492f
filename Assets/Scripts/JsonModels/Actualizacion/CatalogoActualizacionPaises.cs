/*
 * Refreshes the country table. It marks every country inactive, then upserts each country in the
 * response with activo 1, so a country missing from the response stays inactive. Numeric fields
 * arrive as strings and are parsed while each model is built. The catalog entry is deleted only
 * when the pass completes without an exception.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionPaises : RequestActualizacion
    {

        #region PROPERTIES
        public bool isDone { private set; get; }
        public float progress { private set; get; }

        #endregion

        #region CONSTRUCTOR
        public CatalogoActualizacionPaises(string uri, Action callback) : base(uri, callback) { this.init<CatalogoActualizacionPaises.RootObject>(); }
        #endregion

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionPaises.RootObject auxObject = (CatalogoActualizacionPaises.RootObject)rootObject;

                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        // Everything is deactivated before the loop. If a record throws partway,
                        // the countries after it stay inactive and the catalog entry is kept for a
                        // later run.
                        PaisesModel.setInactiveAll();
                        foreach (CatalogoActualizacionPaises.Retorno itemRetorno in auxObject.retorno)
                        {
                            // A record without areaPais is skipped and stays inactive.
                            if (itemRetorno.areaPais != null)
                            {
                                // longitud_numero and cantVencimiento must be numeric. A null
                                // registro gives 0. porc_encuesta is parsed with the invariant
                                // culture, so "0.25" reads as 0.25 whatever the device locale is.
                                new PaisesModel
                                {
                                    activo = 1,
                                    codPais = Int32.Parse(itemRetorno.areaPais),
                                    nombre = itemRetorno.nombrePais,
                                    maxNumero = Int32.Parse(itemRetorno.longitud_numero),
                                    url = itemRetorno.url_condiciones,
                                    cantVencimiento = Int32.Parse(itemRetorno.cantVencimiento),
                                    muestraRegistro = itemRetorno.registro != null ? Int32.Parse(itemRetorno.registro) : 0,
                                    porcentajeTransacciones = double.Parse(itemRetorno.porc_encuesta, System.Globalization.CultureInfo.InvariantCulture)
                                }.insertOrUpdate();
                            }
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
        }

        public override void webRequestParsedCallback()
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        /// <summary>
        /// One country record; every field arrives as a string.
        /// </summary>
        public class Retorno
        {
            public string TcElrevanPais { get; set; }
            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            public string longitud_numero { get; set; }
            public string url_condiciones { get; set; }
            public string cantVencimiento { get; set; }
            public string registro { get; set; }
            public string porc_encuesta { get; set; }
            public Retorno()
            {
            }
        }
        /// <summary>
        /// The JSON envelope; retorno holds the countries.
        /// </summary>
        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
            public RootObject()
            {
            }
        }
    }
}
