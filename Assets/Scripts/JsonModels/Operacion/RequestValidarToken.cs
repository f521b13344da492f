using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    /// <summary>
    /// Checks in the background, with no loading dialog, that the session token is still valid.
    /// </summary>
    public class RequestValidarToken : RequestOperacionBackground
    {
        public RequestValidarToken(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel)
        {
            conReintentos = true;
            init<RootObject>();
        }

        /// <summary>
        /// The common handler is skipped: the reply carries no mensaje, and the caller reads
        /// resultado itself (and must allow for a null rootObject).
        /// </summary>
        public override void webRequestParsedCallback()
        {
            if (this.callback != null)
                this.callback();

            // The callback is cleared so it runs only once.
            callback = null;
        }

        public class RootObject
        {
            /// <summary>
            /// "OK" while the session is valid.
            /// </summary>
            public string resultado { get; set; }
        }
    }
}
