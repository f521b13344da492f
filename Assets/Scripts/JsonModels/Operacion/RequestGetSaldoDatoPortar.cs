/*
 * Requests a SaldoDatosPortar record whose amounts, currency and unit are all strings, parsed into
 * RootObject. The constructor passes uri, callback and label to RequestOperacion, sets
 * conReintentos, and registers RootObject through init. After parsing, webRequestParsedCallback
 * passes the token and message fields to genericHandler. saldoDatosPortar is not read here and
 * stays on this.rootObject.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestGetSaldoDatoPortar : Scripts.Data.RequestOperacion {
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

  public class SaldoDatosPortar
  {
    public SaldoDatosPortar() { }
		/// <summary>
		/// The amount fields are strings, so any arithmetic on them needs an explicit parse by
		/// whoever reads them.
		/// </summary>
		public string disponibleDatos{ get; set; }

		public string disponibleDinero{ get; set; }

		public string moneda{ get; set; }

		public string unidadMedida{ get; set; }
  }

  public class RootObject
  {
    public RootObject() { }
    public Mensaje mensaje{ get; set; }

		public SaldoDatosPortar saldoDatosPortar{ get; set; }

		public string token{ get; set; }
  }

	public RequestGetSaldoDatoPortar(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
      genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      // If there is no parsed response or no mensaje, genericHandler receives an all-null
      // GenericRootObject and the same callback.
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
