using System;
using Scripts.Data;

namespace Scripts.JsonModels.Operacion
{
    /// <summary>
    /// Request for the store address of the app a country's users must migrate to.
    /// </summary>
    public class RequestUrlMigracion : RequestOperacion
    {
        public RequestUrlMigracion(string uri, Action callback) :
            base(uri, callback)
        {
            conReintentos = true;
            init<RootObject>();
        }

        /// <summary>
        /// The common handler is skipped: the callback runs whatever the reply holds, and the
        /// caller checks for a null rootObject itself.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            if (this.callback != null)
                this.callback();

            // The callback is cleared so it runs only once.
            callback = null;
        }

        public class UrlPais
        {
            /// <summary>
            /// "0" when the country stays in this app; otherwise a store address holding "id=".
            /// </summary>
            public string urlMigracion { get; set; }
        }

        public class RootObject
        {
            public UrlPais urlPais { get; set; }
        }
    }
}
