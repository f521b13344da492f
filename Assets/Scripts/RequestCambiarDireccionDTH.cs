/*
 * Posts a DTH address change and reports the parsed reply to genericHandler with the caller's
 * callback. The class sits in the global namespace. Its reply model holds only mensaje, so the
 * token slot of GenericRootObject is null in every case. The request model nests NotificaCobro
 * inside CambioVivienda inside PostData, pairing the new region, province, city, comuna and
 * installation address (each as a code and a description) with charge details. conReintentos is
 * false.
 */
using System;
using Scripts.Data;

public class RequestCambiarDireccionDTH : RequestPostOperacion
{
    public RequestCambiarDireccionDTH(string uri, Action callback, string postData, string loadingLabel) : base(uri, callback, postData, loadingLabel)
    {
        conReintentos = false;
        init<RootObject>();
    }


    public override void webRequestParsedCallback()
    {
        RootObject o = (RootObject)rootObject;
        if (o != null && o.mensaje != null)
        {
            // The first argument is null because RootObject has no token property; only the three
            // message fields are forwarded.
            genericHandler(new GenericRootObject(null, o.mensaje.codResultado,
                    o.mensaje.mostrar, o.mensaje.descripcion), callback);
        }
        else
        {
            // Reached when parsing gave nothing or the reply lacked mensaje.
            genericHandler(new GenericRootObject(null, null, null, null), callback);
        }
        // Cleared after either branch so the request no longer holds the caller's action.
        callback = null;
    }

    //PostData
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
        public string ventaId { get; set; }
        /// <summary>
        /// The charge notice is not a direct field of PostData; it sits at
        /// cambioVivienda.notificaCobro.
        /// </summary>
        public CambioVivienda cambioVivienda { get; set; }
    }
    public class NotificaCobro
    {
        public NotificaCobro()
        {
        }

        public string codCliente { get; set; }
        public string codResolucion { get; set; }
        public string desResolucion { get; set; }
        public string fechaPro { get; set; }
        public string monto { get; set; }
        public string numAut { get; set; }
        public string pan { get; set; }
        public string tipoCobro { get; set; }
    }

    public class CambioVivienda
    {
        public CambioVivienda()
        {
        }

        public string usuario { get; set; }
        public string observaciones { get; set; }
        public string codRegion { get; set; }
        public string desRegion { get; set; }
        public string codProvincia { get; set; }
        public string desProvincia { get; set; }
        public string codCiudad { get; set; }
        public string desCiudad { get; set; }
        public string codComuna { get; set; }
        public string desComuna { get; set; }
        public string direccionInstalacion { get; set; }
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
