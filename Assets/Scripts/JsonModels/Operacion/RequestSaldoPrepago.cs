/*
 * Sends a request with conReintentos on, can optionally be cached, and parses a reply listing
 * bolsas with their balances, a saldoTotal and a token. webRequestParsedCallback forwards token
 * and status to genericHandler, or all nulls when the reply or mensaje is missing, then clears the
 * callback. RequestSaldoPrepagoBackground parses into this same RootObject and may rewrite
 * saldoTotal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestSaldoPrepago:RequestOperacion
	{
		public RequestSaldoPrepago(string uri, Action callback,string loadingLabel, bool isCacheable = true)
			: base(uri, callback,loadingLabel)
		{
			conReintentos = true;
			// cacheable comes from isCacheable, which defaults to true, and is set before init.
			cacheable = isCacheable;
			init<RootObject>(null);
		}
		
		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// The fallback covers both a null reply and a reply without mensaje.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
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
		
		/// <summary>
		/// One balance entry: code, description, balance and expiry date, all strings.
		/// </summary>
		public class Bolsa
		{
			public Bolsa ()
			{
			}
			public string codBolsa {
				get;
				set;
			}
			public string descBolsa {
				get;
				set;
			}
			public string saldo {
				get;
				set;
			}
			public string fecVencimiento {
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
			public List<Bolsa> bolsas
			{
				get;
				set;

			}
			/// <summary>
			/// A string, not a number; the background variant parses and may replace it.
			/// </summary>
			public string saldoTotal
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
