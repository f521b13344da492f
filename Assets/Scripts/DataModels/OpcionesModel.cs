/*
 * Keeps a tree of menu options per country in the local "opciones" table. Each row points to its
 * parent through opcionPadre and is keyed by codOpcion plus codPais. hijos reads the direct
 * children of an option. deleteChild removes a whole subtree below a parent by first collecting
 * ids recursively. insertOrUpdate upserts a single row.
 */
using System;
using System.Collections.Generic;
using iBoxDB.LocalServer;
using Scripts.Data;

namespace Scripts.DataModels
{
    public class OpcionesModel
    {
        private static string TABLENAME = "opciones";

        public int codOpcion { get; set; }

        public int codPais { get; set; }

        public string etiqueta { get; set; }

        public string descripcion { get; set; }

        public int tipo { get; set; }

        public int opcionPadre { get; set; }

        public int orden { get; set; }

        public string latitud { get; set; }

        public string longitud { get; set; }

        public int canal { get; set; }

        /// <summary>
        /// Reads children for the country in Session.codPais, not this object's codPais, ordered by
        /// orden then etiqueta. A null descripcion is replaced with an empty string. On error the
        /// list built so far is returned.
        /// </summary>
        public List<OpcionesModel> hijos()
        {
            List<OpcionesModel> res = new List<OpcionesModel>();
            try
            {
				DB.AutoBox db = iBoxConnector.getConnection();


                foreach (OpcionesModel entity in db.Select<OpcionesModel>(
                                    @"from opciones
									  where codPais == ? &
									  opcionPadre == ?
									  order by orden asc, etiqueta asc
									  ", Session.codPais, codOpcion))
                {
                    if (entity.descripcion == null)
                    {
                        entity.descripcion = string.Empty;
                    }

                    res.Add(entity);
                }
            }
            catch (Exception ex)
            {
                MyLibs.MyHelpers.WriteLog(ex);
            }

            return res;
        }

        /// <summary>
        /// Depth-first walk adding every descendant id as text, but not opcionPadre itself.
        /// Example: parent 1 with children 2 and 3, where 2 has child 4, yields "2", "4", "3".
        /// Errors are logged and rethrown so deleteChild stops.
        /// </summary>
        public static void getChildrenDeleteCondition(int opcionPadre, int codPais, int canal, ref List<string> res)
        {
            try
            {
                DB.AutoBox db = iBoxConnector.getConnection();
                foreach (var currentResult in db.Select<OpcionesModel>("from opciones where opcionPadre == ? && codPais == ? && canal == ?", opcionPadre, codPais, canal))
                {
                    res.Add(currentResult.codOpcion + string.Empty);
                    getChildrenDeleteCondition(currentResult.codOpcion, codPais, canal, ref res);
                }
            }
            catch (Exception e)
            {
                MyLibs.MyHelpers.WriteLog(e);
                throw;
            }
        }

        /// <summary>
        /// Deletes only the descendants, by key codOpcion plus codPais; the parent row stays. Any
        /// failure is rethrown wrapped with a "DELETE FAILED" prefix.
        /// </summary>
        public static void deleteChild(int opcionPadre, int codPais, int canal)
        {
            try
            {
                List<string> res = new List<string>();

                getChildrenDeleteCondition(opcionPadre, codPais, canal, ref res);
                DB.AutoBox db = iBoxConnector.getConnection();
                foreach (string currentId in res)
                {
                    db.Delete(TABLENAME, int.Parse(currentId), codPais);
                }
            }
            catch (Exception e)
            {
                throw new Exception("DELETE FAILED" + e.ToString());
            }
        }

        /// <summary>
        /// When a row with this codOpcion and codPais exists, only the listed fields are copied
        /// onto it, so canal keeps its stored value; otherwise this object is inserted as is.
        /// </summary>
        public void insertOrUpdate()
        {
            try
            {
				DB.AutoBox db = iBoxConnector.getConnection();

                OpcionesModel entity = db.SelectKey<OpcionesModel>(TABLENAME, this.codOpcion, this.codPais);
                if (entity == null)
                {
                    db.Insert<OpcionesModel>(TABLENAME, this);
                }
                else
                {
                    entity.etiqueta = this.etiqueta;
                    entity.descripcion = this.descripcion;
                    entity.tipo = this.tipo;
                    entity.opcionPadre = this.opcionPadre;
                    entity.orden = this.orden;
                    entity.latitud = this.latitud;
                    entity.longitud = this.longitud;
                    db.Update(TABLENAME, entity);
                }
            }
            catch (Exception e)
            {
                throw new Exception("INSERT OR UPDATE FAILED " + e.ToString());
            }
        }

        public class RootObject
        {
            public List<OpcionesModel> RECORDS { get; set; }
        }
    }
}
