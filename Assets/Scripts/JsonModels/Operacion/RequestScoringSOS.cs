/*
 * Sends a request once with a fixed loading label and parses a reply holding montoLimite, a list
 * of OpcionesSOS, currency and token. When codResultado is exactly "0", webRequestParsedCallback
 * sets mostrar to "0" before forwarding token, status and this.operationType to genericHandler. If
 * the reply or mensaje is missing, it forwards nulls with the same operation type. The callback
 * field is cleared only on that fallback path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestScoringSos:RequestOperacion
	{
		public RequestScoringSos(string uri, Action callback)
			: base(uri, callback,"Cargando")
		{
			conReintentos = false;
			init<RootObject>(null);
		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				// Only the exact string "0" overrides mostrar; every other code keeps the server's
				// value.
				if(rootObjectCasted.mensaje.codResultado != null &&
				rootObjectCasted.mensaje.codResultado.Equals("0"))
				{
					rootObjectCasted.mensaje.mostrar = "0";
				}
				// operationType is not assigned in this class, so whatever value the base holds is
				// what gets forwarded.
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion, this.operationType), callback);			
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null, this.operationType), callback);
				// After a successful handoff the callback field keeps its value; only this branch
				// clears it.
				callback=null;
			}
		}


		[Serializable]
		public class Mensaje
		{
			public Mensaje ()
			{
			}
			public string tipoExcepcion {
				get;
				set;
			}
			public string estadoRecarga {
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


		[Serializable]
		public class OpcionesSOS
		{
			public OpcionesSOS ()
			{
			}
			/// <summary>
			/// id, monto and costoTransaccion are Int32, unlike the string amounts used elsewhere.
			/// montoFormateado carries a separate string form.
			/// </summary>
			public Int32 id
			{
				get;
				set;
			}
			public Int32 monto
			{
				get;
				set;
			}
			public Int32 costoTransaccion
			{
				get;
				set;
			}
			public string descripcion
			{
				get;
				set;
			}
			public string tipo
			{
				get;
				set;
			}
			public string montoFormateado
			{
				get;
				set;
			}
		}


		[Serializable]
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
			/// The limit and currency are strings, while the option amounts are integers, so
			/// comparing them needs a parse.
			/// </summary>
			public string montoLimite
			{
				get;
				set;
			}
			public List<OpcionesSOS> opcionesSOS
			{
				get;
				set;
			}
			public string token
			{
				get;
				set;
			}
			public string currency
			{
				get;
				set;
			}
		}
	}
}
