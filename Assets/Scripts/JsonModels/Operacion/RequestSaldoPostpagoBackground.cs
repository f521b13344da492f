/*
 * Runs the same balance query through RequestOperacionBackground and parses into
 * RequestSaldoPostpago.RootObject, so both variants share one reply model.
 * webRequestParsedCallback forwards token and status to genericHandler without an operation type,
 * or forwards nulls when the reply or mensaje is missing. It then clears the callback.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;

namespace Scripts.JsonModels.Operacion
{
	public class RequestSaldoPostpagoBackground:RequestOperacionBackground
	{
		public RequestSaldoPostpagoBackground(string uri, Action callback, string loadingLabel = null)
			: base (uri, callback, loadingLabel)
		{
			conReintentos = true;
			// This base's init takes no argument, unlike the init<RootObject>(null) call on
			// RequestOperacion.
			init<RequestSaldoPostpago.RootObject>();
		}

		public override void webRequestParsedCallback ()
		{
			RequestSaldoPostpago.RootObject rootObjectCasted = (RequestSaldoPostpago.RootObject)rootObject;
			if(rootObjectCasted != null && rootObjectCasted.mensaje != null)
			{
				// Uses the four-argument constructor, so no operation type is attached, unlike
				// RequestSaldoPostpago.
				genericHandler(new GenericRootObject(rootObjectCasted.token, rootObjectCasted.mensaje.codResultado, rootObjectCasted.mensaje.mostrar, rootObjectCasted.mensaje.descripcion), callback);
			}
			else
			{
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}
			callback = null;
		}

	}
}
