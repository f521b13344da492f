/*
 * Stores pending catalog entries (name, URL, country code, equipment code) in the iBoxDB table
 * "catalogos_pendientes" and queries them by country. Each method logs errors through WriteLog
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;


namespace Scripts.DataModels
{
    [Serializable]
	public class CatalogosModel
	{
        private static string TABLENAME = "catalogos_pendientes";
		public int key { set; get; }
		public string nombre { set; get; }
        public string url { set; get; }
        public int codPais { set; get; }
        public int codEquipo { set; get; }
        public bool updateCompleted { set; get; }

        public CatalogosModel()
        {
        }

        public CatalogosModel(string nombre, string url, int cod_pais, int cod_equipo)
        {
            this.nombre = nombre;
            this.url = url;
            this.codPais = cod_pais;
            this.codEquipo = cod_equipo;
        }

		/// <summary>
		/// Holds a list of catalog entries under the property RECORDS.
		/// </summary>
		public class RootObject
		{
			public List<CatalogosModel> RECORDS { set; get; }
		}

		public void insert()
		{
			try
			{
                // The key is the sum of both codes and both string hashes, so entries with
                // identical values get the same key. A null nombre or url throws here, and the
                // error is logged with nothing inserted.
                key = codEquipo + codPais + nombre.GetHashCode() + url.GetHashCode();
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
                ibox.Insert<CatalogosModel>(TABLENAME, this);
			}catch(Exception ex){ Scripts.MyLibs.MyHelpers.WriteLog(ex); }
		}

		public void delete()
		{
			try
			{
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
                // Deletion uses only key, so the instance must carry the key set by insert or
                // loaded from the table.
                ibox.Delete(TABLENAME, key);
            }
            catch (Exception ex) { Scripts.MyLibs.MyHelpers.WriteLog(ex); }
        }

		public static List<CatalogosModel> getCatalogosPais(int cod_pais)
		{
			List<CatalogosModel> catalogos = new List<CatalogosModel>();
			try
			{
                iBoxDB.LocalServer.DB.AutoBox ibox = iBoxConnector.getConnection();
				// Returns rows whose codPais equals the given code or 0; after a failure the empty
				// list created above is returned.
				catalogos = ibox.Select<CatalogosModel>(@"from catalogos_pendientes
														  where codPais == ? |
                                                                codPais == ?
													  ", cod_pais, 0);
			}
			catch (Exception ex) { Scripts.MyLibs.MyHelpers.WriteLog(ex); }
			return catalogos;
		}
	}
}
