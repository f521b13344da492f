/*
 * Row model for the local iBoxDB table "servicios": rows are added one at a time, read back
 * filtered by code and country, and removed per country. Each method gets its AutoBox from
 * iBoxConnector.getConnection() on every call. The read logs any failure and returns an empty
 * list. The writes rethrow failures as a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.Data;
using static iBoxDB.LocalServer.DB;
using Scripts.MyLibs;

namespace Scripts.DataModels
{
	public class ServiciosModel
	{
		public ServiciosModel() { }

		private static String TABLENAME = "servicios";

		public int codServicio { get; set; }
		public int codPais { get; set; }
		public String nombre { get; set; }
		public String descripcion { get; set; }
		public int accion { get; set; }
		public int estado { get; set; }
		public int activo { get; set; }
		public String codigo { get; set; }
		public int visible { get; set; }
		public bool esMth { get; set; }
		public String url { get; set; }

		public static List<ServiciosModel> obtenerServicios (String codigo, int codPais)
		{
			var servicios = new List<ServiciosModel>();

			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();

				// A row matches only if its codigo and codPais equal the arguments and both activo
				// and visible are 1. The concatenated pieces put tabs inside the query text, but
				// they only fall between conditions.
				servicios = dbClient.Select<ServiciosModel>("from servicios where codigo == ? &" +
															"													codPais == ? & " +
															"													activo == ? & " +
															"													visible == ?", codigo, codPais, 1, 1);
			}
			catch (Exception e)
			{
				MyHelpers.WriteLog(e);
			}

			// On failure this is still the empty list created before the try, so callers never
			// receive null.
			return servicios;
		}

		public class RootObject
		{
			public List<ServiciosModel> RECORDS { get; set; }
		}

		public void insert()
		{
			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();
				// codServicio is not assigned here, so the caller must set the key fields before
				// inserting.
				dbClient.Insert(TABLENAME, this);
			}
			catch (Exception e)
			{
				// Only the text of the original exception, stack trace included, reaches the
				// caller; its type is lost.
				throw new Exception(e.ToString());
			}
		}

		public static void deleteAll(int cod_pais)
		{
			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();

				foreach (var item in dbClient.Select<ServiciosModel>("from servicios where codPais == ?", cod_pais))
				{
					// Each row is deleted by the pair codServicio, codPais, passed in that order
					// as the key.
					dbClient.Delete(TABLENAME, item.codServicio, item.codPais);
				}
			}
			catch (Exception e)
			{
				throw new Exception(e.ToString());
			}
		}
	}
}
