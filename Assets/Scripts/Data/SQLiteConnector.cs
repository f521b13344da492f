/*
 * Wipes the local database and every file and folder in the persistent data path, restores the
 * bundled database outside the editor, and keeps the company permissions across the reset.
 */
using System.Collections.Generic;
using Scripts.DataModels;
using System.IO;
using System;
using UnityEngine;

namespace Scripts.Data 
{
	public class SQLiteConnector : MonoBehaviour
	{
		public static void deleteDB()
		{
			// Permissions are read before anything is deleted so they can be written back at the
			// end.
			List<PermisosEmpresas> tmpPermisos = DataModels.PermisosEmpresas.obtenerPermisos();

			try{
				iBoxConnector.db.GetDatabase().Dispose();
				iBoxDB.DbPlatform.DeleteDB ();
			}catch(Exception e) {
				Scripts.MyLibs.MyHelpers.WriteLog(e);
			}

			// Clearing db makes the next iBoxConnector.getConnection open the database again.
			iBoxConnector.db = null;

			foreach (String filePath in Directory.GetDirectories(global::UnityEngine.Application.persistentDataPath)) {
				try{
					Directory.Delete (filePath, true);
				}catch(Exception e) {
					Scripts.MyLibs.MyHelpers.WriteLog(e);
				}
			}

			foreach (String filePath in Directory.GetFiles(global::UnityEngine.Application.persistentDataPath)) {
				try{
					File.Delete (filePath);
				}catch(Exception e) {
					Scripts.MyLibs.MyHelpers.WriteLog(e);
				}
			}

			string filePath2 = string.Empty;

			filePath2 = global::UnityEngine.Application.persistentDataPath + "/" + iBoxConnector.DBNAME;

			if (File.Exists (filePath2)) {
				try {
					File.Delete (filePath2);
					File.Delete (filePath2 + ".swp");
				}catch(Exception ) {}
			}

			// In the editor nothing is copied back; copyFiles relies on paths that getConnection
			// sets.
			if(global::Platform.ActualRunningPlatform != Platform.RunningPlatform.UnityEditor) {
				iBoxConnector.copyFiles (true);
			}

			// Reinserted only after the bundled database is back in place.
			foreach(DataModels.PermisosEmpresas permiso in tmpPermisos)
			{
				permiso.insertOrUpdate();
			}
		}
    }
}
