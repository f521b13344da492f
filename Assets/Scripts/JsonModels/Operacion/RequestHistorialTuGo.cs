/*
 * Fetches a list of HistorialTugo entries plus a token, parsed into RootObject. The constructor
 * passes uri, callback and label to RequestOperacion, sets conReintentos, and registers RootObject
 * through init. webRequestParsedCallback forwards only the token and message fields to
 * genericHandler and then clears the callback. historialTugo stays on this.rootObject.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestHistorialTuGo : Scripts.Data.RequestOperacion {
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

  public class HistorialTugo
  {
    public HistorialTugo() { }
		/// <summary>
		/// Every entry field, including fecha and duracion, stays a raw string.
		/// </summary>
		public string evento{ get; set; }

		public string origen{ get; set; }

		public string destino{ get; set; }

		public string fecha{ get; set; }

		public string entregado{ get; set; }

		public string duracion{ get; set; }
  }

  public class RootObject
  {
    public RootObject() { }
    public Mensaje mensaje{ get; set; }

		public List<HistorialTugo> historialTugo{ get; set; }

		public string token{ get; set; }
  }

	public RequestHistorialTuGo(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    // An empty or null historialTugo list does not change the path taken. Only a null rootObject
    // or a null mensaje selects the all-null branch.
    if (rootObject != null && rootObject.mensaje != null) {
      genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
