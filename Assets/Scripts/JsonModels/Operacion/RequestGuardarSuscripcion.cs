/*
 * Handles an operation whose response carries three bool flags and a Paquete record, parsed into
 * RootObject. The constructor registers RootObject through init but does not assign conReintentos,
 * unlike its siblings, so the flag keeps whatever value the base class gives it.
 * webRequestParsedCallback treats the result code "-5555" specially: it stores the returned token
 * in Session.token and invokes the callback itself. Every other code goes through genericHandler,
 * and both paths clear the callback afterwards.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestGuardarSuscripcion : Scripts.Data.RequestOperacion {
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

  public class Paquete
  {
    public Paquete() { }
		/// <summary>
		/// These ids and recurrence values are ints, unlike the string date fields below, so a key
		/// missing from the response leaves them at 0.
		/// </summary>
		public int tcamtsuscripcionpaqueteid{ get; set; }

		public int tcamtpais{ get; set; }

		public int tcamtpaqueteid{ get; set; }

		public int num_celular{ get; set; }

		public string origen{ get; set; }

		public string estado{ get; set; }

		public int tipo_recurrencia{ get; set; }

		public int dia_recurrencia{ get; set; }

		public string fecha_inicio_suscripcion{ get; set; }

		public string fecha_finaliza_suscripcion{ get; set; }

		public string fecha_proxima_ejecucion{ get; set; }

		public string creado_el{ get; set; }

		public string creado_por{ get; set; }

		public string modificado_el{ get; set; }

		public string modificado_por{ get; set; }
  }

  public class RootObject
  {
    public RootObject() { }
    public Mensaje mensaje{ get; set; }

		public string token{ get; set; }

		/// <summary>
		/// Each of the three flags stays false when its key is absent from the response.
		/// </summary>
		public bool compraAplicada{ get; set; }

		public bool faltaDeSaldo{ get; set; }

		public bool paqueteConfigurado{ get; set; }

		public Paquete paquete{ get; set; }
  }

	public RequestGuardarSuscripcion(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
			// The null check runs before Equals, so a response without codResultado falls through
			// to genericHandler instead of throwing.
			if (rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals("-5555")) {
				// A null token leaves Session.token unchanged rather than clearing it.
				if (rootObject.token != null) {
					Scripts.DataModels.Session.token = rootObject.token;
				}
				// This path skips genericHandler, so the caller's callback runs without the
				// handling that other codes receive.
				if (callback != null) {
					callback();
				}
			} else {
				genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
			}
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
