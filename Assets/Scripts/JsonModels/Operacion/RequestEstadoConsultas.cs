/*
 * Fetches a list of Reclamacion records together with a result count and a token, all parsed into
 * RootObject. The constructor passes uri, callback and label to RequestOperacion, sets
 * conReintentos, and registers RootObject through init. webRequestParsedCallback forwards only the
 * token and message fields to genericHandler. The reclamacion list and cantidadRegistrosResultado
 * are not read here and remain only on this.rootObject.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestEstadoConsultas : Scripts.Data.RequestOperacion {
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

  /// <summary>
  /// Every field, including fechaCreacion, is kept as a raw string. Nothing in this class parses
  /// them into dates or numbers.
  /// </summary>
  public class Reclamacion
  {
    public Reclamacion() { }
		public string numCaso{ get; set; }

		public string numContacto{ get; set; }

		public string correoContacto{ get; set; }

		public string consulta{ get; set; }

		public string fechaCreacion{ get; set; }

		public string canal{ get; set; }

		public string codTipologia{ get; set; }

		public string tipologia{ get; set; }

		public string estado{ get; set; }

		public string tipoCierre{ get; set; }

		public string motivo{ get; set; }
  }

  public class RootObject
  {
    public RootObject() { }
    public Mensaje mensaje{ get; set; }

		public List<Reclamacion> reclamacion{ get; set; }

		/// <summary>
		/// The count arrives as a string and is never compared with the length of reclamacion.
		/// </summary>
		public string cantidadRegistrosResultado{ get; set; }

		public string token{ get; set; }
  }

	public RequestEstadoConsultas(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
      // A response that has mensaje but no reclamacion list is forwarded the same way as a full
      // one, so the list may be null.
      genericHandler(new GenericRootObject(rootObject.token, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
