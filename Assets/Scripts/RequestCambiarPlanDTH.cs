/*
 * Posts a DTH plan change and hands genericHandler a GenericRootObject built from the reply's
 * codResultado, mostrar and descripcion, with the token slot null, plus the caller's callback. The
 * body model carries the current and new plan codes, the new plan amount, tipoCambio, numVirtual,
 * usuario and a NotificaCobro. The reply model is mensaje alone, and conReintentos is false.
 */
using System;
using Scripts.Data;

public class RequestCambiarPlanDTH : RequestPostOperacion
{

    public RequestCambiarPlanDTH(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
    {
        conReintentos = false;
        init<RootObject>();
    }


    public override void webRequestParsedCallback()
    {
        RootObject o = (RootObject)rootObject;
        if (o != null && o.mensaje != null)
        {
            // Server text is forwarded unchanged; no local label replaces it on success.
            genericHandler(new GenericRootObject(null, o.mensaje.codResultado,
                    o.mensaje.mostrar, o.mensaje.descripcion), callback);
        }
        else
        {
            // Reached when nothing was parsed or the reply lacked mensaje; all four values are
            // null.
            genericHandler(new GenericRootObject(null, null, null, null), callback);
        }
        // Cleared after either branch so this request does not keep the caller's action.
        callback = null;
    }

    //PostData
    public class NotificaCobro
    {
        public NotificaCobro()
        {
        }

        public string codCliente { get; set; }
        public string codResolucion { get; set; }
        public string desResolucion { get; set; }
        public string fechaPro { get; set; }
        public string numAut { get; set; }
        public string pan { get; set; }
        public string tipoCobro { get; set; }
    }

    public class PostData
    {
        public PostData()
        {
        }

        public string codPais { get; set; }
        public string numTelefono { get; set; }
        public string version { get; set; }
        public string token { get; set; }
        public string canal { get; set; }
        public string codPlanActual { get; set; }
        public string codPlanNuevo { get; set; }
        /// <summary>
        /// The amount travels here. This class's NotificaCobro, unlike those in
        /// RequestCambiarDireccionDTH and RequestCompraEquipoDTH, has no monto field.
        /// </summary>
        public string montoPlanNuevo { get; set; }
        public string tipoCambio { get; set; }
        public string numVirtual { get; set; }
        public string usuario { get; set; }
        public NotificaCobro notificaCobro { get; set; }
    }

    //Response

    public class Mensaje
    {
        public Mensaje()
        {
        }

        public string codResultado { get; set; }
        public string mostrar { get; set; }
        public string descripcion { get; set; }
        public string origen { get; set; }
        public string clase { get; set; }
        public string metodo { get; set; }
        public string modulo { get; set; }
        public string excepcion { get; set; }
        public string tuxedoEjecutado { get; set; }
        public string tuxedoRespuesta { get; set; }
        public string estadoRecarga { get; set; }
        public string tipoExcepcion { get; set; }
    }

    public class RootObject
    {
        public RootObject()
        {
        }

        public Mensaje mensaje { get; set; }
    }
}
