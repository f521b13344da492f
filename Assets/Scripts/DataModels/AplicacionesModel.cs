/*
 * Stores app entries in the "aplicaciones" table keyed by codAplicacion and links each one to its
 * per-platform bundle in AppBundlesModel. Listing by country hides apps that have no bundle for
 * the running OS. Deleting a country removes each app's icon file and bundles before its row.
 */
using System;
using static iBoxDB.LocalServer.DB;
using System.Collections.Generic;
using System.Linq;
using Scripts.Data;
using System.IO;

namespace Scripts.DataModels
{
	public class AplicacionesModel
	{
		public int codAplicacion { get; set; }
		public string nombre{ get; set; }
		public string descripcion{ get; set; }
		public string urlIcono{ get; set; }
		public string pathIcono{ get; set; }
		public int codPais{ get; set; }
		public int orden{ get; set; }
		/// <summary>
		/// Filled by getBundle on the first lookup and reused after that.
		/// </summary>
		private AppBundlesModel bundle;

		public AplicacionesModel () {}

		public override string ToString ()
		{
			return string.Format ("[AplicacionesModel: codAplicacion={0}, nombre={1}, descripcion={2}, urlIcono={3}, pathIcono={4}, codPais={5}, orden={6}]", codAplicacion, nombre, descripcion, urlIcono, pathIcono, codPais, orden);
		}

		/// <summary>
		/// A missing bundle is replaced by an empty one with zero codes and empty strings, so
		/// callers always get a non-null result; that result is cached and not looked up again.
		/// </summary>
		public AppBundlesModel getBundle() {
			if (bundle == null) {
				bundle = AppBundlesModel.getBundle (Scripts.MyLibs.MyHelpers.obtenerCodSisOp (), this.codAplicacion);
				if(bundle == null) {
					bundle = new AppBundlesModel {
						codAplicacion = 0,
						codSisOp = 0,
						idBundle = string.Empty,
						sisop = string.Empty,
						url = string.Empty
					};
				}
			}
			return bundle;
		}

		public static List<AplicacionesModel> getAllByCodPais(int codPais) {
			List<AplicacionesModel> lista = new List<AplicacionesModel>();
			// Any database error returns the list as it stood, which is empty if the select itself
			// failed.
			try{
				AutoBox db = iBoxConnector.getConnection ();
				// Sorted by orden, with nombre breaking ties.
				lista = db.Select<AplicacionesModel> ("from aplicaciones where codPais == ?", codPais).OrderBy(x => x.orden).ThenBy(x => x.nombre).ToList();
				int osid = Scripts.MyLibs.MyHelpers.obtenerCodSisOp();
				// Iterates over a copy so that entries can be removed from lista inside the loop.
				foreach(AplicacionesModel aplicacion in lista.ToList()) {
					if(AppBundlesModel.getBundle(osid, aplicacion.codAplicacion) == null){
						lista.Remove(aplicacion);
					}
				}
			}catch(Exception){}
			return lista;
		}

		/// <summary>
		/// Unlike the listing, errors here are rethrown to the caller.
		/// </summary>
		public static void deleteAll(int codPais) {
			try{
				AutoBox db = iBoxConnector.getConnection ();
				foreach(AplicacionesModel aplicacion in db.Select<AplicacionesModel>("from aplicaciones where codPais == ?", codPais)) {
					aplicacion.deleteImage();
					AppBundlesModel.deleteAll(aplicacion.codAplicacion);
					db.Delete ("aplicaciones", aplicacion.codAplicacion);
				}
			}catch(Exception){
				throw;
			}
		}

		private void deleteImage() {
			try{
				// Icons still given as http URLs have no local file. A local pathIcono is appended
				// directly to persistentDataPath, so it needs a leading "/", which is the form
				// RequestSaveImageFromURL passes to its callback.
				if(!this.pathIcono.StartsWith("http") && File.Exists (global::UnityEngine.Application.persistentDataPath + this.pathIcono)) {
					File.Delete(global::UnityEngine.Application.persistentDataPath + this.pathIcono);
				}
			}catch(Exception){}
		}

		public void insertOrUpdate() {
			try{
				AutoBox db = iBoxConnector.getConnection ();
				// An existing row keeps its orden, since the update does not copy it.
				AplicacionesModel aplicacion = db.SelectKey<AplicacionesModel> ("aplicaciones", codAplicacion);
				if (aplicacion == null) {
					db.Insert ("aplicaciones", this);
				} else {
					aplicacion.codPais = codPais;
					aplicacion.descripcion = descripcion;
					aplicacion.nombre = this.nombre;
					aplicacion.pathIcono = pathIcono;
					aplicacion.urlIcono = urlIcono;
					db.Update ("aplicaciones", aplicacion);
				}
			}catch(Exception){
				throw;
			}
		}
	}
}
