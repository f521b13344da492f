/*
 * Sends a form-encoded POST request from a coroutine, shows a loading dialog while it waits, and
 * hands the parsed JSON to a subclass through webRequestParsedCallback. A subclass builds the
 * request with the constructor and then calls init<T>, which opens the request and starts
 * waitRequestOperacion. That coroutine then parses the response into rootObject, retries against
 * the next entry in servidores, or gives up and still calls the callback. In offline mode no
 * request is made and offline_json is parsed instead. genericHandler is a separate step a subclass
 * can run on a parsed response: it shows the response's message, saves the session token and logs
 * out when the session has expired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using Scripts.MyLibs;


namespace Scripts.Data
{
	public abstract class RequestPostFormOperacion : IDisposable 
	{
		/// <summary>
		/// Counts failed attempts across the chained retry coroutines; it is compared with
		/// Bootstrap.Script.maxReintentosOperacion to choose between retrying and giving up.
		/// </summary>
		private int numReintento = 0;
		/// <summary>
		/// Index into servidores of the server for the next retry; it wraps back to 0 after the
		/// last entry.
		/// </summary>
		protected int servidorActual = 0;
		private WWW webClient;
		/// <summary>
		/// Built once in the constructor; init reads its encoded data, so every field must be added
		/// before init runs.
		/// </summary>
		private readonly WWWForm form;
		private Scripts.Controls.MyMessageBox dialogo;
		private Dictionary<string, string> headers;
		private bool _conReintentos = true;
		private string _loadingLabel = string.Empty;

		public const int tipoOperacion = 0;

		public const string CODIGO_RESULTADO_SESSION_EXPIRADA = "-1107";

		public RequestPostFormOperacion() {}

		/// <summary>
		/// Each postData pair becomes a form field, and the server list comes from ServidoresModel
		/// for tipoOperacion; nothing is sent until init&lt;T&gt; is called.
		/// </summary>
		public RequestPostFormOperacion(string uri, Action callback, Dictionary<string, string> postData, string loading = "Cargando") 
		{
			MyHelpers.WriteLog("RequestPostFormOperacion");
			this.uri = uri;
			this.callback = callback;
			this.form = new WWWForm ();
			MyHelpers.WriteLog (this.uri);
            foreach (KeyValuePair<string, string> variable in postData)
            {
                form.AddField(variable.Key, variable.Value);
            }
			this.loadingLabel = loading;
			servidores = DataModels.ServidoresModel.traerServidorTipo (tipoOperacion);
			servidorActual = 0;
		}

		public object rootObject{get;set;}
		public Action callback{get;set;}
		public string uri{get;set;}
		public string offline_json{get;set;}
		public List<DataModels.ServidoresModel> servidores{get;set;}
		/// <summary>
		/// Shared by all retry coroutines of this instance and never reset by init, so once true a
		/// later run of waitRequestOperacion skips the request handling and goes straight to
		/// parsing.
		/// </summary>
		public bool exito{get;set;}
		public bool conReintentos {
			get{ return _conReintentos;}
			set{_conReintentos = value;}
		}
		public string loadingLabel{
			get{ return _loadingLabel;}
			set{_loadingLabel = value;}
		}
		public byte[] postDataBytes{ get; set; }

		/// <summary>
		/// A negative code shows an error box and does not run callback; the box uses the server's
		/// description when mostrar is "1" and the description is non-blank, otherwise the
		/// "errorDef" label. A zero or positive code runs callback, either right away or, when a
		/// description is shown, only after the user dismisses the box. A response without mensaje
		/// or code shows the "errorResp" label.
		/// </summary>
		public void genericHandler(GenericRootObject rootObject, Action callback) {
			Scripts.Controls.MyMessageBox msgBox = null;
			if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null) {
				int cod_res;
				try{
					// TryParse leaves cod_res at 0 for a non-numeric code, so such a code is
					// handled as a success.
					int.TryParse(rootObject.mensaje.codResultado, out cod_res);
				} catch (Exception) {
					cod_res = int.Parse(MyHelpers.codResultadoDefault);
				}
				if(cod_res < 0){
					if (rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim ().Length > 0) {
						msgBox = Scripts.Controls.MyMessageBox.Notification (rootObject.mensaje.descripcion + " MSJ: " + cod_res, "Aceptar", "Cybeno", null);
					} else {
							msgBox = Scripts.Controls.MyMessageBox.Notification (new DataModels.EtiquetasModel (DataModels.CodPantalla.errores, "errorDef").valor + " MSJ: " + rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
					}
				} else {
					if (rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null && rootObject.mensaje.descripcion.Trim().Length > 0) {
						msgBox = Scripts.Controls.MyMessageBox.Notification (rootObject.mensaje.descripcion, "Aceptar", "Cybeno", null);
						// The box is destroyed before callback runs.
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
				Controls.MyMessageBox.Notification (new DataModels.EtiquetasModel (DataModels.CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
			}

			// The token and expiry checks run whatever the result code, so a token that comes with
			// an error response is still stored.
			if (rootObject != null && rootObject.token != null && rootObject.token.Trim ().Length > 0) {
				DataModels.Session.token = rootObject.token;
			}

			// Code "-1107" starts the logout coroutine after any message box above has been shown.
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
		/// Lets callers build a response by hand, for example to pass genericHandler a fixed code
		/// and message.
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
		/// headersMC is sent unchanged as the request headers, and the first request goes to uri
		/// with no server prefix. Both branches open the loading dialog, which the coroutine closes
		/// when it ends.
		/// </summary>
		public void init<T>(Dictionary<string, string> headersMC = null) {

			MyHelpers.WriteLog ("init");

			if (!global::Bootstrap.Script.offline) {

				this.dialogo = Scripts.Controls.MyMessageBox.Loading (loadingLabel, null, null, "Cybeno", false);
				headers = headersMC;

				// The encoded body is kept in postDataBytes so that retries resend the same bytes.
				postDataBytes = form.data;
				webClient = new WWW(uri, postDataBytes, headers);
				if (headersMC != null) {
					foreach(KeyValuePair<string, string> item in headersMC)
					{
						MyHelpers.WriteLog (item.Key + ":" + item.Value);
					}
				}
				// Wait for download to complete
				Coroutiner.StartCoroutine (waitRequestOperacion<T>(webClient, headersMC));
			} else {
				this.dialogo = Scripts.Controls.MyMessageBox.Loading (loadingLabel, null, null, "Cybeno", false);
				// With a null request the coroutine's yield waits a single frame and then reads
				// offline_json.
				Coroutiner.StartCoroutine (waitRequestOperacion<T>(null, headersMC));
			}
		}

		/// <summary>
		/// The first yield suspends until the WWW request finishes.
		/// </summary>
		IEnumerator waitRequestOperacion<T>(WWW www, Dictionary<string, string> headersMC = null) {
			yield return www;

			string result = string.Empty;
			if (www != null) {
				MyHelpers.WriteLog (www.error);
				MyHelpers.WriteLog (www.text);
			}
			if (!exito) {
				if (global::Bootstrap.Script.offline) {
					result = offline_json != null ? offline_json : string.Empty;
					result = MyHelpers.DecodeFromUtf8(result);
					// Operator precedence makes this (STATUS contains "OK") || (no error), so a
					// response with an empty error string counts as a success even without the
					// header.
					exito = true;
				} else if (www.responseHeaders.ContainsKey ("STATUS") && www.responseHeaders ["STATUS"].Contains (HttpStatusCode.OK.ToString ()) || string.IsNullOrEmpty (www.error)) {
					if (www.isDone) {
						result = www.text;
						exito = true;
					}
				} else if(conReintentos) { 
					servidorActual++;
					if (servidorActual > servidores.Count-1)
						servidorActual = 0;
					numReintento++;

					if (numReintento <= global::Bootstrap.Script.maxReintentosOperacion) {
						string reintentoLabel = new DataModels.EtiquetasModel (DataModels.CodPantalla.barraNavegacion, "reintento").valor;
						reintentoLabel = reintentoLabel.Replace ("@valor", numReintento + "/" + global::Bootstrap.Script.maxReintentosOperacion);
						// The label's "@valor" placeholder becomes the attempt and the maximum,
						// e.g. "2/3".
						dialogo.Text = reintentoLabel;
						if (headersMC == null) {
							foreach(KeyValuePair<string, string> header in headersMC) {
								MyHelpers.WriteLog(header.Key + ": " + header.Value);
							}
							webClient = new WWW (servidores [servidorActual].direccion + uri, postDataBytes, headers);
						} else {
							webClient = new WWW (uri, postDataBytes, headers);
						}
						// Wait for download again to complete
						Coroutiner.StartCoroutine (waitRequestOperacion<T>(webClient, headersMC));
					}
				}  else {
					// With retries off, pushing numReintento past the maximum makes the block
					// below close the dialog and call webRequestParsedCallback on the first
					// failure.
					numReintento = global::Bootstrap.Script.maxReintentosOperacion + 1;
					exito = false; 
				}
			}

			// On success the dialog is closed and the text is mapped to T; a parse failure leaves
			// rootObject null, so subclasses have to handle null.
			if (exito) {
				MyHelpers.WriteLog (result);
				this.dialogo.destroy();

				try{
					this.rootObject = global::LitJson.JsonMapper.ToObject<T>(result);
                }
                catch (System.ApplicationException)
                {
                    this.rootObject = null;
                }

				this.webRequestParsedCallback();

			} else if (numReintento > global::Bootstrap.Script.maxReintentosOperacion) {
				// A failure that started a retry reaches neither branch and leaves the dialog to
				// the new coroutine. Only the final failure closes it and calls
				// webRequestParsedCallback, with rootObject left as it was.
				this.dialogo.destroy();
				this.webRequestParsedCallback();
			}
		}

		public abstract void webRequestParsedCallback ();

		/// <summary>
		/// Only the most recent WWW is kept, so this releases that one.
		/// </summary>
		public void Dispose() {
			if (webClient != null)
				webClient.Dispose();
		}
	}
}
