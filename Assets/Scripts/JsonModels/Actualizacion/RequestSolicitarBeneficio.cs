/*
 * Describes the reply to a benefit request and, once it is parsed, only runs the caller's
 * callback. codResultado and estado are not read here.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestSolicitarBeneficio: RequestActualizacion
	{
		/// <summary>
		/// Unlike the other constructor, this one does not call init&lt;RootObject&gt;(), so
		/// nothing here names RootObject as the reply type for such an instance.
		/// </summary>
		public RequestSolicitarBeneficio ()
		{
		}

        public RequestSolicitarBeneficio(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            // A repeat call finds callback null and does nothing.
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }

		public override void startUpdate ()
		{
			throw new NotImplementedException ();
		}

        public class RootObject
        {
            public RootObject()
            {
            }

            public int codResultado { get; set; }
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
        }

	}
}
