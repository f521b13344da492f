/*
 * Stores per-platform bundle records for apps in the "app_bundles" table, keyed by the pair
 * codSisOp and codAplicacion.
 */
using System;

using static iBoxDB.LocalServer.DB;
using System.Linq;
using Scripts.Data;

namespace Scripts.DataModels
{
	public class AppBundlesModel
	{
		public int codSisOp{ get; set; }
		public int codAplicacion{ get; set; }
		public string idBundle{ get; set; }
		public string url{ get; set; }
		public string sisop{ get; set; }

		public AppBundlesModel () {}

		public override string ToString ()
		{
			return string.Format ("[AppBundlesModel: codSisOp={0}, codAplicacion={1}, idBundle={2}, url={3}, sisop={4}]", codSisOp, codAplicacion, idBundle, url, sisop);
		}

		public static AppBundlesModel getBundle(int codSisOp, int codAplicacion) {
			AppBundlesModel bundleApp = null;
			try{
				AutoBox db = iBoxConnector.getConnection ();
				// Returns null both when no row has this key pair and when the lookup throws.
				bundleApp = db.SelectKey<AppBundlesModel> ("app_bundles", codSisOp, codAplicacion);
			}catch(Exception){}
			return bundleApp;
		}

		public static void deleteAll(int codAplicacion) {
			try{
				AutoBox db = iBoxConnector.getConnection ();
				// Errors are swallowed, so a failure partway stops deletion and leaves the
				// remaining bundles in place.
				foreach(AppBundlesModel bundle in db.Select<AppBundlesModel>("from app_bundles where codAplicacion == ?", codAplicacion))
					db.Delete("app_bundles", bundle.codSisOp, bundle.codAplicacion);
			}catch(Exception){}
		}

		public void insert() {
			// codSisOp comes from sisop by exact, case-sensitive match: "ANDROID" is 0, "IOS" 1,
			// "BLACKBERRY10" 2 and "WINDOWS" 3. Any other value, such as "android", stays -1.
			// sisop must be non-null.
			this.codSisOp = -1;
			if(this.sisop.Equals("ANDROID")){
				this.codSisOp = 0;
			} else if(this.sisop.Equals("IOS")){
				this.codSisOp = 1;
			} else if(this.sisop.Equals("BLACKBERRY10")){
				this.codSisOp = 2;
			} else if(this.sisop.Equals("WINDOWS")){
				this.codSisOp = 3;
			}

			try{
				AutoBox db = iBoxConnector.getConnection ();
				db.Insert ("app_bundles", this);
			}catch(Exception){
				throw;
			}
		}
	}
}
