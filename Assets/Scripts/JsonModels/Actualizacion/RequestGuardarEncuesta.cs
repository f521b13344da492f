/*
 * Holds the shape of the reply to saving a survey and, once it is parsed, only runs the caller's
 * callback. The reply's estado and descripcionError are not examined here.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestGuardarEncuesta : RequestActualizacion
    {
        public RequestGuardarEncuesta(string uri, Action callback, string loadingLabel = "") : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            // The callback runs at most once from here: after the first call it is null, so a
            // repeat does nothing.
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }

        public class RootObject
        {
            public RootObject()
            {
            }

            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
        }
    }
}
