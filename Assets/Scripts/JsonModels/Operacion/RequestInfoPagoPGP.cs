/*
 * Retrieves a payment result record, RespuestaCobroPGP, parsed into RootObject alongside the usual
 * mensaje. The constructor passes uri, callback and label to RequestOperacion, sets conReintentos
 * to false, and registers RootObject through init. webRequestParsedCallback forwards only the
 * message's codResultado, mostrar and descripcion to genericHandler. The token slot is null
 * because RootObject has no top-level token. Mensaje declares the same twelve fields as the
 * sibling requests, in a different order.
 */
using System;
using Scripts.DataModels;

namespace Scripts.JsonModels.Operacion {
public class RequestInfoPagoPGP : Scripts.Data.RequestOperacion {
	public class Mensaje {
		public Mensaje() { }
    public string descripcion{ get; set; }

    public string excepcion{ get; set; }

    public string tipoExcepcion{ get; set; }

    public string modulo{ get; set; }

    public string origen{ get; set; }

    public string clase{ get; set; }

    public string metodo{ get; set; }

    public string codResultado{ get; set; }

    public string estadoRecarga{ get; set; }

    public string mostrar{ get; set; }

    public string tuxedoEjecutado{ get; set; }

    public string tuxedoRespuesta{ get; set; }
  }

  public class RespuestaCobroPGP
  {
    public RespuestaCobroPGP() { }
    public string moneda{ get; set; }

    /// <summary>
    /// This token sits inside respuestaCobroPGP rather than at the root, so it is not the token
    /// handed to genericHandler.
    /// </summary>
    public string token{ get; set; }

    public string desToken{ get; set; }

    public string emailUsuario{ get; set; }

    public string idtm{ get; set; }

    public string idVersion{ get; set; }

    public string idEntidad{ get; set; }

    public string idComercio{ get; set; }

    /// <summary>
    /// This field is typed object rather than string, so readers must cast or inspect it before
    /// use.
    /// </summary>
    public object opcToken{ get; set; }

    public string idPedido{ get; set; }

    public string impTrans{ get; set; }

    public string codMon{ get; set; }

    public string ipOrigen{ get; set; }

    public string idUsuario{ get; set; }

    public string codResolucion{ get; set; }

    public string numAut{ get; set; }

    public string numSia{ get; set; }

    public string desResolucion{ get; set; }

    public string ffHHTrans{ get; set; }

    public string idServicio{ get; set; }

    public string pan{ get; set; }

    public string firmtoken{ get; set; }

    public string fechSia{ get; set; }

    public string fechPro{ get; set; }

    public string impTransDcc{ get; set; }

    public string codMonDcc{ get; set; }

    public string lote{ get; set; }

    public string fecCad{ get; set; }

    public string processCode{ get; set; }

    public string sesionComercio{ get; set; }

    public string datosImprimir{ get; set; }

    public string urlPuce{ get; set; }

    public string url_auth_peti{ get; set; }

    public string mensaje_error{ get; set; }
  }

  public class RootObject
  {
    public RootObject() { }
    public Mensaje mensaje{ get; set; }

    public RespuestaCobroPGP respuestaCobroPGP{ get; set; }
  }

	public RequestInfoPagoPGP(string uri, Action callback, string loadingLabel):base(uri, callback, loadingLabel) {
		this.conReintentos = false;
		this.init<RootObject>(null);
  }

	public override void webRequestParsedCallback () {
    RootObject rootObject = (RootObject) this.rootObject;
    if (rootObject != null && rootObject.mensaje != null) {
      // The token slot stays null even when respuestaCobroPGP carries a token. Any use of that
      // token has to read it from rootObject.respuestaCobroPGP.
      genericHandler(new GenericRootObject(null, rootObject.mensaje.codResultado, rootObject.mensaje.mostrar, rootObject.mensaje.descripcion), callback);
    } else {
      genericHandler(new GenericRootObject(null, null, null, null), callback);
    }
    this.callback = null;
	}
}
}
