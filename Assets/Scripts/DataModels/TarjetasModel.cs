/*
 * Row model for the local iBoxDB table "tarjetas", one row per card type and country with limits
 * maxNumero and maxCVV. getTarjetas loads a country's rows with estado 1, sorted by name.
 * getTarjeta picks one row from such a list by exact name and falls back to a blank row. insert
 * adds a row. deleteAll removes a country's rows inside a cube and commits. Unlike insert, which
 * rethrows, deleteAll only logs failures to the Unity console, so callers cannot tell a failed
 * delete from a successful one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Scripts.Data;
using iBoxDB.LocalServer;
using static iBoxDB.LocalServer.DB;
using System.Linq;
using Scripts.MyLibs;

namespace Scripts.DataModels
{
	public class TarjetasModel
	{
		public TarjetasModel ()
		{
		}

		private static String TABLENAME = "tarjetas";

		public int codTarjeta { get; set; }
		public int codPais { get; set; }
		public String nombre { get; set; }
		public int maxNumero { get; set; }
		public int maxCVV { get; set; }
		public int estado { get; set; }

		private static Predicate<TarjetasModel> byNombre(String nombre)
		{
			// string.Equals is ordinal and case-sensitive, so "Visa" does not match "VISA". A row
			// whose nombre is null makes the predicate throw.
			return delegate (TarjetasModel obj) {return obj.nombre.Equals(nombre);};
		}

		public static TarjetasModel getTarjeta(List<TarjetasModel> tarjetas, String nombre)
		{
			// List.Find returns the first match in list order when names repeat.
			var tarjeta = tarjetas.Find(byNombre(nombre));

			// With no match, a placeholder is returned instead of null: zero ids and limits, an
			// empty name and estado 1.
			if(tarjeta == null)
			{
				tarjeta = new TarjetasModel();
				tarjeta.codTarjeta = 0;
				tarjeta.codPais = 0;
				tarjeta.nombre = string.Empty;
				tarjeta.maxNumero = 0;
				tarjeta.maxCVV = 0;
				tarjeta.estado = 1;
			}

			return tarjeta;
		}

		public void insert()
		{
			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();
				dbClient.Insert(TABLENAME, this);
			}
			catch (Exception e)
			{
				throw new Exception(e.ToString());
			}
		}

		public static void deleteAll(int cod_pais)
		{
			IBox box = null;

			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();

				using (box = dbClient.Cube())
				{
					foreach (var item in box.Select<TarjetasModel>("from tarjetas where codPais == ?", cod_pais))
					{
						// Rows are deleted by the pair codTarjeta, codPais, in that order.
						dbClient.Delete(TABLENAME, item.codTarjeta, item.codPais);
					}
					box.Commit();
				}
			}
			catch (Exception e)
			{
				// The exception is logged and swallowed.
				Debug.Log(e);
			}
		}

		public static List<TarjetasModel> getTarjetas(int codPais)
		{
			var lista = new List<TarjetasModel>();

			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();
				var tarjetas = dbClient.Select<TarjetasModel>("from tarjetas where estado == ? &" +
														 "													 codPais == ?", 1, codPais);
			
				// OrderBy is a stable sort using the default, culture-sensitive string comparer,
				// so equal names keep their database order.
				lista = tarjetas.OrderBy(x => x.nombre).ToList();
			}
			catch (Exception e)
			{
				MyHelpers.WriteLog(e);
			}

			// Empty, never null, when the query fails.
			return lista;
		}

		public class RootObject
		{
			public List<TarjetasModel> RECORDS { get; set; }
		}
	}
}
