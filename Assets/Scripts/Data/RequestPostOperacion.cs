/*
 * Sends a POST request with a raw UTF-8 body, JSON by default, from a coroutine and passes the
 * parsed response to a subclass's webRequestParsedCallback. A subclass constructs the request and
 * then calls init<T>, which opens the first request and a loading dialog. waitRequestOperacion
 * then parses the result, retries on the next server, or gives up. Without custom headers every
 * request goes to the current server's direccion followed by uri; with custom headers uri is used
 * as the full address. genericHandler shows a response's message, keeps its token and logs out
 * when the session has expired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using LitJson;
using Scripts.MyLibs;
namespace Scripts.Data
{
	public abstract class RequestPostOperacion : IDisposable 
	{
		/// <summary>
		/// Failed attempts so far, shared through the instance with every chained retry coroutine.
		/// </summary>
		private int numReintento = 0;
		protected int servidorActual = 0;
		private WWW webClient;
		private Scripts.Controls.MyMessageBox dialogo;
		private Dictionary<string, string> headers;
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		private string _offline_json = string.Empty;
		private bool _conReintentos = true;
		private string _loadingLabel = string.Empty;

		public const int tipoOperacion = 0;

		public const string CODIGO_RESULTADO_SESSION_EXPIRADA = "-1107";

		protected RequestPostOperacion() {}

		/// <summary>
		/// postData must not be null, because it is converted to UTF-8 bytes here; the request
		/// itself starts only in init&lt;T&gt;.
		/// </summary>
		protected RequestPostOperacion(string uri, Action callback, string postData, string loading = "Cargando") 
		{
			this.uri = uri;
			this.callback = callback;

			MyHelpers.WriteLog(postData);

			this.postDataBytes = System.Text.Encoding.UTF8.GetBytes(postData.ToCharArray());
			this.loadingLabel = loading;
			servidores = DataModels.ServidoresModel.traerServidorTipo (tipoOperacion);
			servidorActual = 0;
		}

		public object rootObject{ get; set; }
		public Action callback{ get; set; }
		public string uri{ get; set; }
		public string offline_json{ 
			get{ return _offline_json;}
			set{ _offline_json = value;}
		}
		public List<DataModels.ServidoresModel> servidores{ get; set; }
		public bool exito{ get; set; }
		public bool conReintentos {
			get{ return _conReintentos;}
			set{ _conReintentos = value;}
		}
		public string loadingLabel{
			get{ return _loadingLabel;}
			set{ _loadingLabel = value;}
		}
		public byte[] postDataBytes{ get; set; }

		/// <summary>
		/// A negative result code only shows an error box. A zero or positive code runs callback,
		/// either immediately or after the user dismisses the server's message when mostrar is "1".
		/// A missing mensaje or code shows the "errorResp" label instead.
		/// </summary>
		public void genericHandler(GenericRootObject rootObject, Action callback) {
			Scripts.Controls.MyMessageBox msgBox = null;
			if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null) {
				int cod_res;
				try{
					// A non-numeric code parses to 0 and is therefore handled as a success.
					int.TryParse(rootObject.mensaje.codResultado, out cod_res);
				} catch (Exception) {
					cod_res = int.Parse(MyHelpers.codResultadoDefault);
				}
				if(cod_res < 0){
					if (rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim().Length > 0) {
						msgBox = Scripts.Controls.MyMessageBox.Notification (rootObject.mensaje.descripcion + " MSJ: " + cod_res, "Aceptar", "Cybeno", null);
					} else {
						msgBox = Scripts.Controls.MyMessageBox.Notification (new DataModels.EtiquetasModel (DataModels.CodPantalla.errores, "errorDef").valor + " MSJ: " + rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
					}
				} else {
					if (rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim().Length > 0) {
						msgBox = Scripts.Controls.MyMessageBox.Notification (rootObject.mensaje.descripcion, "Aceptar", "Cybeno", null);
						msgBox.Callback += (response) => { 
							msgBox.destroy();
							if (callback != null)
								callback.Invoke();
						};
					} else {
						if (callback != null)
							callback.Invoke();
					}
				}
			} else {
				Controls.MyMessageBox.Notification (new Scripts.DataModels.EtiquetasModel (DataModels.CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
			}
			// The token is saved even when the result code is an error.
			if (rootObject != null && rootObject.token != null && rootObject.token.Trim ().Length > 0) {
				DataModels.Session.token = rootObject.token;
			}

			// Code "-1107" marks an expired session and starts the logout coroutine.
			if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals (CODIGO_RESULTADO_SESSION_EXPIRADA)) {
				Coroutiner.StartCoroutine (global::Bootstrap.Script.logout ());
			}
		}

		public class GenericMensaje {
			public GenericMensaje(){}

			public string codResultado{ get; set;}
			public string mostrar{ get; set;}
			public string descripcion{ get; set;}
		}

		/// <summary>
		/// Builds a response by hand to pass to genericHandler.
		/// </summary>
		public class GenericRootObject {
			public GenericRootObject(string token, string codResultado, string mostrar, string descripccion){
				this.token = token;
				GenericMensaje genericMensaje = new GenericMensaje ();
				genericMensaje.codResultado = codResultado;
				genericMensaje.mostrar = mostrar;
				genericMensaje.descripcion = descripccion;
				this.mensaje = genericMensaje;
			}
			public GenericMensaje mensaje{ get;set;}
			public string token{ get; set;}
		}

		/// <summary>
		/// Headers are rebuilt on each call. Without headersMC, only Content-Type: application/json
		/// is sent and the address is built from servidores. With headersMC, those headers replace
		/// the default entirely, so no Content-Type is added for them.
		/// </summary>
		public void init<T>(Dictionary<string, string> headersMC = null) {
			this.headers = new Dictionary<string, string>();
			if (headersMC == null) {
				this.headers.Add ("Content-Type", "application/json");
			} else {
				foreach(KeyValuePair<string, string> header in headersMC) {
					this.headers.Add(header.Key, header.Value);
				}
			}
			// With headersMC null, servidores must hold an entry at servidorActual, since it is
			// indexed below without a check.
			if (servidores != null) {
				if(headersMC == null) {
					MyHelpers.WriteLog(servidores [servidorActual].direccion + uri);
				} else {
					MyHelpers.WriteLog(uri);
				}
			}
			if (!global::Bootstrap.Script.offline) {
				this.dialogo = Scripts.Controls.MyMessageBox.Loading (loadingLabel, null, null, "Cybeno", false);
				if (headersMC == null) {
					webClient = new WWW(servidores [servidorActual].direccion + uri, postDataBytes, this.headers);
				} else {
					webClient = new WWW(uri, postDataBytes, this.headers);
				}
				// Wait for download to complete
				Coroutiner.StartCoroutine (waitRequestOperacion<T>(webClient, headersMC));
			} else {
				this.dialogo = Scripts.Controls.MyMessageBox.Loading (loadingLabel, null, null, "Cybeno", false);
				Coroutiner.StartCoroutine (waitRequestOperacion<T>(null, headersMC));
			}
		}
		IEnumerator waitRequestOperacion<T>(WWW www, Dictionary<string, string> headersMC = null) {
			// Suspends until the request finishes; in offline mode www is null and this waits one
			// frame.
			yield return www;
			string result = string.Empty;
			if (!exito) {
				if (global::Bootstrap.Script.offline) {
					result = offline_json;
					result = MyHelpers.DecodeFromUtf8(result);
					exito = true;
				} else if (www.responseHeaders.ContainsKey ("STATUS") && www.responseHeaders ["STATUS"].Contains (HttpStatusCode.OK.ToString ()) || string.IsNullOrEmpty (www.error)) {
					if (www.isDone) {
						result = www.text;
						exito = true;
					}
				} else if(conReintentos) {
					// Rotation wraps: with three servers and servidorActual at 2, the next retry
					// goes to server 0.
					servidorActual++;
					if (servidorActual > servidores.Count-1)
						servidorActual = 0;
					numReintento++;
					// A new request starts only while numReintento is at most the maximum; past
					// it, this run falls through to the give-up branch below.
					if (numReintento <= global::Bootstrap.Script.maxReintentosOperacion) {
						string reintentoLabel = new DataModels.EtiquetasModel (DataModels.CodPantalla.barraNavegacion, "reintento").valor;
						reintentoLabel = reintentoLabel.Replace ("@valor", numReintento + "/" + global::Bootstrap.Script.maxReintentosOperacion);
						dialogo.Text = reintentoLabel;
						if (headersMC == null) {
							// Retries reuse postDataBytes and this.headers, so each attempt sends
							// the same body and headers.
							webClient = new WWW (servidores [servidorActual].direccion + uri, postDataBytes, this.headers);
						} else {
							webClient = new WWW (uri, postDataBytes, this.headers);
						}
						// Wait for download again to complete
						Coroutiner.StartCoroutine (waitRequestOperacion<T>(webClient, headersMC));
					}
				} else {
					// With retries disabled, pushing numReintento past the maximum makes the first
					// failure end the request.
					numReintento = global::Bootstrap.Script.maxReintentosOperacion + 1;
					exito = false; 
				}
			}

			if (exito) {
				MyHelpers.WriteLog (result);
				this.dialogo.destroy();

				// Any exception during mapping leaves rootObject null, and
				// webRequestParsedCallback still runs.
				try{
					this.rootObject = global::LitJson.JsonMapper.ToObject<T>(result);
				} catch (Exception) {
					this.rootObject = null;
				}

				this.webRequestParsedCallback();

			} else if (numReintento > global::Bootstrap.Script.maxReintentosOperacion) {
				// A failure that started a retry reaches neither branch and leaves the dialog to
				// the next coroutine. Only the final failure closes it and calls
				// webRequestParsedCallback without a new rootObject.
				this.dialogo.destroy();
				this.webRequestParsedCallback();
			}
		}

		public abstract void webRequestParsedCallback ();

		/// <summary>
		/// Releases only the latest WWW created by init or by a retry.
		/// </summary>
		public void Dispose() {
			if (webClient != null)
				webClient.Dispose();
		}
	}
}
