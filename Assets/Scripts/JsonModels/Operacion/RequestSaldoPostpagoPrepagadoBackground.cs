/*
 * Runs the prepaid-postpaid balance query through RequestOperacionBackground and parses into
 * RequestSaldoPostpagoPrepagado.RootObject, sharing that model. webRequestParsedCallback forwards
 * token and status to genericHandler, or all nulls when the reply or mensaje is missing, and then
 * clears the callback.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
	public class RequestSaldoPostpagoPrepagadoBackground:RequestOperacionBackground
	{
		public RequestSaldoPostpagoPrepagadoBackground(string uri, Action callback, string loadingLabel = null)
			: base (uri, callback, loadingLabel)
		{
			conReintentos = true;
			// The no-argument init of the background base, with the reply type borrowed from the
			// foreground class.
			init<RequestSaldoPostpagoPrepagado.RootObject>();
		}
		
		public override void webRequestParsedCallback ()
		{
			RequestSaldoPostpagoPrepagado.RootObject rootObjectCasted = (RequestSaldoPostpagoPrepagado.RootObject)rootObject;
			// The explicit cast throws if rootObject holds some other type; it yields null only if
			// rootObject itself is null.
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null,null,null,null), callback);
			}
			callback=null;
		}
	}
}
