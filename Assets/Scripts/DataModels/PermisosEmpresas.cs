/*
 * Keeps per-label permission flags in the permisos_empresas table, keyed by codEtiqueta. It
 * answers whether the current session may use a label, looked up by nombreEtiqueta. Writers change
 * one row at a time, and tienePermisoEtiqueta checks Session state before it touches the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.DataModels
{
    public class PermisosEmpresas
    {
        private static string TABLENAME = "permisos_empresas";
        public int codEtiqueta { get; set; }
        public string nombreEtiqueta { get; set; }
        public bool tienePermiso { get; set; }

        /// <summary>
        /// Deletes every stored permission row one by one. The first error is logged and stops the
        /// loop.
        /// </summary>
        public static void deleteAll()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                List<PermisosEmpresas> listaPermisos = connection.Select<PermisosEmpresas>("from permisos_empresas");

                foreach (PermisosEmpresas permiso in listaPermisos)
                {
                    connection.Delete(TABLENAME, permiso.codEtiqueta);
                }

            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// Upserts by codEtiqueta. On an existing row only tienePermiso changes and the stored
        /// nombreEtiqueta is kept. This Update overload takes the key from the object itself.
        /// </summary>
        public void insertOrUpdate()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                PermisosEmpresas permiso = connection.SelectKey<PermisosEmpresas>(TABLENAME, this.codEtiqueta);

                if (permiso != null)
                {
                    permiso.tienePermiso = this.tienePermiso;
                    connection.Update<PermisosEmpresas>(TABLENAME, permiso);
                }
                else
                {
                    connection.Insert<PermisosEmpresas>(TABLENAME,this);
                }
            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// Users who are not enterprise users, and the loginDTH state, are always allowed.
        /// Otherwise the session must be logged in and have a row with this label name whose
        /// tienePermiso is true. A missing row, a logged-out session or a query error all give
        /// false.
        /// </summary>
        public static bool tienePermisoEtiqueta(string etiqueta) {
            if (Session.esUsuarioEmpresas == false || Session.esCybenoTv == esCybenoTvState.loginDTH)
            {
                return true;
            }

           
            if (Session.logueado)
            {
                try
                {
                    var connection = Scripts.Data.iBoxConnector.getConnection();

                    var permisosResult = connection.Select<Scripts.DataModels.PermisosEmpresas>("from permisos_empresas where nombreEtiqueta == ?", etiqueta);

                    if (permisosResult != null && permisosResult.Any())
                    {
                        // When several rows share a label name, the first one returned decides.
                        return permisosResult.FirstOrDefault().tienePermiso;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns every stored permission, or an empty list when the query fails.
        /// </summary>
        public static List<PermisosEmpresas> obtenerPermisos()
        {
            List<PermisosEmpresas> listaPermisos = new List<PermisosEmpresas>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                listaPermisos = connection.Select<PermisosEmpresas>("from permisos_empresas");
            }
            catch (Exception ex)
            {
                
            }
            return listaPermisos;
        }
    }
}
