/*
 * Describes the list of affiliated numbers returned for a user and routes the reply's status to
 * the caller. webRequestParsedCallback reads only cod_error: one specific code calls the callback
 * straight away, and any other code goes through genericHandler as a GenericRootObject. The
 * Retorno records under RootObject.retorno are not read here.
 */
using System;

using Scripts.Data;
using Scripts.Controls;
using UnityEngine;
using System.Collections.Generic;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.JsonModels.Actualizacion
{
	public class RequestObtenerNumerosAfiliados : RequestActualizacion
    {
        public class Retorno
        {
            public Retorno()
            {
            }

            public int secusuariovpnid { get; set; }
            public int secusuarioid { get; set; }
            public string area { get; set; }
            public int cod_cuenta { get; set; }
            public int cod_cliente { get; set; }
            /// <summary>
            /// num_abonado and num_celular are int, so values beyond 2,147,483,647 cannot be held.
            /// </summary>
            public int num_abonado { get; set; }
            public int num_celular { get; set; }
            public string nombre_cuenta { get; set; }
            public string nombre_cliente { get; set; }
            public int cod_tipo { get; set; }
            public string des_segmento { get; set; }
            public string cod_categoria { get; set; }
            public string des_categoria { get; set; }
            public int es_piloto { get; set; }
            public string estado { get; set; }
            public string pin { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string modificado_el { get; set; }
            public string modificado_por { get; set; }
            /// <summary>
            /// numero_padre is nullable, so it stays null when the reply gives no number, rather
            /// than becoming 0.
            /// </summary>
            public int? numero_padre { get; set; }
            /// <summary>
            /// The three _fs members are typed object, so they accept whatever value shape the
            /// reply sends and must be cast before use.
            /// </summary>
            public object cod_cuenta_fs { get; set; }
            public object cod_cliente_fs { get; set; }
            public object num_abonado_fs { get; set; }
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
            public List<Retorno> retorno { get; set; }
        }

        public RequestObtenerNumerosAfiliados(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void webRequestParsedCallback()
        {
            RootObject jRootObject = (RootObject)this.rootObject;
            if (jRootObject != null)
            {
                // For cod_error -9502 the callback is called directly and genericHandler is
                // skipped, so no GenericRootObject is built. callback is still cleared afterwards,
                // as in the other branches.
                if (jRootObject.cod_error == -9502)
                {
                    this.callback();
                }
                else
                {
                    // Any other code is passed through as text, with "0" as the third argument
                    // only for 0, so -1 gives ("-1", "1").
                    this.genericHandler(new GenericRootObject(null, jRootObject.cod_error.ToString(), jRootObject.cod_error == 0 ? "0" : "1", jRootObject.descripcionError), this.callback);
                }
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
    }
}
