/*
 * Turns the reply to a geofencing service call into a GenericMensaje inside a GenericRootObject
 * and passes it to genericHandler with the caller's callback. Whether a failure sets mostrar to
 * "1", and whether a null reply reaches the handler at all, depends on loadingLabel being
 * non-blank.
 */
using System;
using Scripts.Data;
using Scripts.Controls;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestServicioGeofencing : RequestActualizacion
	{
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
		}

		public RequestServicioGeofencing(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
		{
			init<RootObject>();
		}

		public override void startUpdate()
		{
			throw new NotImplementedException();
		}

		public override void webRequestParsedCallback()
		{
			RootObject jRootObject = (RootObject)rootObject;
			if (jRootObject != null)
			{
				GenericRootObject root = new GenericRootObject();
				GenericMensaje mensaje = new GenericMensaje();
				// Success needs estado to be exactly "OK". Equals is case-sensitive, so "ok" falls
				// to the failure branches.
				if (jRootObject.estado != null && jRootObject.estado.Equals("OK"))
				{
					mensaje.codResultado = "0";
					mensaje.mostrar = "0";
				}
				else if (loadingLabel.Trim().Length > 0)
				{
					mensaje.codResultado = "-1";
					mensaje.descripcion = jRootObject.descripcionError;
					mensaje.mostrar = "1";
				}
				else
				{
					// With a blank loadingLabel, a failure is reported as code "0" with mostrar
					// "0", just like success, but keeping descripcionError.
					mensaje.codResultado = "0";
					mensaje.descripcion = jRootObject.descripcionError;
					mensaje.mostrar = "0";
				}

				root.mensaje = mensaje;
				genericHandler(root, callback);
			}
			else if (loadingLabel.Trim().Length > 0)
			{
				// A null reply reaches genericHandler only when loadingLabel is non-blank;
				// otherwise callback is cleared without being called. loadingLabel must not be
				// null here, because Trim is called on it.
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}

			callback = null;
		}
	}
}
