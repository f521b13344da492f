/*
 * Row model for the local iBoxDB table "servidores", holding an address and a type per server.
 * insert takes its key from iBoxDB id counter IncTableID inside a cube and then commits.
 * traerServidorTipo returns the servers of one type in shuffled order. deleteAll removes every
 * row. The read logs failures and returns an empty list; the writes rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.Data;
using iBoxDB.LocalServer;
using static iBoxDB.LocalServer.DB;
using Scripts.MyLibs;

namespace Scripts.DataModels
{
	public class ServidoresModel
	{
		public ServidoresModel(){}

		public ServidoresModel (String direccion)
		{
			this.direccion = direccion;
		}

		/// <summary>
		/// Id counter number passed to NewId when a new codServidor is assigned.
		/// </summary>
		public static readonly byte IncTableID = 3;

		private static String TABLENAME = "servidores";

		public int codServidor { get; set; }
		public string direccion { get; set; }
		public int tipo { get; set; }

		public static List<ServidoresModel> traerServidorTipo(int tipo)
		{
			var lista = new List<ServidoresModel>();

			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();

				var servidores = dbClient.Select<ServidoresModel>("from servidores where tipo == ?", tipo);

				// Each element gets a fresh Guid as its sort key, so repeated calls return the
				// same rows in a random order.
				lista = servidores.OrderBy(o => Guid.NewGuid()).ToList();
			}
			catch (Exception e)
			{
				MyHelpers.WriteLog(e);
			}

			return lista;
		}

		public void insert()
		{
			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();

				using (IBox box = dbClient.Cube())
				{
					// Takes the next value of counter 3, advanced by 1, narrowed to int.
					this.codServidor = (int)dbClient.NewId(IncTableID, 1);

					dbClient.Insert(TABLENAME, this);
					box.Commit();
				}
			}
			catch (Exception e) 
			{ 
				throw new Exception(e.ToString()); 
			}
		}

		public static void deleteAll()
		{
			try
			{
				AutoBox dbClient = iBoxConnector.getConnection();

				using (IBox box = dbClient.Cube())
				{
					foreach (var item in box.Select<ServidoresModel>("from servidores"))
					{
						// Rows are deleted by codServidor alone, with no second key part.
						dbClient.Delete(TABLENAME, item.codServidor);
					}

					box.Commit();
				}
			}
			catch (Exception e)
			{
				throw new Exception(e.ToString());
			}
		}

		public class RootObject
		{
			public List<ServidoresModel> RECORDS { get; set; }
		}
	}
}
