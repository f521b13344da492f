/*
 * Turns the reply to a user-creation request into a GenericRootObject and hands it, with the
 * caller's callback, to the inherited genericHandler. The constructor stores the esMigracion flag
 * and then calls init with the nested RootObject, which is the type webRequestParsedCallback later
 * casts rootObject to.
 */
using System;
using Scripts.Data;
using Scripts.Controls;
using UnityEngine;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestCrearUsuario : RequestActualizacion
    {
        public bool esMigracion { get; set; }

        public RequestCrearUsuario(string uri, Action callback, string loadingLabel, bool esMigracion) : base(uri, callback, loadingLabel)
        {
            this.esMigracion = esMigracion;
            init<RootObject>();
        }

        /// <summary>
        /// The second argument is "0" whenever estado is exactly "OK", even if cod_error is not
        /// zero; otherwise it is cod_error as text. The third argument follows cod_error alone, so
        /// estado "OK" with cod_error 5 gives ("0", "1"). A null reply or a null estado yields four
        /// nulls instead.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            RootObject jRootObject = (RootObject)this.rootObject;
            if (jRootObject != null && jRootObject.estado != null)
            {
                this.genericHandler(new GenericRootObject(null, jRootObject.estado.Equals("OK") ? "0" : jRootObject.cod_error.ToString(), jRootObject.cod_error == 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
            }
            else
            {
                this.genericHandler(new GenericRootObject(null, null, null, null), this.callback);
            }
            this.callback = null;
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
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
