/*
 * Wraps an operation that takes no body argument. The constructor passes uri, callback and loading
 * label to RequestOperacion, sets conReintentos, and registers RootObject as the parse target
 * through init. Once the response is parsed, webRequestParsedCallback forwards the response token
 * and the message's codResultado, mostrar and descripcion to genericHandler, then clears the
 * callback.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestEnvioFacturaEmail : Scripts.Data.RequestOperacion {
  public class Mensaje {
    public Mensaje() { }
		public string codResultado{ get; set; }

		public string mostrar{ get; set; }

		public string descripcion{ get; set; }

		public string origen{ get; set; }

		public string clase{ get; set; }

		public string metodo{ get; set; }

		public string modulo{ get; set; }

		public string excepcion{ get; set; }

		public string tuxedoEjecutado{ get; set; }

		public string tuxedoRespuesta{ get; set; }

		public string estadoRecarga{ get; set; }

		public string tipoExcepcion{ get; set; }
  }

  public class RootObject
  {
    public RootObject() { }
    public Mensaje mensaje{ get; set; }

		public string token{ get; set; }
  }

	public RequestEnvioFacturaEmail(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
      // The root-level token is passed through here, so a response that is otherwise valid but has
      // no token arrives with a null token.
      genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
