/*
 * Sends a request once and parses the reply into RootObject, which holds a status block,
 * numAutorizacion and a token. When codResultado is exactly "0", webRequestParsedCallback replaces
 * descripcion with the value of an EtiquetasModel entry. That entry is for screen
 * CodPantalla.recargaSOS and key labelOperacionExitosa. The callback also sets mostrar to "1"
 * before the handoff to genericHandler. Any other code passes the server's text through unchanged.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestRecargaSOS:RequestOperacion
	{
		public RequestRecargaSOS(string uri, Action callback, string loadingLabel)
			: base(uri, callback, loadingLabel)
		{
			conReintentos = false;
			init<RootObject>(null);
		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				// Equals is an exact, case-sensitive match, so "00" or " 0" keep the server text.
				// The null check comes first because codResultado may be absent.
				if(rootObjectCasted.mensaje.codResultado != null &&
				     rootObjectCasted.mensaje.codResultado.Equals("0"))
				{
					// The parsed object is modified in place, so anyone reading rootObject later
					// also sees the label text.
					rootObjectCasted.mensaje.descripcion = (new EtiquetasModel(CodPantalla.recargaSOS, "labelOperacionExitosa")).valor;
					rootObjectCasted.mensaje.mostrar = "1";
				}
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				// A missing reply or missing mensaje yields an all-null GenericRootObject, and no
				// label is applied.
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			callback=null;
		}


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
			/// <summary>
			/// Not forwarded to genericHandler; it can only be read through rootObject.
			/// </summary>
			public string numAutorizacion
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
