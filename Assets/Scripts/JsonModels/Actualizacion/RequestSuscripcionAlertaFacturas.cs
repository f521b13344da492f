/*
 * Turns the reply to a bill-alert subscription request into a GenericMensaje inside a
 * GenericRootObject for genericHandler. codResultado decides success, and a failure without its
 * own text falls back to a label looked up through EtiquetasModel. RootObject.retorno is one
 * Retorno record, not a list, and it is not read here.
 */
using System;
using Scripts.Data;
using Scripts.DataModels;
namespace Scripts.JsonModels.Actualizacion
{
	public class RequestSuscripcionAlertaFacturas : RequestActualizacion
	{
		public class Retorno
		{
			public Retorno()
			{
			}

			public int tcamtalertasfacturasid { get; set; }
			public int tcamtpais { get; set; }
			public int tcamtsisop { get; set; }
			public int cod_cliente { get; set; }
			public int num_abonado { get; set; }
			public int num_celular { get; set; }
			public string fecha_suscripcion { get; set; }
			public string dispositivoid { get; set; }
			public string token { get; set; }
			public string estado { get; set; }
			public string creado_por { get; set; }
			public string creado_el { get; set; }
			public string modificado_por { get; set; }
			public string modificado_el { get; set; }
		}

		public class RootObject
		{
			public RootObject()
			{
			}

			public int registros { get; set; }
			public int codResultado { get; set; }
			public string estado { get; set; }
			public string descripcionError { get; set; }
			public string fecha { get; set; }
			public Retorno retorno { get; set; }
		}

		public RequestSuscripcionAlertaFacturas(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
		{
			init<RootObject>();
		}

		public override void startUpdate()
		{
			throw new NotImplementedException();
		}

		public override void webRequestParsedCallback()
		{
			RootObject jRootObject = (RootObject)this.rootObject;
			if (jRootObject != null)
			{
                GenericRootObject root = new GenericRootObject();
                GenericMensaje mensaje = new GenericMensaje();
                // Only codResultado 0 counts as success, giving code "0" and mostrar "0"; estado
                // is ignored.
                if (jRootObject.codResultado == 0)
                {
                    mensaje.codResultado = "0";
                    mensaje.mostrar = "0";
                }
                else if (jRootObject.descripcionError != null && jRootObject.descripcionError.Trim().Length > 0)
				{
					// A non-blank descripcionError is passed on unchanged with the reply's own
					// code, so codResultado 5 with descripcionError "X" gives code "5",
					// descripcion "X" and mostrar "1".
					mensaje.codResultado = jRootObject.codResultado.ToString();
					mensaje.descripcion = jRootObject.descripcionError;
					mensaje.mostrar = "1";
				}
				else
				{
					// A null, empty or all-space descripcionError falls back to code "-1" and the
					// label EtiquetasModel returns for CodPantalla.errores and "errorDef". For
					// example, codResultado 7 with "  " ends up here.
					mensaje.codResultado = "-1";
					mensaje.descripcion = new EtiquetasModel(CodPantalla.errores, "errorDef").valor;
					mensaje.mostrar = "1";
				}

				root.mensaje = mensaje;
                genericHandler(root, callback);
			}
			else if (loadingLabel.Trim().Length > 0)
			{
				// A null reply is reported only when loadingLabel is non-blank; otherwise callback
				// is cleared without being called. loadingLabel must not be null here, because
				// Trim runs on it.
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}

			callback = null;
		}
	}
}
