/*
 * Wraps a POST operation whose response is parsed into RootObject and reduced to a
 * GenericRootObject for genericHandler. The constructor passes the uri, callback, post body and
 * loading label to RequestPostOperacion, sets conReintentos, and registers RootObject as the parse
 * target through init. webRequestParsedCallback runs once the response is parsed. PostRootObject
 * describes a body shape, but the constructor takes the body already built as the postData string.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestEliminarTarjetaPGP : Scripts.Data.RequestPostOperacion {
	public class PostRootObject {
		public PostRootObject() { }
    public string emisor{ get; set; }

    public string codArea{ get; set; }

    public string canal{ get; set; }

    public string idUsuario{ get; set; }

    public string token{ get; set; }

    public string numTelefono{ get; set; }

    public string version{ get; set; }

    public string tokenUsuario{ get; set; }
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
  }

	public RequestEliminarTarjetaPGP(string uri, Action callback, string postData, string loadingLabel):base(uri, callback, postData, loadingLabel) {
		this.conReintentos = true;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    // Only codResultado, mostrar and descripcion reach the handler. The token slot is null because
    // this response shape has no token field.
    if (rootObject != null && rootObject.mensaje != null) {
      genericHandler(new GenericRootObject(null, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      // If the response is null or has no mensaje, it still goes through genericHandler, with all
      // four fields null.
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    // The callback is dropped after dispatch, so a later run of this method hands genericHandler a
    // null callback instead of repeating the caller's action.
    this.callback = null;
	}
}
}
