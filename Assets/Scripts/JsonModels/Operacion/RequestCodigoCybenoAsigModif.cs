/*
 * Sends a RequestCodigoCybenoAsigModif call and forwards the result to genericHandler with
 * OperationType.None and the callback, with conReintentos false. When the server reports "0" and
 * returns codigoCybeno, the description is first replaced by a local confirmation that embeds that
 * code. The ToString overrides print every field of Mensaje and RootObject on one line.
 */
using System;
namespace Scripts.JsonModels.Operacion
{
	using Scripts.Data;
	using Scripts.DataModels;
	public class RequestCodigoCybenoAsigModif : RequestOperacion
	{
		public RequestCodigoCybenoAsigModif (string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel, null, false)
		{
			conReintentos = false;
			init<RootObject>();
		}
		public override void webRequestParsedCallback ()
		{
			RootObject o = (RootObject)rootObject;
			if (o != null && o.mensaje != null) {
				// The local message is used only when the code is "0" and the reply includes
				// codigoCybeno; otherwise the server description stands.
				if (o.mensaje.codResultado != null && o.mensaje.codResultado.Equals ("0") && o.codigoCybeno != null) {
					// The label for codigoCybenoPage, key mensajeConfirmacion, has every "@valor"
					// replaced by the code. For example, with code "1234" the text "Code @valor"
					// becomes "Code 1234"; a label without "@valor" is used as is.
					o.mensaje.descripcion = new EtiquetasModel (CodPantalla.codigoCybenoPage, "mensajeConfirmacion").valor.Replace ("@valor", o.codigoCybeno);
					// mostrar is set to "1" only together with the new text.
					o.mensaje.mostrar = "1";
				}
				
				genericHandler (new GenericRootObject (o.token, o.mensaje.codResultado, o.mensaje.mostrar, o.mensaje.descripcion, CacheModel.OperationType.None), callback);
			} else {
				genericHandler (new GenericRootObject (null, null, null, null, CacheModel.OperationType.None), callback);
			}
			callback = null;
		}

		public class Mensaje
		{
			public string codResultado { get; set; }
			public string mostrar { get; set; }
			public string descripcion { get; set; }
			public string origen { get; set; }
			public string clase { get; set; }
			public string metodo { get; set; }
			public string modulo { get; set; }
			public string excepcion { get; set; }
			public string tuxedoEjecutado { get; set; }
			public string tuxedoRespuesta { get; set; }
			public string estadoRecarga { get; set; }
			public string tipoExcepcion { get; set; }

			public override string ToString ()
			{
				return string.Format ("[Mensaje: codResultado={0}, mostrar={1}, descripcion={2}, origen={3}, clase={4}, metodo={5}, modulo={6}, excepcion={7}, tuxedoEjecutado={8}, tuxedoRespuesta={9}, estadoRecarga={10}, tipoExcepcion={11}]", codResultado, mostrar, descripcion, origen, clase, metodo, modulo, excepcion, tuxedoEjecutado, tuxedoRespuesta, estadoRecarga, tipoExcepcion);
			}
		}

		public class RootObject
		{
			public Mensaje mensaje{ get; set; }
			public string codigoCybeno{ get; set; }
			public string token{ get; set; }

			public override string ToString ()
			{
				// mensaje is formatted through Mensaje.ToString, so the nested message fields
				// appear inside; string.Format prints a null mensaje or codigoCybeno as empty.
				return string.Format ("[RootObject: mensaje={0}, codigoCybeno={1}, token={2}]", mensaje, codigoCybeno, token);
			}
		}
	}
}
