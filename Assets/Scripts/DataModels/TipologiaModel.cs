namespace Scripts.DataModels
{
    using iBoxDB.LocalServer;
    using Scripts.MyLibs;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The tipologia model.
    /// </summary>
    public class TipologiaModel
    {
        #region Properties

        /// <summary>
        /// The table name.
        /// </summary>
        private static string TABLENAME = "consultas";


        /// <summary>
        /// Gets or sets the cod consulta.
        /// </summary>
        public int codConsulta { get; set; }

        /// <summary>
        /// Gets or sets the cod equipo.
        /// </summary>
        public int codEquipo { get; set; }

        /// <summary>
        /// Gets or sets the cod pais.
        /// </summary>
        public int codPais { get; set; }

        /// <summary>
        /// Gets or sets the nombre.
        /// </summary>
        public string nombre { get; set; }

        /// <summary>
        /// Gets or sets the cod padre.
        /// </summary>
        public int codPadre { get; set; }

        /// <summary>
        /// Gets or sets the orden.
        /// </summary>
        public int orden { get; set; }

        /// <summary>
        /// Gets or sets the opcion 1 habilitado.
        /// </summary>
        public int opcion1Habilitado { get; set; }

        /// <summary>
        /// Gets or sets the opcion 1 obligatorio.
        /// </summary>
        public int opcion1Obligatorio { get; set; }

        /// <summary>
        /// Gets or sets the opcion 1 etiqueta.
        /// </summary>
        public string opcion1Etiqueta { get; set; }

        /// <summary>
        /// Gets or sets the opcion 1 longitud.
        /// </summary>
        public int opcion1Longitud { get; set; }

        /// <summary>
        /// Gets or sets the opcion 2 habilitado.
        /// </summary>
        public int opcion2Habilitado { get; set; }

        /// <summary>
        /// Gets or sets the opcion 2 obligatorio.
        /// </summary>
        public int opcion2Obligatorio { get; set; }

        /// <summary>
        /// Gets or sets the opcion 2 etiqueta.
        /// </summary>
        public string opcion2Etiqueta { get; set; }

        /// <summary>
        /// Gets or sets the opcion 2 longitud.
        /// </summary>
        public int opcion2Longitud { get; set; }

        /// <summary>
        /// Gets or sets the tipologia id.
        /// </summary>
        public int tipologiaId { get; set; }
        #endregion

        #region Functions


        /// <summary>
        /// Returns an empty list when nothing matches or the query fails; the failure is only
        /// logged.
        /// </summary>
        public static List<TipologiaModel> getTipologias(int codPadre, int codPais, int codEquipo)
        {
            List<TipologiaModel> tipologias = new List<TipologiaModel>();

            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                // The result is sorted by orden ascending only, so rows with the same orden come
                // back in no set order.
                tipologias = db.Select<TipologiaModel>("from consultas where codPadre == ? & codPais == ? & codEquipo == ? order by orden asc ", codPadre, codPais, codEquipo);
            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
            return tipologias;
        }

        /// <summary>
        /// The insert.
        /// </summary>
        public void insert()
        {
            try
            {
                var db = Scripts.Data.iBoxConnector.getConnection();
                db.Insert<TipologiaModel>(TABLENAME, this);
            }
            catch (Exception e)
            {                
                throw new Exception(e.ToString());              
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
                foreach (TipologiaModel t in db.Select<TipologiaModel>("from consultas where codPais == ?", cod_pais))
                {
                    // The key has three parts, codConsulta, codEquipo and codPais, and must be
                    // given in that order.
                    db.Delete(TABLENAME, t.codConsulta, t.codEquipo, t.codPais);
                }
            }
            catch (Exception e)
            {               
                // Any failure stops the loop, so rows already deleted stay deleted and the
                // remaining ones stay.
                throw new Exception(e.ToString());              
            }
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
            public List<TipologiaModel> RECORDS { get; set; }
        }
        #endregion
    }
}
