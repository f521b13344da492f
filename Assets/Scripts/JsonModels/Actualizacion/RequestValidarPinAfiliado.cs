/*
 * Validates an affiliate PIN and routes the result. Two specific error codes end the session once
 * the user confirms a notification. Any other reply that has an error text goes to genericHandler.
 * A missing reply, or one without descripcionError, sends all-null fields.
 */
using UnityEngine;
using System;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.Controls;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestValidarPinAfiliado: RequestActualizacion
	{
		public RequestValidarPinAfiliado(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel){

			init<RootObject>();
		}
		
		override 
		public void webRequestParsedCallback(){
			RootObject theRootObject = (RootObject)rootObject;
			if (theRootObject != null && theRootObject.descripcionError != null) {
				// For these two codes genericHandler is not called, so the stored callback never
				// runs. The message shows descripcionError, then " MSJ: ", then the code, and
				// logout starts only when the dialog reports true.
				if(theRootObject.cod_error == -9907 || theRootObject.cod_error == -9908) {
				    MyMessageBox.Notification(theRootObject.descripcionError + " MSJ: " + theRootObject.cod_error, "Aceptar", "Cybeno", null).Callback += delegate(bool response) {
				        if (response) {
				            Coroutiner.StartCoroutine(Bootstrap.Script.logout());
				        }
				    };
                } else {
                    // The show flag is "0" only when cod_error is 0; for example, cod_error -12
                    // passes ("-12","1").
                    genericHandler(new GenericRootObject(null,theRootObject.cod_error.ToString(),theRootObject.cod_error == 0?"0":"1",theRootObject.descripcionError),callback);				    
                }
			} else {
				genericHandler(new GenericRootObject(null, null, null, null), callback);
			}
			callback = null;
		}
		
		override
		public void startUpdate()
		{
		}
		
	    public class RootObject
		{
			public RootObject()
			{
			}
			public int cod_error { get; set; }
			public int registros { get; set; }
			public string estado { get; set; }
			public string descripcionError { get; set; }
			public string fecha { get; set; }
		}
	}
}
