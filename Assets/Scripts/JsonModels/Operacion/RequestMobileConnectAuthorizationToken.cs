/*
 * Exchanges an authorization code for tokens through a form POST, with retries on and the
 * headersMC headers. The reply parses into RootObject, which holds access, refresh and id tokens
 * and expires_in. webRequestParsedCallback only invokes the callback, once.
 */
using Scripts.Data;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
	public class RequestMobileConnectAuthorizationToken: RequestPostFormOperacion
	{
		public RequestMobileConnectAuthorizationToken(string uri,System.Action callback,Dictionary<string, string> postData, string loadingLabel, Dictionary<string,string> headersMC) : base(uri,callback,postData,loadingLabel)
		{
			conReintentos =true;
			init<RootObject>(headersMC);
		}
		
		override 
		public void webRequestParsedCallback(){
			if (callback != null)
				callback();
			callback = null;
		}
		
		public class RootObject
		{
			public string access_token { get; set; }
			public string token_type { get; set; }
			public string refresh_token { get; set; }
			/// <summary>
			/// An integer lifetime; in OAuth 2.0 token replies it counts seconds.
			/// </summary>
			public int expires_in { get; set; }
			public string id_token { get; set; }
		}
		
		public class PostRootObject
		{
			public string Authorizationcode { get; set; }
			public string grant_type { get; set; }
			public string redirect_uri { get; set; }
		}
	}
}
