/*
 * Background variant that fetches usage into RequestMisConsumos.RootObject. When parsing finishes,
 * it calls the callback directly, without building a GenericRootObject or checking mensaje.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestMisConsumosBackground : RequestOperacionBackground {

        public RequestMisConsumosBackground(string uri, Action callback, string loadingLabel, bool isCacheable, bool forceSaveToCache)
            : base(uri, callback, loadingLabel) {
            conReintentos = true;
            cacheable = isCacheable;
            operationType = CacheModel.OperationType.Usage;
            forceSaveCache = forceSaveToCache;
            this.init<RequestMisConsumos.RootObject>();
        }

        /// <summary>
        /// Shorthand for a null label, a cacheable request and no forced save.
        /// </summary>
        public RequestMisConsumosBackground(string uri, Action callback) : this (uri, callback, null, true, false) {            
        }

        public override void webRequestParsedCallback ()
		{
            // An object of any other type becomes null here, so callers must check rootObject for
            // null before reading it.
            rootObject = rootObject as RequestMisConsumos.RootObject;
            if (callback != null)
                callback();
            callback = null;
		}
	}
}
