/*
 * Describes the reply to reading a notification and, once it is parsed, only runs the caller's
 * callback. Unlike RequestPopUpNotificaciones, RootObject.retorno here is a single Retorno rather
 * than a list.
 */
using System;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class RequestLeerNotificacion : RequestActualizacion
    {
        public class Retorno
        {
            public Retorno()
            {
            }

            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            /// <summary>
            /// The id and the leido flag arrive as strings, so a test of either must compare text
            /// rather than a bool or a number.
            /// </summary>
            public string tcamtpushnotid { get; set; }
            public string asunto { get; set; }
            public string leido { get; set; }
            public string tipo { get; set; }
            public string fechaProgramada { get; set; }
            public string cuerpo { get; set; }
            public string img64 { get; set; }
            public string url { get; set; }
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

        public RequestLeerNotificacion(string uri, Action callback, string loadingLabel) : base(uri, callback, loadingLabel)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            throw new NotImplementedException();
        }

        public override void webRequestParsedCallback()
        {
            // rootObject is not inspected, so codResultado and estado are not checked here.
            // Clearing callback afterwards turns a repeat call into a no-op.
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }
    }
}
