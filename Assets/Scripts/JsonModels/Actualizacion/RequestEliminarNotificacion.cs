/*
 * Maps the reply to a notification-delete request onto a GenericRootObject and passes it, with the
 * caller's callback, to the inherited genericHandler.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestEliminarNotificacion : RequestActualizacion
	{
		public RequestEliminarNotificacion(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
		{
			init<RootObject>();
		}

		/// <summary>
		/// cod_error is passed through as text, and the third argument is "0" only for cod_error 0,
		/// so -3 gives ("-3", "1"). estado is not consulted, and a null reply sends four nulls.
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
