/*
 * Sends analytics events to AppsFlyer. Each public method builds a string parameter dictionary
 * that includes `af_success` "1" and passes it, with one of the event-name constants, to
 * `registrarEvento`. `registrarEvento` accepts only the ten listed names and starts a coroutine
 * through `Coroutiner`, which waits one frame before calling `AppsFlyer.trackRichEvent`. A true
 * result means the event was scheduled, not that it was delivered.
 */
namespace Scripts.Data
{
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	using UnityEngine;

	using System;
	using System.Collections;


	public static class AppEvents
	{
		public const string ACTUALIZACION = "ELREVAN_ACTUALIZACION";
		public const string DESCARGA = "ELREVAN_DESCARGA";
		public const string LOGIN = "ELREVAN_LOGIN";
		public const string SALDO = "ELREVAN_COMPRASALDO";
		public const string FACTURA = "ELREVAN_FACTURA";
		public const string PAQUETES = "ELREVAN_COMPRAPAQUETES";
		public const string MENU = "ELREVAN_MENU";
		public const string REGISTRO = "ELREVAN_REGISTRO";
		public const string COMPRAS = "ELREVAN_COMPRA";
		public const string INGRESOS = "ELREVAN_INGRESOS";


		public static bool registrarDescarga()
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_success", "1");
			return registrarEvento(DESCARGA, param);
		}

		public static bool registroActualizar()
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_success", "1");
			return registrarEvento(ACTUALIZACION, param);
		}

		public static bool registrarLogin(string num)
		{
			// A null or empty number sends nothing and returns false.
			if (num != null && num.Length > 0) {
				Dictionary<string, string> param = new Dictionary<string, string>();
				param.Add("numero", num);
				param.Add("af_success", "1");
				return registrarEvento(LOGIN, param);
			}
			return false;
		}

		public static bool registrarCompraPaquete(string nombre, string valor)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("nombre", nombre);
			param.Add("valor", valor);
			param.Add("af_success", "1");
			return registrarEvento(PAQUETES, param);
		}

		public static bool registrarCompraSaldo(string valor)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_price", valor);
			param.Add("af_success", "1");
			return registrarEvento(SALDO, param);
		}

		public static bool registrarPagoFactura(string valor)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_price", valor);
			param.Add("af_success", "1");
			return registrarEvento(FACTURA, param);
		}

		public static bool registarMenu()
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_success", "1");
			return registrarEvento(MENU, param);
		}

		public static bool rastrearRegistroCompleto()
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_complete_registration", "1");
			param.Add("af_success", "1");
			return registrarEvento(REGISTRO, param);
		}

		public static bool rastrearCompras()
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("af_purchase", "1");
			param.Add("af_success", "1");
			return registrarEvento(COMPRAS, param);
		}

		/// <summary>
		/// Builds a revenue event whose currency comes from the country code and whose amount is
		/// taken from the raw value text.
		/// </summary>
		public static bool rastrearIngresos(string valorBruto, string codigoPais)
		{
			Dictionary<string, string> param = new Dictionary<string, string>();
			string currency = string.Empty;

			// Codes not listed here leave the currency empty, and it is still sent.
			switch (codigoPais) {
				case "502":
					currency = "GTQ";
				break;
				case "503":
					currency = "USD";
				break;
				case "505":
					currency = "NIO";
				break;
				case "506":
					currency = "CRC";
				break;
				case "507":
					currency = "PAB";
				break;
			}

			// Revenue defaults to "0.00". The pattern takes digits with an optional comma and
			// decimal part, and is used only when exactly one match is found. For example,
			// "Q1,250.50" gives "1,250.50", then "1250.50". A value with two numbers keeps "0.00",
			// and a null value throws inside the try and also keeps "0.00".
			string value = "0.00";
			try {
				MatchCollection mc = Regex.Matches(valorBruto, @"(\d*)(\,)?(\d+)(\.\d+)?");
			
				if (mc.Count == 1) {
					value = mc[0].ToString();
					value = value.Replace(",", string.Empty);
				}
			} catch (System.Exception e) {
				
			}

			param.Add("af_revenue", value);
			param.Add("af_currency", currency);
			param.Add("af_success", "1");
			return registrarEvento(INGRESOS, param);
		}

		
		/// <summary>
		/// Unknown names return false without sending; every public method here passes one of the
		/// listed constants.
		/// </summary>
		private static bool registrarEvento(string nombre, Dictionary<string, string> param)
		{
			switch (nombre) {
				case ACTUALIZACION:
				case DESCARGA:
				case LOGIN:
				case SALDO:
				case FACTURA:
				case PAQUETES:
				case REGISTRO:
				case COMPRAS:
				case INGRESOS:
				case MENU:
					Coroutiner.StartCoroutine(enviarEvento(nombre, param));
				return true;
			}
			return false;
		}

		private static IEnumerator enviarEvento(string nombre, Dictionary<string, string> param)
		{
			// Yielding null defers the actual tracking call by one frame.
			yield return null;
			AppsFlyer.trackRichEvent(nombre, param);
			yield return true;
		}

	}
}
