/*
 * Describes a reply holding pop-up notifications and, once it is parsed, only runs the caller's
 * callback. RootObject.retorno is a list in which each Retorno is one notification, and
 * webRequestParsedCallback leaves all of it unread.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestPopUpNotificaciones : RequestActualizacion
    {
        public class Retorno
        {
            public Retorno()
            {
            }

            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            /// <summary>
            /// Ids, the read flag and dates are all strings. RequestLeerNotificacion's Retorno
            /// shares most of these fields but lacks num_telefono, mensaje_notificacion,
            /// tipo_push_notificacion and valor_notificacion, and has a tipo field that this class
            /// lacks.
            /// </summary>
            public string tcamtpushnotid { get; set; }
            public string num_telefono { get; set; }
            public string asunto { get; set; }
            public string cuerpo { get; set; }
            public string leido { get; set; }
            public string fechaProgramada { get; set; }
            public string img64 { get; set; }
            public string mensaje_notificacion { get; set; }
            public string url { get; set; }
            public string tipo_push_notificacion { get; set; }
            public string valor_notificacion { get; set; }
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
            public List<Retorno> retorno { get; set; }
        }

        public RequestPopUpNotificaciones(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            // codResultado is not checked here. The null test and the clearing below make a repeat
            // call do nothing.
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }
    }
}
