/*
 * Downloads a URL in a coroutine that the constructor starts. On success it saves the bytes under
 * a new random name in a folder of the persistent data path and passes the saved path, relative to
 * that root, to a callback.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using UnityEngine;

namespace Scripts.Data
{
	public class RequestSaveImageFromURL : IDisposable
	{
		private WWW webClient;
		private readonly string url;
		/// <summary>
		/// Only the extension of path is used, to name the saved file.
		/// </summary>
		private readonly string path;
		private readonly string directory;
		private readonly Action<string> callback;
		public RequestSaveImageFromURL(String url, string directory, string path, object refObject, Action<string> callback) 
		{
			this.url = url;
			this.directory = directory;
			this.path = path;
			this.refObject = refObject;
			this.callback = callback;
			init();
		}

		public object refObject{ get; set; }

		public void init() {
			webClient = new WWW(this.url);

			Coroutiner.StartCoroutine (waitRequest(webClient));
		}

		IEnumerator waitRequest(WWW www) {
			yield return www;
			
			// On failure nothing is written and callback is never invoked.
			if (webClient.responseHeaders.ContainsKey ("STATUS") && webClient.responseHeaders ["STATUS"].Contains (HttpStatusCode.OK.ToString ()) || string.IsNullOrEmpty (webClient.error)) {
				byte[] bytes = webClient.bytes;
				if (!Directory.Exists(global::UnityEngine.Application.persistentDataPath + "/" + directory))
					Directory.CreateDirectory(global::UnityEngine.Application.persistentDataPath  + "/" + directory);
				// GetRandomFileName already includes a random extension, so for a path ending in
				// ".png" the name looks like "k3j2h1g0.q9w.png".
				var newFileName = Path.GetFileName(Path.GetRandomFileName())+Path.GetExtension(path);
				File.WriteAllBytes(global::UnityEngine.Application.persistentDataPath + "/" + directory + "/" + newFileName, bytes);

				// The path handed over starts with "/" and omits persistentDataPath, e.g.
				// "/icons/k3j2h1g0.q9w.png" for directory "icons".
				if (callback != null)
					callback.Invoke("/" + directory + "/" + newFileName);

			}
		}

		public void Dispose() {
			if (webClient != null)
				webClient.Dispose();
		}
	}
}
