/*
 * Background variant of the prepaid balance query. Besides the usual status handoff, it normalizes
 * saldoTotal and decides when to invoke the callback directly. A reply with mensaje and saldoTotal
 * goes to genericHandler, and a negative numeric codResultado also triggers a direct callback. A
 * reply without saldoTotal sets rootObject to null and calls the callback without genericHandler.
 * A reply without mensaje also gets only the direct call.
 */
using System;
using UnityEngine;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;

namespace Scripts.JsonModels.Operacion
{
	public class RequestSaldoPrepagoBackground:RequestOperacionBackground
	{
		public RequestSaldoPrepagoBackground(string uri, Action callback, string loadingLabel = null)
			: base (uri, callback, loadingLabel)
		{
			conReintentos = true;
			init<RequestSaldoPrepago.RootObject>();
		}

		public override void webRequestParsedCallback ()
		{
			// as yields null for a missing or differently typed result, which then falls to the
			// direct-callback branch.
			RequestSaldoPrepago.RootObject rootObjectCasted = rootObject as RequestSaldoPrepago.RootObject;
			if(rootObjectCasted != null && rootObjectCasted.mensaje!=null)
			{
				if (rootObjectCasted != null && rootObjectCasted.saldoTotal!=null)
				{
					float saldoFloat;
					string replaceSaldoTotal = MyHelpers.obtenerNumeroRegExp(rootObjectCasted.saldoTotal);
					// TryParse's result is ignored; on failure saldoFloat is 0, so unreadable text
					// is treated like a zero balance below.
					Single.TryParse(replaceSaldoTotal, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out saldoFloat);
					// The rewrite happens only when the value read as 0 and the raw text lacks
					// "0.00", so a literal "0.00" is kept as sent.
					if (saldoFloat == 0 && !(rootObjectCasted.saldoTotal).Contains("0.00"))
					{
						// A trimmed value shorter than two characters, say "X", becomes "X "
						// followed by the helper's output; anything longer is replaced by that
						// output alone.
						if(rootObjectCasted.saldoTotal!=null && rootObjectCasted.saldoTotal.Trim().Length<2)
						{
							rootObjectCasted.saldoTotal = rootObjectCasted.saldoTotal.Trim()+ " "+ replaceSaldoTotal;
						}
						else
						{
							rootObjectCasted.saldoTotal = replaceSaldoTotal;
						}

					}
					
					genericHandler(new GenericRootObject(rootObjectCasted.token,rootObjectCasted.mensaje.codResultado,rootObjectCasted.mensaje.mostrar,rootObjectCasted.mensaje.descripcion), callback);
					int codOperationResutl;
					// A negative code such as "-1" also invokes the callback directly after
					// genericHandler. A non-numeric code fails TryParse and skips this call.
					if(Int32.TryParse(rootObjectCasted.mensaje.codResultado, out codOperationResutl))
					{
						if(codOperationResutl < 0 && callback!=null)
						callback();
					}
				}
				else
				{			
					// rootObject is cleared so readers find no result, and genericHandler is
					// skipped entirely.
					rootObject = null;
					if(callback!=null)
					callback();
				}
			}
			else
			{
				if(callback!=null)
				callback();
			}
			callback=null;
		}

	}
}
