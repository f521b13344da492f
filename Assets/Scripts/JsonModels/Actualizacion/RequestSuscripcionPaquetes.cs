/*
 * Handles the reply of a subscription-packages query. The base request is set up to parse into
 * RootObject. When parsing finishes, webRequestParsedCallback reduces the reply to a
 * GenericRootObject holding only a result code, a show flag and an error text, and passes it with
 * the stored callback to genericHandler. The retorno list of Retorno rows is parsed but not
 * forwarded here. startUpdate is overridden with an empty body, so nothing extra happens at that
 * step.
 */
using UnityEngine;
using System;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestSuscripcionPaquetes: RequestActualizacion
	{
        public RequestSuscripcionPaquetes (string uri, Action callback, string loadingLabel): base(uri, callback, loadingLabel){
			// Uses the same type that webRequestParsedCallback casts rootObject to; if the two
			// differed, the explicit cast would throw InvalidCastException.
			init<RootObject> ();
		}
		
		override
		public void startUpdate()
		{
		}
		
		
		override 
		public void webRequestParsedCallback(){
			RootObject theRootObject = (RootObject)rootObject;
			if (theRootObject != null) {
			    GenericRootObject response = new GenericRootObject();
			    GenericMensaje genericMensaje = new GenericMensaje();
			    // Only an exact, case-sensitive estado of "OK" counts as success. A null estado
			    // falls to the failure branch, which yields codResultado "-1", mostrar "1" and the
			    // server's descripcionError.
			    if(theRootObject.estado != null && theRootObject.estado.Equals("OK"))
			    {
			        genericMensaje.codResultado = "0";
			        genericMensaje.mostrar = "0";
			    }
			    else
			    {
			        genericMensaje.codResultado = "-1";
			        genericMensaje.descripcion = theRootObject.descripcionError;
			        genericMensaje.mostrar = "1";
			    }
			    response.mensaje = genericMensaje;
				genericHandler(response, callback);
			} else {
				// A reply that did not parse still reaches genericHandler, with all four fields
				// null, so the callback path runs in either case.
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}
			// Drops the callback after its single hand-off so this request no longer holds it.
			callback = null;
		}
		
        public class Retorno
        {
            public Retorno()
            {
            }

            public int tcamtsuscripcionpaqueteid { get; set; }
            public string area { get; set; }
            public string nombre_pais { get; set; }
            public int tcamtpaqueteid { get; set; }
            public string nombre_paquete { get; set; }
            public string descripcion_paquete { get; set; }
            public double costo_paquete { get; set; }
            public string preciof { get; set; }
            public string estado_paquete { get; set; }
            public int num_celular { get; set; }
            public string estado { get; set; }
            public int tipo_recurrencia { get; set; }
            public string des_recurrencia { get; set; }
            public int dia_recurrencia { get; set; }
            public string fecha_inicio_suscripcion { get; set; }
            public string fecha_finaliza_suscripcion { get; set; }
            public string fecha_proxima_ejecucion { get; set; }
            public int dias_restantes { get; set; }
            public string nombre_tipo_paquete { get; set; }
            public int sn_compra_recurrente { get; set; }
            public int hora_recurrencia { get; set; }
            public int tipo_compra_paquete { get; set; }
            public string token_tarjeta_afiliada { get; set; }
            public string nombre_subtipo_paquete { get; set; }
        }

		
		public class RootObject
		{
			public RootObject()
			{
			}

			public int registros { get; set; }
			public string estado { get; set; }
			public string descripcionError { get; set; }
			public string fecha { get; set; }
			public System.Collections.Generic.List<Retorno> retorno { get; set; }
		}
    }
}
