/*
 * Reports the result of an app-rating request to genericHandler as a GenericRootObject built from
 * the parsed reply.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestEvaluarApp : RequestActualizacion
	{
		public RequestEvaluarApp(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
		{
			init<RootObject>();
		}

		/// <summary>
		/// Unlike the handlers that read cod_error, this reply's code field is codResultado. It is
		/// sent as text, with "0" as the third argument only when it equals 0, so 2 gives ("2",
		/// "1"). A null reply gives four nulls.
		/// </summary>
		public override void webRequestParsedCallback()
		{
			RootObject jRootObject = (RootObject)this.rootObject;
			if (jRootObject != null)
			{

				this.genericHandler(new GenericRootObject(null, jRootObject.codResultado.ToString(), jRootObject.codResultado == 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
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

			public int registros { get; set; }
			public int codResultado { get; set; }
			public string estado { get; set; }
			public string descripcionError { get; set; }
			public string fecha { get; set; }
		}
	}
}
