/*
 * Keeps the top-up amounts offered per country in montos_recarga, keyed by (codMonto, codPais).
 * insert logs its failures, deleteAll clears one country's amounts and rethrows failures, and
 * getRecargas lists one country's amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.DataModels
{
    public class RecargasModel
    {
        private static string TABLENAME = "montos_recarga";
        public int codMonto { get; set; }
        public int codPais { get; set; }
        /// <summary>
        /// Stored as text, so the order by monto in getRecargas compares strings, not numbers:
        /// "100" sorts before "20".
        /// </summary>
        public string monto { get; set; }

        public RecargasModel() { }

        public void insert()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();
                connection.Insert<RecargasModel>(TABLENAME, this);
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// Deletes only the rows of cod_pais, one by composite key at a time. Other countries are
        /// untouched, and a failure is rethrown after stopping the loop.
        /// </summary>
        public static void deleteAll(int cod_pais)
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                var rows = connection.Select<Scripts.DataModels.RecargasModel>("from montos_recarga where codPais == ?", cod_pais);

                foreach (Scripts.DataModels.RecargasModel item in rows)
                {
                    connection.Delete(TABLENAME, item.codMonto, item.codPais);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static List<RecargasModel> getRecargas(int codPais)
        {
            List<RecargasModel> rows = new List<RecargasModel>();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                rows = connection.Select<RecargasModel>("from montos_recarga where codPais == ? order by monto asc", codPais);

            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
            return rows;
        }

        public class RootObject
        {
            public List<RecargasModel> RECORDS { get; set; }
        }
    }
}
