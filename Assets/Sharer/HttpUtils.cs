using System;
using System.Collections.Generic;

namespace Sharer
{
	/// <summary>
	/// Utility class containing HTTP-related code.
	/// </summary>
	public static class HttpUtils
	{
		/// <summary>
		/// Parses the query string.
		/// </summary>
		/// <returns>Dicitionary of the parameters of the query string.</returns>
		/// <param name="s">Query string.</param>
		public static Dictionary<string, string> ParseQueryString( string s ) { 
			var dict = new Dictionary<string, string>();

            try {
                var uri = new Uri(s);
                // Only the fragment is parsed, not the query, and '#' becomes '&'. A pair without
                // exactly one '=' maps to an empty value. A duplicate key throws and is logged,
                // and the entries collected so far are returned.
                string html = uri.Fragment.Replace("#", "&");
				foreach( var pair in System.Text.RegularExpressions.Regex.Split(html, "&") ) {
					var kv = System.Text.RegularExpressions.Regex.Split(pair, "=");

                    if(kv.Length == 2)
						dict.Add( kv[0], kv[1] );
                    else
                        dict.Add(kv[0], string.Empty);
                }
			} catch (Exception e) {
                UnityEngine.Debug.Log(e);
			}

			return dict;
		}
	}
}
