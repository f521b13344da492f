/*
 * Runs background server requests end to end. The constructor picks the server list and loading
 * text. init<T> either serves a cached T or starts a coroutine on Coroutiner that waits for a WWW
 * reply, or for null when offline. waitRequestOperacion<T> accepts the reply, or starts a fresh
 * coroutine against the next server until the retry limit; it then parses the JSON into T, may
 * cache it and calls webRequestParsedCallback. genericHandler reads the common mensaje/token
 * envelope to clear cache, run the callback, refresh the token or log out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Scripts.MyLibs;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Controls;

namespace Scripts.Data
{
	/// <summary>
	/// Esta clase representa las consultas para el proyecto en segundo plano
	/// </summary>
	public abstract class RequestOperacionBackground : IDisposable
	{
		protected RequestOperacionBackground () {
		}

		/// <summary>
		/// Constructor de la peticion
		/// </summary>	
		protected RequestOperacionBackground (string uri, Action callback, string loading = "Cargando")
		{
			this.uri = uri;
			this.callback = callback;
			this.loadingLabel = loading;
			servidores = ServidoresModel.traerServidorTipo(tipoOperacion);
			servidorActual = 0;
		}

		#region Atributos estandar

		public object rootObject { get; set; }

		public Action callback { get; set; }

		public string uri { get; set; }

		/// <summary>
		/// Defaults to empty so offline mode decodes an empty string rather than null.
		/// </summary>
		string _offline_json = string.Empty;

		public string offline_json {
			get {
				return _offline_json;
			}
			set {
				_offline_json = value;
			}
		}


		public List< ServidoresModel> servidores { get; set; }

		public bool exito { get; set; }

		bool _conReintentos = true;

		public bool conReintentos {
			get {
				return _conReintentos;
			}
			set {
				_conReintentos = value;
			}
		}

		private int numReintento = 0;

		protected int servidorActual;

		private WWW webClient;

		string _loadingLabel = string.Empty;

		public string loadingLabel {
			get {
				return _loadingLabel;
			}
			set {
				_loadingLabel = value;
			}
		}

		#endregion

		#region Atributos de Cache

		/// <summary>
		/// Indica si la operacion va a recurrir al cache
		/// </summary>
		public bool cacheable { get; set; }

		/// <summary>
		/// Tipo de operacion
		/// </summary>
		public CacheModel.OperationType operationType { get; set; }

		/// <summary>
		/// Indica si se debe forzar a almacenar en cache la operacion
		/// sirve para los casos en los que el objeto no se actualiza
		/// pero no se recupera del cache
		/// </summary>
		public bool forceSaveCache { get; set; }

		#endregion

		public const int tipoOperacion = 0;

		public const string CODIGO_RESULTADO_SESSION_EXPIRADA = "-1107";


		/// <summary>
		/// Common reply envelope: a token plus a mensaje carrying codResultado, mostrar and
		/// descripcion.
		/// </summary>
		public class GenericRootObject
		{
			public GenericRootObject (string token, string codResultado, string mostrar, string descripccion,CacheModel.OperationType operationType = CacheModel.OperationType.None)
			{
				this.token = token;

				this.mensaje = new RequestOperacionBackground.GenericMensaje {
					codResultado = codResultado,
					mostrar = mostrar,
					descripcion = descripccion,
					operationType = operationType
				};
			}

			public RequestOperacionBackground.GenericMensaje mensaje { get; set; }

			public string token { get; set; }

		}

		public class GenericMensaje
		{
			public CacheModel.OperationType operationType { get; set; }

			public string codResultado { get; set; }

			public string mostrar { get; set; }

			public string descripcion { get; set; }

		}

		/// <summary>
		/// Applies the shared result rules to a parsed reply. A null rootObject, mensaje or
		/// codResultado skips the result handling, though a non-blank token is still stored.
		/// </summary>
		public void genericHandler (GenericRootObject rootObject, Action callback)
		{
			if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null) {

				int codigoResultado;

				//para los que no maneja codResultado
				try {
					// TryParse yields 0 for text that isn't a number, so e.g. "abc" counts as a
					// non-negative result.
					int.TryParse (rootObject.mensaje.codResultado, out codigoResultado);
				} catch (Exception) {
					codigoResultado = int.Parse (MyHelpers.codResultadoDefault);
				}


				// Negative codes, e.g. "-1107", delete the cached entry for this operation and
				// phone so that reply isn't served from cache again.
				if (codigoResultado < 0) {
					try {
						CacheModel cacheDelete = CacheModel.getCacheModel (rootObject.mensaje.operationType, int.Parse (Scripts.DataModels.Session.telefono));
						if (cacheDelete != null) {
							cacheDelete.delete ();
						}
					} catch (Exception) {
					}

					if (rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim ().Length > 0) {
					}
				} else {
					// The callback runs only when the message isn't meant to be shown: mostrar "1"
					// with a non-blank descripcion suppresses it, while "1" with an empty
					// descripcion still calls it.
					if (rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim ().Length > 0) {
					} else if (callback != null) {
						callback ();
					}
				}
			}

			// Only a non-blank token replaces the session token.
			if (rootObject != null && rootObject.token != null && rootObject.token.Trim ().Length > 0) {
				Session.token = rootObject.token;
			}

			// The session-expired code starts logout, but not while any MyMessageBox is present in
			// the scene.
			if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals (CODIGO_RESULTADO_SESSION_EXPIRADA) && UnityEngine.Object.FindObjectOfType (typeof(MyMessageBox)) == null) {
				Coroutiner.StartCoroutine (global::Bootstrap.Script.logout ());
			}
		}



		public void init<T> ()
		{
			var doRequestOp = true;
			// Logs the URL before the cache check, so it is written even on a cache hit.
			if(servidores!=null){MyHelpers.WriteLog (servidores [servidorActual].direccion + uri);}
			// Only cacheable reads the cache; forceSaveCache only saves the reply below.
			if (cacheable) {
				//intentar traer de cache
				try {
					
					int cacheMaxTime = ConfiguracionCacheModel.getMaxTime (GetType());
					
					object cacheResponse = CacheModel.getCache<T> (this.operationType, int.Parse (Scripts.DataModels.Session.telefono), cacheMaxTime);


					if (cacheResponse != null) {
						rootObject = cacheResponse;
						doRequestOp = false;
					}
				} catch (System.Exception) {
					

				}
			}



			if (doRequestOp) {
				if (!global::Bootstrap.Script.offline) {
					webClient = new WWW (servidores [servidorActual].direccion + uri);
					Coroutiner.StartCoroutine (waitRequestOperacion<T> (webClient));
				} else {
					Coroutiner.StartCoroutine (waitRequestOperacion<T> (null));
				}
			} else {
				
				// On a cache hit rootObject is already set; cachedResponse defers the callback by
				// a frame, and nothing is saved again.
				Coroutiner.StartCoroutine (cachedResponse ());
			}
		}

		private IEnumerator cachedResponse ()
		{
			yield return true;
			webRequestParsedCallback ();
		}

		/// <summary>
		/// Cuello de botella para los servicios
		/// </summary>
		/// <param name="www">objeto que encapsula la respuesta del servidor</param>
		/// <typeparam name="T">devuelve el objeto respuesta generico</typeparam>
		private IEnumerator waitRequestOperacion<T> (WWW www)
		{
			yield return www;



		

			string result = string.Empty;




			if (!this.exito) {				
				if (global::Bootstrap.Script.offline) {
					result = offline_json;
					result = MyHelpers.DecodeFromUtf8 (result);
					exito = true;
				} else if (www.responseHeaders.ContainsKey ("STATUS") && www.responseHeaders ["STATUS"].Contains (System.Net.HttpStatusCode.OK.ToString ()) || string.IsNullOrEmpty (www.error)) {

					if (www.isDone) {
						result = www.text;
						this.exito = true;

					}

				} else if (this.conReintentos) {

					this.servidorActual++;

					if (this.servidorActual > this.servidores.Count - 1) {
						this.servidorActual = 0;
					}

					this.numReintento += 1;

					if (this.numReintento <= global::Bootstrap.Script.maxReintentosOperacion) {
						webClient = new WWW (servidores [this.servidorActual].direccion + uri);

						// The retry runs as its own coroutine. This one continues with exito false
						// and numReintento within the limit, so neither final branch fires and
						// only the newest run calls back.
						Coroutiner.StartCoroutine (this.waitRequestOperacion<T> (webClient));
					}

				} else {
					// Without retries, the count is pushed past the limit so the callback still
					// runs with exito false.
					this.numReintento = global::Bootstrap.Script.maxReintentosOperacion + 1;
					this.exito = false;
				}	

			}


			if (exito) {

				MyHelpers.WriteLog (result);

				try {
					// A parse failure gives a null rootObject while exito stays true.
					this.rootObject = LitJson.JsonMapper.ToObject<T> (result);
				} catch (Exception) {
					this.rootObject = null;
				}

				if (cacheable || forceSaveCache) {
					//SAVE CACHE
					try {
						CacheModel cache = new CacheModel {
							operationType = (int)Convert.ChangeType (operationType, typeof(int)),
							phoneNumber = int.Parse (Scripts.DataModels.Session.telefono),
							time = DateTime.Now
						};

						//esta llamada puede recurrir a dontinsert
						cache.insertOrUpdate (rootObject);

					} catch (Exception) {
					}
				}
				this.webRequestParsedCallback ();
			} else if (numReintento > global::Bootstrap.Script.maxReintentosOperacion) {
				this.webRequestParsedCallback ();
			}
		}

		public void Dispose ()
		{
			if (webClient != null) {
				webClient.Dispose ();
			}
		}

		//ONLY IF YOU NEED TO "PARSE" SOMETHING
		public abstract void webRequestParsedCallback ();

	}
}
