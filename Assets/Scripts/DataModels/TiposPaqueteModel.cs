namespace Scripts.DataModels
{
    using iBoxDB.LocalServer;
    using Scripts.MyLibs;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The tipos paquete model.
    /// </summary>
    public class TiposPaqueteModel
    {
        #region Properties

        /// <summary>
        /// The table name.
        /// </summary>
        private static string TABLENAME = "tipos_paquete";


        /// <summary>
        /// Gets or sets the cod tipo paquete.
        /// </summary>
        public int codTipoPaquete { get; set; }

        /// <summary>
        /// Gets or sets the cod pais.
        /// </summary>
        public int codPais { get; set; }

        /// <summary>
        /// Gets or sets the nombre.
        /// </summary>
        public string nombre { get; set; }

        /// <summary>
        /// Gets or sets the descripcion.
        /// </summary>
        public string descripcion { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        public byte[] image { get; set; }

        /// <summary>
        /// Gets or sets the orden.
        /// </summary>
        public int orden { get; set; }
        #endregion

        #region Functions

        /// <summary>
        /// The get by tipo and cod pais.
        /// </summary>
        /// <param name="codTipoPaquete">
        /// The cod tipo paquete.
        /// </param>
        /// <param name="codPais">
        /// The cod pais.
        /// </param>
        /// <returns>
        /// The <see cref="TiposPaqueteModel"/>.
        /// </returns>
        public static TiposPaqueteModel getByTipoAndCodPais(int codTipoPaquete, int codPais)
        {
            // Returns null when no row has the key or the lookup throws; the error is swallowed
            // with no log.
            TiposPaqueteModel tpm = null;

            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                string canal = MyHelpers.getCanal;
                // The key has three parts, type code, country and channel, so the same type can
                // have a separate row for each channel.
                tpm = db.SelectKey<TiposPaqueteModel>(TABLENAME, codTipoPaquete, codPais, canal);
            }
            catch (Exception)
            {
            }

            return tpm;
        }

        /// <summary>
        /// The tiene paquetes.
        /// </summary>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool tienePaquetes()
        {
            // Any failure counts as having no packages.
            bool resultado = false;

            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                // Counts packages of this type in every country, because the query does not filter
                // by codPais.
                resultado = db.SelectCount("from paquetes where codTipoPaquete == ?", this.codTipoPaquete) > 0;
            }
            catch (Exception)
            {
            }

            return resultado;
        }

        /// <summary>
        /// The insert.
        /// </summary>
        public void insert()
        {
            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                db.Insert(TABLENAME, this);
            }
            catch (Exception e)
            {                                   
               throw new Exception(e.ToString());             
            }
        }

        /// <summary>
        /// The get tipos paquete by cod tipo paquete.
        /// </summary>
        /// <param name="codTipoPaquete">
        /// The cod tipo paquete.
        /// </param>
        /// <returns>
        /// The <see cref="TiposPaqueteModel"/>.
        /// </returns>
        public static TiposPaqueteModel getTiposPaqueteByCodTipoPaquete(int codTipoPaquete, int codPais)
        {
            // Same three-part key lookup as getByTipoAndCodPais, but a failure is logged before
            // null is returned.
            TiposPaqueteModel paqueteModelToModify = null;
            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                paqueteModelToModify = db.SelectKey<TiposPaqueteModel>(
                   TABLENAME,
                   codTipoPaquete,
                   codPais,
                   MyHelpers.getCanal);
            }
            catch (Exception e)
            {                
                MyHelpers.WriteLog(e);                
            }

            return paqueteModelToModify;
        }

        /// <summary>
        /// The update.
        /// </summary>
        public void update()
        {
            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                // A failed update is only logged, so callers cannot tell whether the row was
                // changed.
                db.Update<TiposPaqueteModel>(TABLENAME, this);
            }
            catch (Exception e)
            {
                MyHelpers.WriteLog(e);
            }
        }

        /// <summary>
        /// The delete all.
        /// </summary>
        /// <param name="cod_pais">
        /// The cod_pais.
        /// </param>
        public static void deleteAll(int cod_pais)
        {
            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                foreach (TiposPaqueteModel t in db.Select<TiposPaqueteModel>("from tipos_paquete where codPais == ?", cod_pais))
                {
                    // Deletes with a two-part key (type code, country), while the lookups above
                    // use three parts including the channel.
                    db.Delete(TABLENAME, t.codTipoPaquete, t.codPais);
                }
            }
            catch (Exception e)
            {                                   
               throw new Exception(e.ToString());                             
            }
        }

        /// <summary>
        /// The get tipos.
        /// </summary>
        /// <param name="codPais">
        /// The cod pais.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public static List<TiposPaqueteModel> getTipos(int codPais)
        {
            // Returns an empty list when the query fails, after logging the error.
            List<TiposPaqueteModel> tipos = new List<TiposPaqueteModel>();

            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                tipos = db.Select<TiposPaqueteModel>("from tipos_paquete where codPais == ?  order by orden asc", codPais);
            }
            catch (Exception e)
            {
                MyHelpers.WriteLog(e.ToString());
            }

            return tipos;
        }
        #endregion

        #region JSON Classes
        /// <summary>
        /// The root object.
        /// </summary>
        public class RootObject
        {
            /// <summary>
            /// Gets or sets the records.
            /// </summary>
            public List<TiposPaqueteModel> RECORDS { get; set; }
        }
        #endregion
    }
}
