/*
 * Sends a request with conReintentos on and parses the JSON reply into RootObject. RootObject
 * holds a list of groups, each with its own list of numbers, plus an optional available balance
 * and a token. Once parsing is done, webRequestParsedCallback reduces the reply to token,
 * codResultado, mostrar and descripcion. It hands these to genericHandler with the stored callback
 * and then drops the callback. The group data is not copied anywhere and stays on rootObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;

namespace Scripts.JsonModels.Operacion
{
	public class RequestPlanesAlaMedidaObtenerGrupos:RequestOperacion
	{
		public RequestPlanesAlaMedidaObtenerGrupos(string uri, Action callback,string loadingLabel)
			: base(uri, callback,loadingLabel)
		{
			// Both settings are made before init<RootObject> is called, so they are in place when
			// it runs.
			conReintentos = true;
			init<RootObject>(null);

		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// A reply that is null, or that arrived without mensaje, still reaches genericHandler
			// as an all-null GenericRootObject, so genericHandler is called on every path.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			// The field is cleared after the handoff, so a second run of this method has no
			// callback to pass on.
			callback=null;
		}


		/// <summary>
		/// Status block of the reply. Only codResultado, mostrar and descripcion are read by the
		/// callback above; the other fields stay on the parsed object.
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


		/// <summary>
		/// Balance and date values are plain strings, so any arithmetic or date comparison needs
		/// explicit parsing by the reader.
		/// </summary>
		public class DetalleNumero
		{
			public DetalleNumero ()
			{
			}
			public string telefono
			{
				get;
				set;

			}
			public string saldoDistribuido
			{
				get;
				set;

			}
			public string fechaUltimaModificacion
			{
				get;
				set;

			}
			public string usuario
			{
				get;
				set;

			}
		}



		public class GrupoPlanMedida
		{
			public GrupoPlanMedida ()
			{
			}
			public string codGrupo {
				get;
				set;
			}
			public string descripcion {
				get;
				set;
			}
			public string saldo_bolsa {
				get;
				set;
			}
			public List<DetalleNumero> detalleNumero {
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
			public List<GrupoPlanMedida> grupoPlanMedida
			{
				get;
				set;

			}
			/// <summary>
			/// Nullable, so a reply without this figure leaves it null rather than 0.
			/// </summary>
			public double? saldoDisponibleAsignacionSaldos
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
