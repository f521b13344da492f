/*
 * Describes the reply that says which surveys are to be taken and, once it is parsed, only runs
 * the caller's callback. Each Retorno names a survey by tcamtencuestaid, the same id field found
 * in RequestDetalleEncuesta's Retorno.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.Controls;
using UnityEngine;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestRealizarEncuesta : RequestActualizacion
    {
        public class Retorno
        {
            public Retorno()
            {
            }

            public string area { get; set; }
            public string nombre { get; set; }
            /// <summary>
            /// realizar_encuesta is an int rather than a bool, so tests on it must compare numbers.
            /// </summary>
            public int realizar_encuesta { get; set; }
            public int tcamtencuestaid { get; set; }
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
            public List<Retorno> retorno { get; set; }
        }

        public RequestRealizarEncuesta(string uri, Action callback, string loadingLabel = "") : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            if (callback != null)
            {
                // Runs the callback without reading rootObject. Clearing it afterwards keeps a
                // repeat call from running it again.
                callback();
            }
            callback = null;
        }
    }
}
