/*
 * Fetches app version data. The parsed RootObject, with a list of Retorno entries each holding
 * sistemaOperativo, version, descripcion and url, is left on the request. webRequestParsedCallback
 * only invokes the callback once, if one is set, and never calls genericHandler.
 */
using UnityEngine;
using System;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestVersionApp: RequestActualizacion
	{
		public RequestVersionApp(string uri, Action callback, string loadingLabel) : base(uri,callback,loadingLabel){
			init<RootObject>();
		}
		
		override
		public void startUpdate()
		{
		}
		
		override 
		public void webRequestParsedCallback(){
			// The null check lets the request finish quietly when no callback was given or it was
			// already cleared.
			if (callback != null)
				callback();
			callback = null;
		}
		
		public class Retorno
		{
			public Retorno()
			{
			}
			public int tcamtsisopid { get; set; }
			public string sistemaOperativo { get; set; }
			public string version { get; set; }
			public string descripcion { get; set; }
			public string url { get; set; }
		}
		
	    public class RootObject
		{
			public RootObject()
			{
			}
			public int registros { get; set; }
			public string estado { get; set; }
			public string descripcionError { get; set; }
			public string fecha { get; set; }
			public System.Collections.Generic.List<Retorno> retorno { get; set; }
		}
	}
}
