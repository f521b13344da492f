/*
 * Sends a request once, with conReintentos off, and parses the reply into a RootObject that holds
 * only a status block and a token. webRequestParsedCallback wraps token, codResultado, mostrar and
 * descripcion in a GenericRootObject and passes it to genericHandler together with the stored
 * callback. It then clears the callback.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;

namespace Scripts.JsonModels.Operacion
{
	public class RequestRealizarCambioPortabilidad:RequestOperacion
	{
		public RequestRealizarCambioPortabilidad(string uri, Action callback,string loadingLabel)
			: base(uri, callback,loadingLabel)
		{
			// conReintentos is off for this operation; it is set before init runs.
			conReintentos = false;
			init<RootObject>(null);

		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// A null reply and a reply with no mensaje both fall back to an all-null
			// GenericRootObject, so genericHandler is still reached.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			// Clearing the field means a repeated run of this method forwards null instead of the
			// original callback.
			callback=null;
		}


		/// <summary>
		/// Of these fields, only the first three are forwarded; the rest are available through
		/// rootObject.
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
