/*
 * Posts postData through the POST base class and parses the reply into RootObject. Once parsing is
 * done, it simply invokes the stored callback. Unlike the sibling requests, it never calls
 * genericHandler, so the status in mensaje is not turned into a GenericRootObject here. A caller
 * that needs the outcome must read rootObject itself. PostRootObject and TarjetaCredito describe
 * body fields, but the constructor receives postData as an already built string.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestRecargaConTarjetaAfiliada:RequestPostOperacion
	{
		public RequestRecargaConTarjetaAfiliada(string uri, Action callback, string postData, string loadingLabel)
			: base(uri, callback, postData, loadingLabel)
		{
			conReintentos = false;
			init<RootObject>(null);
		}

		/// <summary>
		/// The reply content is not checked before the callback fires; only a null callback is
		/// skipped.
		/// </summary>
		public override void webRequestParsedCallback()
		{
			if (callback != null) {				
				callback();
			}
			// Cleared so a later run of this method does not fire the same callback again.
			callback=null;
		}
		
		/// <summary>
		/// Card reference nested under PostRootObject.tarjetaCredito, with tokenTarjeta and
		/// tipoTarjeta as strings.
		/// </summary>
		public class TarjetaCredito
		{
			public TarjetaCredito ()
			{
			}
			public string tokenTarjeta
			{
				get;
				set;

			}
			public string tipoTarjeta
			{
				get;
				set;

			}
		}		
		
		/// <summary>
		/// Model of the posted fields. Turning it into the postData string happens before the
		/// constructor is called, since the constructor takes that string as given.
		/// </summary>
		public class PostRootObject
		{
			public PostRootObject ()
			{
			}
			public string numTelefono
			{
				get;
				set;

			}
			public string numTelefonoDestino
			{
				get;
				set;

			}
			public string codArea
			{
				get;
				set;

			}
			public TarjetaCredito tarjetaCredito
			{
				get;
				set;

			}
			public string correoElectronico
			{
				get;
				set;

			}
			public string codRecarga
			{
				get;
				set;

			}
			public string canal
			{
				get;
				set;

			}
			public string version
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
