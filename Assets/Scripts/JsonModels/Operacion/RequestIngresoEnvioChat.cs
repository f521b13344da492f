/*
 * Goes through RequestOperationLog and expects a response containing only logid.
 * webRequestParsedCallback hands that id to genericHandler through the one-argument
 * GenericRootObject constructor. It passes null when the response or the id is missing, then
 * clears the callback.
 */
using System;
using AssemblyCSharp;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestIngresoEnvioChat : RequestOperationLog {
  public class RootObject
  {
    public RootObject() { }
    public string logid{ get; set; }
  }

	public RequestIngresoEnvioChat(string uri, Action callback):base(uri, callback) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.logid != null) {
      genericHandler(new GenericRootObject(rootObject.logid), callback);
    } else {
      genericHandler(new GenericRootObject(null), callback);
    }
    this.callback = null;
	}
}
}
