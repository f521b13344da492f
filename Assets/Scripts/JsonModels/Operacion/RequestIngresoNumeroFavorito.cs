/*
 * Handles an operation whose response is parsed into RootObject with mensaje, numAutorizacion and
 * token. The constructor passes uri, callback and label to RequestOperacion, sets conReintentos,
 * and registers RootObject through init. When the result code is "0", webRequestParsedCallback
 * replaces the server's descripcion with a label from EtiquetasModel and sets mostrar to "1".
 * Everything is then forwarded to genericHandler.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestIngresoNumeroFavorito : Scripts.Data.RequestOperacion {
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

	public RequestIngresoNumeroFavorito(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
			// Any other code, or a missing one, keeps the server's descripcion and mostrar
			// unchanged.
			if (rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals("0")) {
				// This change is made on the parsed rootObject itself, so anything that reads
				// this.rootObject later sees the label text instead of the server's.
				rootObject.mensaje.descripcion = new EtiquetasModel (CodPantalla.numerosFavoritos, "labelOperacionExitosa").valor;
				rootObject.mensaje.mostrar = "1";
			}
      genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
