/*
 * Stores and reads one update timestamp string per country code in the local "fecha_actualizacion"
 * table, keyed by codPais. update writes the instance's value, and getFechaActualizacion reads it
 * back for a given country. Both open the shared connection from iBoxConnector on each call. Both
 * log database errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using iBoxDB.LocalServer;
using Scripts.Data;

namespace Scripts.DataModels
{
    public class FechaActualizacionModel
    {
        private static string TABLENAME = "fecha_actualizacion";

        public FechaActualizacionModel(string fecha, int cod_pais)
        {
            fechaActualizacion = fecha;
            codPais = cod_pais;
        }

        public FechaActualizacionModel()
		{
		}

		public string fechaActualizacion { get; set; }

        public int codPais { get; set; }

        /// <summary>
        /// Upserts by codPais: when no row exists, this whole object is inserted; otherwise only
        /// fechaActualizacion is copied onto the stored row, so other stored fields stay as they
        /// are.
        /// </summary>
        public void update()
        {
            try
            {
				DB.AutoBox db = iBoxConnector.getConnection();
                FechaActualizacionModel entity = db.SelectKey<FechaActualizacionModel>(TABLENAME, codPais);
                if (entity == null)
                {
                    db.Insert<FechaActualizacionModel>(TABLENAME, this);
                }
                else
                {
                    entity.fechaActualizacion = fechaActualizacion;
                    db.Update<FechaActualizacionModel>(TABLENAME, entity);
                }
            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        public static string getFechaActualizacion(int codPais)
        {
            // Fallback returned when there is no row, the stored value is null, or the lookup
            // throws.
            string res = "20120101000000";
            try
            {
				DB.AutoBox db = iBoxConnector.getConnection();
                FechaActualizacionModel entity = db.SelectKey<FechaActualizacionModel>(TABLENAME, codPais);
                if (entity != null && entity.fechaActualizacion != null)
                {
                    res = entity.fechaActualizacion;
                }
            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }

            return res;
        }

        /// <summary>
        /// Wrapper holding a RECORDS list of rows.
        /// </summary>
        public class RootObject
        {
            public List<FechaActualizacionModel> RECORDS { get; set; }
        }
    }
}
