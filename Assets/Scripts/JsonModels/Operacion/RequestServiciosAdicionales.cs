/*
 * Sends a request with conReintentos on and parses a reply that holds a status block, a listado of
 * consumption lines and a token. webRequestParsedCallback forwards token, codResultado, mostrar
 * and descripcion to genericHandler with the stored callback. If the reply or its mensaje is
 * missing, it uses an all-null GenericRootObject instead. It then clears the callback. The listado
 * itself is not inspected here and stays on rootObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;

namespace Scripts.JsonModels.Operacion
{
	public class RequestServiciosAdicionales:RequestOperacion
	{
		public RequestServiciosAdicionales(string uri, Action callback,string loadingLabel)
			: base(uri, callback,loadingLabel)
		{
			// conReintentos is on, and it is set before init<RootObject> runs.
			conReintentos = true;
			init<RootObject>(null);
		}

		public override void webRequestParsedCallback()
		{
			RootObject rootObjectCasted = (RootObject)rootObject;
			// Both null cases go to the fallback, so genericHandler runs whether or not a status
			// block was parsed.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			// Cleared after the handoff so this instance no longer holds the callback.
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
		/// One consumption line: tipoConsumo with initial, consumed and excess quantities as raw
		/// strings. Each quantity has a matching formato string alongside it, so readers can choose
		/// between the raw and formatted text.
		/// </summary>
		public class Listado
		{
			public Listado ()
			{
			}
			public string tipoConsumo {
				get;
				set;
			}
			public string cantidadInicial {
				get;
				set;
			}
			public string cantidadConsumida {
				get;
				set;
			}
			public string cantidadExcedente {
				get;
				set;
			}

			public string formatoCantidadExcedente {
				get;
				set;
			}

			public string formatoCantidadInicial {
				get;
				set;
			}
			public string formatoCantidadConsumida {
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
			public List<Listado> listado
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
