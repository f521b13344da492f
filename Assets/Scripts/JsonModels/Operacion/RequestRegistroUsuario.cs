/*
 * Sends a request once and parses a reply made of a shortened status block plus a top-level
 * descripcion. webRequestParsedCallback passes mensaje's codResultado, mostrar and descripcion to
 * genericHandler with a null token, or passes all nulls when the reply or mensaje is missing. It
 * then clears the callback.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestRegistroUsuario:RequestOperacion
	{
		public RequestRegistroUsuario(string uri, Action callback,string loadingLabel)
			: base(uri, callback,loadingLabel)
		{
			conReintentos = false;
			init<RootObject>(null);

		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			if(rootObjectCasted!=null && rootObjectCasted.mensaje!=null)
			{
				// The token is null here because RootObject declares none.
				genericHandler(new GenericRootObject(null,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			callback=null;
		}


		/// <summary>
		/// A shorter status block than in the other requests: it has no tuxedo, estadoRecarga or
		/// tipoExcepcion fields.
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
		}

		public class RootObject
		{		
			public RootObject ()
			{
			}

			public Mensaje mensaje {
				get;
				set;
			}

			/// <summary>
			/// This top-level descripcion is separate from mensaje.descripcion and is never
			/// forwarded; only the nested one reaches genericHandler.
			/// </summary>
			public string descripcion {
				get;
				set;
			}
		}
	}
}
