/*
 * Wraps a POST operation whose parsed response is not examined. webRequestParsedCallback runs the
 * caller's callback directly and skips genericHandler, so any codResultado or descripcion in
 * mensaje is not routed through that handler. TarjetaCredito and PostRootObject describe a body
 * with a nested card object, while the constructor receives the body already serialized as
 * postData.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestFacturaConTarjetaAfiliada : Scripts.Data.RequestPostOperacion {
  public class TarjetaCredito
  {
    public TarjetaCredito() { }
		public string tokenTarjeta{ get; set; }

		public string tipoTarjeta{ get; set; }
  }

	public class PostRootObject {
		public PostRootObject() { }
    public string numTelefono{ get; set; }

    public string numTelefonoDestino{ get; set; }

    public string codArea{ get; set; }

    public TarjetaCredito tarjetaCredito{ get; set; }

    public string correoElectronico{ get; set; }

    public string monto{ get; set; }

    public string canal{ get; set; }

    public string version{ get; set; }

    public string token{ get; set; }
  }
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

	public RequestFacturaConTarjetaAfiliada(string uri, Action callback, string postData, string loadingLabel):base(uri, callback, postData, loadingLabel) {
		// conReintentos is set to false here, whereas most of the sibling requests set it to true.
		this.conReintentos = false;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    // Because genericHandler is skipped, a response with an error codResultado, or no parsed
    // response at all, still triggers the callback.
    if (callback != null) {
        callback();
    }
    this.callback = null;
	}
}
}
