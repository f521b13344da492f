/*
 * Base for update requests that fetch JSON from a list of servers and map it to a type `T`. A
 * subclass sets `uri`, `callback` and related fields, then calls `init<T>`. If caching applies and
 * a fresh entry exists, `rootObject` is filled from the cache and no request or parsed callback
 * runs. Otherwise a `WWW` request, or `offline_json` in offline mode, is handled in a coroutine,
 * rotating servers and retrying on failure. After success or the last failed retry, the response
 * is parsed and the subclass's `webRequestParsedCallback` runs, reading `rootObject` and `exito`.
 * `genericHandler` interprets the shared result-code and token envelope.
 */
namespace Scripts.Data
{

	using Scripts.Controls;
	using Scripts.DataModels;
	using Scripts.MyLibs;

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Net;
	using UnityEngine;

	public abstract class RequestActualizacion : IDisposable
	{
		/// <summary>
		/// Result section of a response: a code parsed as an integer, a "1" flag asking for the
		/// description to be shown, and the description.
		/// </summary>
		public class GenericMensaje
		{ 
			public string codResultado {
				get; set;
			}

			public string mostrar {
				get; set;
			}

			public string descripcion {
				get; set;
			}
		}

		public class GenericRootObject
		{
			public GenericRootObject()
			{

			}

			/// <summary>
			/// Builds the envelope locally with the same shape a server response maps to.
			/// </summary>
			public GenericRootObject(string token, string codResultado, string mostrar, string descripccion)
			{
				this.token = token;

				GenericMensaje m = new GenericMensaje();
				m.codResultado = codResultado;
				m.mostrar = mostrar;
				m.descripcion = descripccion;

				mensaje = m;
			}

			public GenericMensaje mensaje {
				get; set;
			}

			public string token {
				get; set;
			}
		}

		public abstract void webRequestParsedCallback();

		public abstract void startUpdate();

		/// <summary>
		/// Assigns nothing; a subclass using it must set `uri` and `servidores` itself before an
		/// online `init`.
		/// </summary>
		protected RequestActualizacion()
		{
		}

		protected RequestActualizacion(string uri, Action callback) : this(uri, callback, string.Empty)
		{
		}

		protected RequestActualizacion(string uri, Action callback, string loadingLabel)
		{
			this.uri = uri;
			this.callback = callback;
			this.loadingLabel = loadingLabel;
			// Servers of type 1 are loaded here, and requests start with the first of them.
			this.servidores = Scripts.DataModels.ServidoresModel.traerServidorTipo(1);
			this.servidorActual = 0;
		}

		public object rootObject {
			get;
			set;
		}

		public Action callback {
			get;
			set;
		}

		public string uri {
			get;
			set;
		}

		private string _offline_json = string.Empty;

		public string offline_json {
			get {
				return this._offline_json;
			}
			set {
				this._offline_json = value;
			}
		}

		public List<Scripts.DataModels.ServidoresModel> servidores {
			get;
			set;
		}

		protected int servidorActual;
		private int numReintento;
		public const int tipoOperacion = 1;

		public bool exito {
			get;
			set;
		}

		public bool updateCompleted {
			get;
			set;
		}

		public CatalogosModel catalogo {
			get;
			set;
		}

		private string _loadingLabel = string.Empty;

		public string loadingLabel {
			get {
				return this._loadingLabel;
			}
			set {
				this._loadingLabel = value;
			}
		}

		public bool cacheable {
			get; 
			set;
		}

		public CacheModel.OperationType operationType {
			get; 
			set;
		}

		private WWW webClient;
		private MyMessageBox dialogo;

		/// <summary>
		/// The cache lookup is keyed by operation type and the session phone number parsed as an
		/// integer, with a maximum age configured for the concrete request type. Any exception,
		/// such as a non-numeric phone, is swallowed and leads to a normal load.
		/// </summary>
		public void init<T>()
		{
			bool doLoad = true;
			if (cacheable) {
				try {
					int maxCacheTime = ConfiguracionCacheModel.getMaxTime(this.GetType());
					object temporalRootObject = CacheModel.getCache<T>(operationType, int.Parse(Session.telefono), maxCacheTime);
					if (temporalRootObject != null) {
						rootObject = temporalRootObject;
						doLoad = false;
					}
				} catch (Exception ex) {

				}
			}

			if (doLoad) {
				if (servidores != null) {
					MyHelpers.WriteLog(servidores[servidorActual].direccion + uri);
				}

				if (!Bootstrap.Script.offline) {
					if (loadingLabel.Trim().Length > 0) {
						dialogo = MyMessageBox.Loading(loadingLabel, null, null, "Cybeno", false);
					}

					// The request URL is the current server's address concatenated with `uri`.
					webClient = new WWW(servidores[servidorActual].direccion + uri);
					Coroutiner.StartCoroutine(waitRequestActualizacion<T>(webClient));
				} else {
					if (loadingLabel.Trim().Length > 0) {
						dialogo = MyMessageBox.Loading(loadingLabel, null, null, "Cybeno", false);
					}
					
					// In offline mode the coroutine gets no `WWW`; the initial yield then only
					// waits a frame before `offline_json` is decoded.
					Coroutiner.StartCoroutine(waitRequestActualizacion<T>(null));
				}
			}
		}

		private IEnumerator waitRequestActualizacion<T>(WWW www)
		{
			// Yielding a `WWW` suspends until its download finishes.
			yield return www;

			string result = string.Empty;

			if (exito == false) {
				// Offline mode takes precedence. Online, the response counts as good when the
				// STATUS header contains "OK" or there is no error text.
				if (Bootstrap.Script.offline) {
					result = Scripts.MyLibs.MyHelpers.DecodeFromUtf8(offline_json);
					exito = true;

				} else if ((www.responseHeaders.ContainsKey("STATUS") && www.responseHeaders["STATUS"].Contains(HttpStatusCode.OK.ToString()))  || string.IsNullOrEmpty(www.error)) {
					if (www.isDone) {
						result = www.text;
						exito = true;
					}
				} else {
					// Moves to the next server and wraps around: with 3 servers, index 2 becomes
					// 3, which exceeds 2, so it resets to 0.
					servidorActual++;
					if (servidorActual > servidores.Count - 1) {
						servidorActual = 0;
					}
					
					numReintento++;													
					// Each retry starts a new coroutine, and this one ends without a callback.
					// With a maximum of 3, failures 1 and 2 retry; failure 3 leaves `numReintento`
					// at 3, so no retry is made and the final branch below reports the failure.
					if (numReintento < Bootstrap.Script.maxReintentosActualizacion) {
					
						// The label's "@valor" placeholder is replaced with "attempt/maximum", for
						// example "2/3".
						string reintentoLabel = new EtiquetasModel(CodPantalla.barraNavegacion, "reintento").valor;
						reintentoLabel = reintentoLabel.Replace("@valor", numReintento + "/" + Bootstrap.Script.maxReintentosOperacion);

						if (dialogo != null) {
							dialogo.Text = reintentoLabel;
						}
						
						webClient = new WWW(servidores[servidorActual].direccion + uri);
						Coroutiner.StartCoroutine(waitRequestActualizacion<T>(webClient));
					}	
				}
			}

			// A parse failure is swallowed, leaving `rootObject` as it was, and the callback still
			// runs.
			if (exito) {

				MyHelpers.WriteLog(result);

				if (dialogo != null) {
					dialogo.destroy();
				}

				try {
					rootObject = (object) LitJson.JsonMapper.ToObject<T>(result);
				} catch (Exception e) {

				}

				webRequestParsedCallback();
			} else {
				// After the last retry the dialog is closed and the callback runs with `exito`
				// still false.
				if (numReintento >= Bootstrap.Script.maxReintentosActualizacion) {
					if (dialogo != null) {
						dialogo.destroy();
					}
					
					webRequestParsedCallback();
				}
			}
		}

		/// <summary>
		/// `int.TryParse` does not throw; on bad text it leaves 0, which takes the non-negative
		/// path. A negative code shows an error that includes the code and does not run the
		/// callback. Otherwise the callback runs at once, or after the user dismisses the server's
		/// description if that is flagged to show. A missing envelope or code shows a generic error
		/// and skips the callback. A non-blank token is saved in every case.
		/// </summary>
		public void genericHandler(GenericRootObject rootObject, Action callback)
		{
			MyMessageBox msgBox = null;

			if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null) {
				
				int codResultado;

				try {
					int.TryParse(rootObject.mensaje.codResultado, out codResultado);
				} catch (Exception e) {
					codResultado = int.Parse(MyHelpers.codResultadoDefault);
				}

				if (codResultado < 0) {
					if (rootObject.mensaje.mostrar.Equals("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim().Length > 0) {
						msgBox = MyMessageBox.Notification(rootObject.mensaje.descripcion + " MSJ: " + codResultado, "Aceptar", "Cybeno", null);
					} else {
						msgBox = MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
					}
				
				} else {

					if (rootObject.mensaje.mostrar.Equals("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim().Length > 0) {
						msgBox = MyMessageBox.Notification(rootObject.mensaje.descripcion, "Aceptar", "Cybeno", null);
						msgBox.Callback += delegate(bool response) {
							msgBox.destroy();
							if (callback != null) {
								callback.Invoke();
							}
						};

					} else {
						if (callback != null) {
							callback.Invoke();
						}
					}
				}

			} else {
				MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
			} 

			if (rootObject != null && rootObject.token != null && rootObject.token.Trim().Length > 0) {
				Session.token = rootObject.token;
			}
		}
		
		/// <summary>
		/// Only the most recent `WWW` held in `webClient` is disposed.
		/// </summary>
		public void Dispose()
		{
			if (webClient != null) {
				webClient.Dispose();
			}
		}
	}
}
