/*
 * Sends a request once; its reply carries the status fields at the top level rather than inside a
 * nested mensaje. webRequestParsedCallback forwards codResultado, mostrar and descripcion to
 * genericHandler with a null token. When nothing was parsed, it forwards all nulls instead. It
 * then clears the callback.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestRegistroDescarga:RequestOperacion
	{
		public RequestRegistroDescarga(string uri, Action callback,string loadingLabel)
			: base(uri, callback,loadingLabel)
		{
			conReintentos = false;
			init<RootObject>(null);

		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// Only a null root triggers the fallback, because there is no nested mensaje to check.
			if(rootObjectCasted != null)
			{
				// The token argument is always null because this reply model has no token field.
				genericHandler(new GenericRootObject(null,rootObjectCasted.codResultado,rootObjectCasted.mostrar,rootObjectCasted.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			callback=null;
		}
		
		
		/// <summary>
		/// Flat reply: the same status fields that the other requests nest under mensaje.
		/// </summary>
		public class RootObject
		{		
			public RootObject ()
			{
			}			
			public string codResultado {
				get;
				set;
			}
			public string mostrar {
				get;
				set;
			}
			public string descripcion {
				get;
				set;
			}
			public string origen {
				get;
				set;
			}
			public string clase {
				get;
				set;
			}
			public string metodo {
				get;
				set;
			}
			public string modulo {
				get;
				set;
			}
			public string excepcion {
				get;
				set;
			}
			public string tuxedoEjecutado {
				get;
				set;
			}
			public string tuxedoRespuesta {
				get;
				set;
			}
			public string estadoRecarga {
				get;
				set;
			}
			public string tipoExcepcion {
				get;
				set;
			}	
		}
	}
}
