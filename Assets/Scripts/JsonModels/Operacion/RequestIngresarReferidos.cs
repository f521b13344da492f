/*
 * Sends an operation whose response carries only mensaje and a token, parsed into RootObject. The
 * constructor passes uri, callback and label to RequestOperacion, sets conReintentos to false, and
 * registers RootObject through init. webRequestParsedCallback forwards the token and message
 * fields to genericHandler, falls back to an all-null GenericRootObject when nothing was parsed,
 * and then clears the callback.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestIngresarReferidos : Scripts.Data.RequestOperacion {
  public class Mensaje
  {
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

	public RequestIngresarReferidos(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		// This is false here, whereas most request classes in this folder set it to true.
		this.conReintentos = false;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
      genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
