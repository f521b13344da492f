/*
 * Sends a request once and parses a reply that has only a status block and a token.
 * webRequestParsedCallback forwards token, codResultado, mostrar and descripcion to genericHandler
 * with the stored callback. If the reply or its mensaje is null, it uses an all-null
 * GenericRootObject. It then clears the callback so the field no longer holds it.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestRecuperarClave:RequestOperacion
	{
		public RequestRecuperarClave(string uri, Action callback,string loadingLabel)
			: base(uri, callback,loadingLabel)
		{
			conReintentos = false;
			init<RootObject>(null);
		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// Both null cases take the fallback branch, so genericHandler runs whether or not the
			// reply parsed.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			// After this line the instance holds no callback.
			callback=null;
		}


		/// <summary>
		/// Only codResultado, mostrar and descripcion from this block leave the class; the other
		/// fields remain on rootObject.
		/// </summary>
		public class Mensaje
		{
			public Mensaje ()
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



		public class RootObject
		{		
			public RootObject ()
			{
			}			
			public Mensaje mensaje
			{
				get;
				set;

			}
			public string token
			{
				get;
				set;

			}
		}
	}
}
