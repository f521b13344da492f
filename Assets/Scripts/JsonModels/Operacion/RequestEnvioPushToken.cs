/*
 * Wraps a background operation whose response is parsed into RootObject but never inspected.
 * webRequestParsedCallback just runs the caller's callback and then clears it. The constructor
 * calls init with no arguments, while the sibling requests pass null.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestEnvioPushToken : Scripts.Data.RequestOperacionBackground {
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

		public string numAutorizacion{ get; set; }

		public string token{ get; set; }
  }

	public RequestEnvioPushToken(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>();
  }

	public override void webRequestParsedCallback () {
    // Because of the null check, a repeated run after the callback is cleared does nothing.
    if (callback != null) {
        callback();
    }
    this.callback = null;
	}
}
}
