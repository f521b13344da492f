/*
 * Holds link rows in the paquete_bolsa table, each pairing a codBolsa with a codPaquete, and
 * inserts them one at a time, logging any failure.
 */
using System;
using System.Collections.Generic;

namespace Scripts.DataModels
{
    public class PaquetesBolsaModel
    {
        private static string TABLENAME = "paquete_bolsa";
        public int codBolsa { get; set; }
        public int codPaquete { get; set; }
        public PaquetesBolsaModel() { }

        /// <summary>
        /// Exposes the table name so PaquetesModel.deleteAll can read this table and delete its
        /// rows by the (codBolsa, codPaquete) key.
        /// </summary>
        public static string getTableName()
        {
            return TABLENAME;
        }
        public void insert()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                connection.Insert<PaquetesBolsaModel>(TABLENAME,this);
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// Wrapper holding a batch of link rows in its RECORDS list.
        /// </summary>
        public class RootObject
        {
            public System.Collections.Generic.List<PaquetesBolsaModel> RECORDS { get; set; }
        }
    }
}
