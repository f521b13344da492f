/*
 * Reads and writes package rows in the local paquetes table. Each package belongs to a
 * codTipoPaquete and may carry a nonzero subtipo that groups packages within that type. The
 * queries answer whether a type has subtypes, list one representative package per subtype, list
 * the packages of a type and subtype, or list a package's siblings. insert and deleteAll rethrow
 * failures, while the readers log or ignore them and return false or an empty list. deleteAll
 * clears the paquete_bolsa link rows before the packages themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.DataModels
{
    public class PaquetesModel
    {
        private static string TABLENAME = "paquetes";
        public int codPaquete { get; set; }
        public int codTipoPaquete { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public double precio { get; set; }
        public string preciof { get; set; }
        public int orden { get; set; }
        public int ordenSubTipo { get; set; }
        public int bolsa { get; set; }
        public int subtipo { get; set; }
        public string nombreSubtipo { get; set; }
        public int aplicaCompraDirecta { get; set; }
        public int aplicaCompraRecurrente { get; set; }
        public int aplicaCompraRecurrenteyTarjetaCredito { get; set; }
        public int aplicaCompraTercero { get; set; }
        public int aplicaTarjetaCredito { get; set; }
        public int aplicaCargoFactura { get; set; }
        public string sms_cargo { get; set; }
        public string clave_tercero { get; set; }
        public string clave_credito { get; set; }
        public string clave_factura { get; set; }

        public PaquetesModel() { }

        /// <summary>
        /// Counts packages of the type whose subtipo is not 0. It returns true when at least one
        /// exists, and false when none exist or the count fails.
        /// </summary>
        public static bool tieneSubtipos(int codTipoPaquete)
        {
            bool tieneSubtipos = false;
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                long totalResult = connection.SelectCount("from " + TABLENAME + " where codTipoPaquete == ? & subtipo != ?", codTipoPaquete, 0);
                tieneSubtipos = totalResult > 0;
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
            return tieneSubtipos;
        }

        public void insert()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();
                connection.Insert<PaquetesModel>(TABLENAME, this);
            }
            catch (Exception ex)
            {
                // Rethrows after the catch, so the caller sees the failed insert with its original
                // stack trace.
                throw;
            }
        }

        /// <summary>
        /// Deletes every link row by its (codBolsa, codPaquete) key, then every package by
        /// codPaquete. A failure stops the loops at that row and is rethrown, so rows handled
        /// before it are already gone.
        /// </summary>
        public static void deleteAll()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                var paquetesBolsa = connection.Select<Scripts.DataModels.PaquetesBolsaModel>("from " + Scripts.DataModels.PaquetesBolsaModel.getTableName());

                foreach (Scripts.DataModels.PaquetesBolsaModel item in paquetesBolsa)
                {
                    connection.Delete(Scripts.DataModels.PaquetesBolsaModel.getTableName(), item.codBolsa, item.codPaquete);
                }


                var paquetes = connection.Select<PaquetesModel>("from paquetes");

                foreach (PaquetesModel item in paquetes)
                {
                    connection.Delete(TABLENAME, item.codPaquete);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The query sorts by ordenSubTipo, and GroupBy keeps that order inside each group, so
        /// First picks the lowest-ordered package of each subtipo. The final OrderBy then sorts
        /// these representatives. Example: rows (subtipo 2, orden 1), (subtipo 2, orden 3) and
        /// (subtipo 5, orden 0) yield the subtipo 5 row, then the first subtipo 2 row. Errors are
        /// swallowed.
        /// </summary>
        public static List<PaquetesModel> getSubTipos(TiposPaqueteModel tipoPaquete)
        {
            List<PaquetesModel> listado = new List<PaquetesModel>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                var parametros = new object[2];
                int x = 0;
                parametros[x++] = tipoPaquete.codTipoPaquete;
                parametros[x++] = 0;

                var result = connection.Select<PaquetesModel>("from paquetes where codTipoPaquete == ? & subtipo != ? order by ordenSubTipo asc", parametros)
                    .GroupBy(p => p.subtipo)
                    .Select(y => y.First())
                    .OrderBy(z => z.ordenSubTipo);

                foreach (PaquetesModel item in result)
                {
                    listado.Add(item);
                }
            }
            catch (Exception ex)
            {
            }
            return listado;
        }

        /// <summary>
        /// With no type given, every package is returned in orden order and subtipopaquete is
        /// ignored. With a type, the default subtipopaquete of 0 selects that type's packages that
        /// have no subtype.
        /// </summary>
        public static List<PaquetesModel> getPaquetes(TiposPaqueteModel tipoPaquete = null, int subtipopaquete = 0)
        {
            List<PaquetesModel> paquetes = new List<PaquetesModel>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                if (tipoPaquete != null)
                {
                    paquetes = connection.Select<PaquetesModel>("from paquetes where codTipoPaquete == ? & subtipo == ? order by orden asc", tipoPaquete.codTipoPaquete, subtipopaquete);
                }
                else
                {
                    paquetes = connection.Select<PaquetesModel>("from paquetes order by orden asc");
                }
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
            return paquetes;
        }

        /// <summary>
        /// Returns all packages sharing this package's codTipoPaquete and subtipo, ordered by
        /// orden. The package itself is included when it is stored. Errors are logged and give an
        /// empty list.
        /// </summary>
        public List<PaquetesModel> obtenerHijos()
        {
            List<PaquetesModel> paquetes = new List<PaquetesModel>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                paquetes = connection.Select<PaquetesModel>("from paquetes where codTipoPaquete == ? & subtipo == ? order by orden asc", this.codTipoPaquete, this.subtipo);

            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
            return paquetes;
        }
    }
}
