/*
 * Opens the iBoxDB database once and keeps it in static properties. Before opening, it makes sure
 * the database file and its ".swp" companion exist in the persistent data path, copying them from
 * the app's bundled files when they are missing.
 */
using System.IO;
using System;
using UnityEngine;

namespace Scripts.Data 
{
	public static class iBoxConnector
	{
		public static iBoxDB.LocalServer.DB server {get; set; }
		public static iBoxDB.LocalServer.DB.AutoBox db {get; set; }

        private static string sourcePath = string.Empty;
        private static string filePath = string.Empty;

		public static string DBNAME{
			get {return "db1.box";}
		}

		/// <summary>
		/// sourcePath and filePath are set only by getConnection, so that method must have run
		/// first; with overwrite false, an existing target file makes File.Copy throw.
		/// </summary>
		public static void copyFiles(bool overwrite) {
			File.Copy(sourcePath, filePath, overwrite);
			File.Copy(sourcePath + ".swp", filePath + ".swp", overwrite);
		}

		public static iBoxDB.LocalServer.DB.AutoBox getConnection ()
		{
			// Later calls return the cached db until something sets it back to null.
			if (db == null) {

				sourcePath = System.IO.Path.Combine(global::UnityEngine.Application.streamingAssetsPath, DBNAME);
				filePath = System.IO.Path.Combine(global::UnityEngine.Application.persistentDataPath, DBNAME);

				// On Android the bundled files sit inside the APK, so they are read through a
				// jar:file URL; each loop blocks the calling thread until its load finishes.
				if(!File.Exists(filePath) && global::UnityEngine.Application.platform == RuntimePlatform.Android) { 
					WWW loader = new WWW("jar:file://" + global::UnityEngine.Application.dataPath + "!/assets/" + DBNAME);
					while (!loader.isDone) { };
					File.WriteAllBytes(filePath, loader.bytes);
					loader = new WWW("jar:file://" + global::UnityEngine.Application.dataPath + "!/assets/" + DBNAME + ".swp");
					while (!loader.isDone) { };
					File.WriteAllBytes(filePath + ".swp", loader.bytes);
				}

				try{
					// Copy failures are only logged, and opening goes ahead.
					if(!File.Exists (filePath) || !File.Exists (filePath + ".swp")) {
						copyFiles (true);
					}
				}catch(Exception e) {
					Scripts.MyLibs.MyHelpers.WriteLog(e);
				}
				
				iBoxDB.LocalServer.DB.Root (global::UnityEngine.Application.persistentDataPath, null);
				server = null;
				db = null;
				server = new iBoxDB.LocalServer.DB(1, string.Empty);
				// Gives the database a 64 MB cache.
				server.GetConfig().DBConfig.CacheLength = server.GetConfig().DBConfig.MB(64);
				server.GetConfig().DBConfig.FileIncSize = 1;
				db = server.Open(0);
			}
			return db;
		}
	}
}
