/*
 * Holds the shape of a survey-detail reply and, once it is parsed, only runs the caller's
 * callback. RootObject.retorno lists Retorno entries, each carrying a Pregunta list, and each
 * Pregunta carries a Respuesta list, so an answer is reached as
 * retorno[i].preguntas[j].respuestas[k]. webRequestParsedCallback reads neither rootObject nor
 * estado.
 */
using System.Collections.Generic;
using System;
using Scripts.Data;
using Scripts.Controls;
using UnityEngine;
using Scripts.DataModels;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestDetalleEncuesta : RequestActualizacion
    {
        public class Respuesta
        {
            public Respuesta()
            {
            }

            public int tcamtrespuestaid { get; set; }
            /// <summary>
            /// orden is text, so comparing two values orders them by character: "10" comes before
            /// "2".
            /// </summary>
            public string orden { get; set; }
            public string descripcion { get; set; }
        }

        public class Pregunta
        {
            public Pregunta()
            {
            }

            public int tcamtpreguntaid { get; set; }
            public string orden { get; set; }
            public string descripcion { get; set; }
            public string tipo_dato { get; set; }
            public string expresion_regular { get; set; }
            /// <summary>
            /// cnt_respuestas is a separate field from the respuestas list, and nothing here checks
            /// that the two agree.
            /// </summary>
            public int cnt_respuestas { get; set; }
            public List<Respuesta> respuestas { get; set; }
        }

        public class Retorno
        {
            public Retorno()
            {
            }

            public string area { get; set; }
            public string nombre { get; set; }
            public int tcamtencuestaid { get; set; }
            public int cnt_preguntas { get; set; }
            public List<Pregunta> preguntas { get; set; }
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

        public RequestDetalleEncuesta(string uri, Action callback, string loadingLabel = "") : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            // The null check, together with clearing callback below, means a repeated call finds
            // no callback and does nothing.
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }
    }
}
