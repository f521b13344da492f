/*
 * Looks up the serving operator for a line through a form POST, with retries on and the headersMC
 * dictionary passed to init. The parsed RootObject holds ttl, subscriber_id, error, description
 * and a Response. The Response's apis.operatorid.link list gives href and rel pairs.
 * webRequestParsedCallback only invokes the callback and never calls genericHandler.
 */
using Scripts.Data;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
	public class RequestDiscoveryMSISDN : RequestPostFormOperacion
	{
		public RequestDiscoveryMSISDN(string uri,System.Action callback,Dictionary<string,string> postData, string loadingLabel, Dictionary<string,string> headersMC) : base(uri,callback,postData,loadingLabel){
			conReintentos =true;
			init<RootObject>(headersMC);
		}
		
		override
		public void webRequestParsedCallback(){
			// The null check keeps this from failing when no callback was given or it was already
			// cleared.
			if (callback != null)
				callback();
			callback = null;
		}

		public class Link {

			public string href { get; set; }
			public string rel { get; set; }
		}

		public class Operatorid {

			public System.Collections.Generic.List<Link> link { get; set; }
		}

		public class Apis {

			public Operatorid operatorid { get; set; }
		}

		public class Response {

			public Apis apis { get; set; }
			public string currency { get; set; }
			public string country { get; set; }
			public string client_id { get; set; }
			public string serving_operator { get; set; }
			public string client_secret { get; set; }
			public string client_name { get; set; }
		}

		public class RootObject {

			public int ttl { get; set; }
			public string subscriber_id { get; set; }
			public Response response { get; set; }
			public string error { get; set; }
			public string description { get; set; }
		}

		/// <summary>
		/// A separate shape holding Redirect_URL and MSISDN; nothing in this file parses into it.
		/// </summary>
		public class RootObjectPost {

			public string Redirect_URL { get; set; }
			public string MSISDN { get; set; }
		}
	}
}
