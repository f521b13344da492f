/*
 * Validates a captcha code. The constructor fills the request fields itself rather than passing
 * them to a base constructor, and takes its server list from ServidoresModel.traerServidorTipo(1).
 * After parsing, webRequestParsedCallback turns RootObject's codResultado into the show flag it
 * passes to genericHandler.
 */
using UnityEngine;
using System;
using Scripts.Data;
using Scripts.DataModels;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestValidaCodigoCaptcha: RequestActualizacion
	{


		public RequestValidaCodigoCaptcha(string uri, Action callback, string loadingLabel){
            this.uri = uri;
            this.callback = callback;
            this.servidores = ServidoresModel.traerServidorTipo(1);
            this.servidorActual = 0;
            this.loadingLabel = loadingLabel;
			init<RootObject>();
		}
		
		override 
		public void webRequestParsedCallback(){
			RootObject theRootObject = (RootObject)rootObject;
			if (theRootObject != null) {
				// Both branches pass "0" as the result code, and only the third argument tells
				// them apart. For example, codResultado 0 gives ("0","0") and codResultado 7 gives
				// ("0","1"), each with descripcionError.
				if(theRootObject.codResultado == 0)
				{
					genericHandler(new GenericRootObject(null,theRootObject.codResultado.ToString(),"0",theRootObject.descripcionError),callback);
				}
				else
				{
					genericHandler(new GenericRootObject(null,"0","1",theRootObject.descripcionError),callback);
				}
			} else {
				// A reply that did not parse sends four nulls, and the callback still goes through
				// genericHandler.
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}
			callback = null;
		}
		
		override
		public void startUpdate()
		{
		}
		
        public class Retorno
        {
            public Retorno()
            {
            }
            public string captchaid { get; set; }
            public string estado { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string modificado_el { get; set; }
            public string modificado_por { get; set; }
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
		
	}
}
