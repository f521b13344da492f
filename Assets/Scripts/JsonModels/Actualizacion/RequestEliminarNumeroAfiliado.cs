/*
 * Maps the reply to a request that removes an affiliated number onto a GenericRootObject and
 * passes it, with the caller's callback, to genericHandler. init receives the nested RootObject,
 * so the cast in webRequestParsedCallback matches.
 */
using System;

using Scripts.Data;
using Scripts.Controls;
using UnityEngine;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestEliminarNumeroAfiliado : RequestActualizacion
    {
		public RequestEliminarNumeroAfiliado(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
		{
			init<RootObject>();
		}

		/// <summary>
		/// Only cod_error decides the outcome: 0 gives ("0", "0"), and any other value gives its
		/// own text with "1". A null reply passes four nulls.
		/// </summary>
		public override void webRequestParsedCallback()
		{
			RootObject jRootObject = (RootObject)this.rootObject;
			if (jRootObject != null)
			{
				this.genericHandler(new GenericRootObject(null, jRootObject.cod_error.ToString(), jRootObject.cod_error == 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
			}
			else
			{
				this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
			}
			this.callback = null;
		}

		public override void startUpdate()
		{
			throw new NotImplementedException();
		}

		public class RootObject
		{
			public RootObject()
			{
			}

			public int cod_error { get; set; }
			public int registros { get; set; }
			public string estado { get; set; }
			public string descripcionError { get; set; }
			public string fecha { get; set; }
		}
	}
}
