/*
 * Sends a request with conReintentos on, can optionally be cached, and is tagged with
 * CacheModel.OperationType.NonCyclicInvoice. It parses the reply into RootObject: a list of
 * Factura records plus summary amounts, instalment figures and a token. webRequestParsedCallback
 * passes token, status and the operation type into GenericRootObject for genericHandler, then
 * clears the callback. If the reply or mensaje is missing, it sends nulls with the same operation
 * type. RequestSaldoPostpagoBackground parses into this same RootObject, so changing its fields
 * affects both requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;


namespace Scripts.JsonModels.Operacion
{
	public class RequestSaldoPostpago:RequestOperacion
	{
		/// <summary>
		/// Callers that omit isCacheable get cacheable set to true.
		/// </summary>
		public RequestSaldoPostpago(string uri, Action callback,string loadingLabel, bool isCacheable = true)
			: base(uri, callback,loadingLabel)
		{
			conReintentos = true;
			cacheable = isCacheable;
			// operationType is assigned before init runs, and both GenericRootObject constructions
			// in the callback read it back.
			operationType = Scripts.DataModels.CacheModel.OperationType.NonCyclicInvoice;
			init<RootObject>(null);
		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				// Uses the five-argument GenericRootObject constructor, so the operation type
				// travels with the status.
				genericHandler(new GenericRootObject(rootObjectCasted.token, rootObjectCasted.mensaje.codResultado, rootObjectCasted.mensaje.mostrar, rootObjectCasted.mensaje.descripcion, operationType), callback);
			}
			else
			{
				// The fallback keeps operationType too, so even an empty result stays tagged with
				// the operation.
				genericHandler(new GenericRootObject(null, null, null, null, operationType), callback);
			}
			callback=null;
		}

		[Serializable]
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
		/// Every field is a string, including monto, saldo and both dates, so any sorting or
		/// summing must parse them first.
		/// </summary>
		[Serializable]
		public class Factura
		{
			public Factura ()
			{
			}
			public string serie {
				get;
				set;
			}
			public string numFactura {
				get;
				set;
			}
			public string numProceso {
				get;
				set;
			}
			public string fechaEmision {
				get;
				set;
			}
			public string fechaVencimiento {
				get;
				set;
			}
			public string codTipoDocumento {
				get;
				set;
			}
			public string tipoDocumento {
				get;
				set;
			}
			public string monto {
				get;
				set;
			}
			public string moneda {
				get;
				set;
			}
			public string periodo {
				get;
				set;
			}
			public string cicloFact {
				get;
				set;
			}
			public string estado {
				get;
				set;
			}
			public string saldo {
				get;
				set;
			}
		}



		/// <summary>
		/// Shared with RequestSaldoPostpagoBackground through
		/// init&lt;RequestSaldoPostpago.RootObject&gt;.
		/// </summary>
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
			public List<Factura> factura
			{
				get;
				set;

			}
			/// <summary>
			/// The count arrives as a string and is not compared with factura.Count here.
			/// </summary>
			public string cantidadRegistrosResultado
			{
				get;
				set;

			}
			public string saldoPagar
			{
				get;
				set;

			}
			public string saldoMora
			{
				get;
				set;

			}
			public string token
			{
				get;
				set;

			}
			/// <summary>
			/// saldoFinanciamiento, numCuota and montoCuota are strings like the other amounts.
			/// </summary>
			public string saldoFinanciamiento
			{
				get;
				set;

			}
			public string numCuota
			{
				get;
				set;

			}
			public string montoCuota
			{
				get;
				set;

			}
		}
	}
}
