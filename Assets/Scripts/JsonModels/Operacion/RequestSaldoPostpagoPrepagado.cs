/*
 * Sends a request with conReintentos on, can optionally be cached, and parses a reply holding a
 * single SaldoPospagoPrep record, a status block and a token. webRequestParsedCallback forwards
 * token, codResultado, mostrar and descripcion to genericHandler with the callback, then clears
 * it. If the reply or mensaje is null, it sends an all-null GenericRootObject instead.
 * RequestSaldoPostpagoPrepagadoBackground parses into the same RootObject.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestSaldoPostpagoPrepagado:RequestOperacion
	{
		public RequestSaldoPostpagoPrepagado(string uri, Action callback,string loadingLabel, bool isCacheable = true)
			: base(uri, callback,loadingLabel)
		{
			conReintentos = true;
			// isCacheable defaults to true, and it is assigned before init runs.
			cacheable = isCacheable;
			init<RootObject>(null);
		}
		
		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// Both a null root and a null mensaje fall through to the all-null handoff.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			// Cleared so this instance cannot forward the callback again.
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
		
		/// <summary>
		/// A single object, not a list. It holds one period from mesDesde to mesHasta with amount,
		/// due date, currency and client code, all as strings.
		/// </summary>
		public class SaldoPospagoPrep
		{
			public SaldoPospagoPrep ()
			{
			}
			public string mesDesde {
				get;
				set;
			}
			public string mesHasta {
				get;
				set;
			}
			public string montoPagar {
				get;
				set;
			}
			public string fechaVencimiento {
				get;
				set;
			}
			public string moneda {
				get;
				set;
			}
			public string codCliente {
				get;
				set;
			}
		}
		
		
		

		/// <summary>
		/// Also the parse target of the background variant, so its shape serves both requests.
		/// </summary>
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
			public SaldoPospagoPrep saldoPospagoPrep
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
