/*
 * Tracks, per country and phone number, a registrado flag in the "configuracion_notificaciones"
 * table. numeroRegistrado finds the registered number for a country. The notificacion property
 * reads the flag for this object's phone and country. insertOrUpdate writes the flag. Errors are
 * logged, and each call returns a default instead of throwing.
 */
using System;
using System.Linq;
using iBoxDB.LocalServer;
using Scripts.Data;

namespace Scripts.DataModels
{
    public class NotificacionesModel
    {
        private static string TABLENAME = "configuracion_notificaciones";

        public int telefono { get; set; }

        public int registrado { get; set; }

        public int codigo_pais { get; set; }

        /// <summary>
        /// codPais must be numeric: the first int.Parse runs outside the try, so bad text throws to
        /// the caller. With no row where registrado is 1, the result keeps registrado 0 and
        /// telefono 0; otherwise it takes the first matching row's phone and flag.
        /// </summary>
        public static NotificacionesModel numeroRegistrado(string codPais)
        {
            NotificacionesModel res = new NotificacionesModel();
            res.codigo_pais = int.Parse(codPais);
            res.registrado = 0;
            try
            {
                int codigoPais = int.Parse(codPais);
                DB.AutoBox db = iBoxConnector.getConnection();

                NotificacionesModel notificacion = db.Select<NotificacionesModel>(
                                                    @"from configuracion_notificaciones 
																 where codigo_pais == ? & 
																 registrado == ?", codigoPais, 1).FirstOrDefault();

                if (notificacion != null)
                {
                    res.telefono = notificacion.telefono;
                    res.registrado = notificacion.registrado;
                }
            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }
            return res;
        }

        /// <summary>
        /// Looks up the row matching this object's telefono and codigo_pais on every read. Returns
        /// its registrado value, or -1 when no row exists or the query throws.
        /// </summary>
        public int notificacion { get {
                try
                {
                    DB.AutoBox db = iBoxConnector.getConnection();

                    NotificacionesModel model = db.Select<NotificacionesModel>(
                                                        @"from configuracion_notificaciones 
									  where telefono == ? &
									  codigo_pais == ?", telefono, codigo_pais).FirstOrDefault();

                    if (model != null)
                    {
                        return model.registrado;
                    }
                }
                catch (Exception ex)
                {
                    MyLibs.MyHelpers.WriteLog(ex);
                }
                return -1;
            } }

        /// <summary>
        /// The existence check matches telefono and codigo_pais; the update then loads by key in
        /// the order codigo_pais, telefono and copies only registrado onto the stored row.
        /// </summary>
        public void insertOrUpdate()
        {
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                if (db.SelectCount("from configuracion_notificaciones where telefono == ? & codigo_pais == ? ", telefono, codigo_pais) == 0)
                {
                    db.Insert<NotificacionesModel>(TABLENAME, this);
                }
                else
                {
                    NotificacionesModel entity = db.SelectKey<NotificacionesModel>(TABLENAME, codigo_pais, telefono);
                    entity.registrado = registrado;
                    db.Update<NotificacionesModel>(TABLENAME, entity);
                }
            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }
        }
    }
}
