/*
 * Sends an authentication request whose reply is parsed as RequestLoginUsuario.Info. On
 * codResultado "0" it calls performLogin first, then always forwards the token and message to
 * genericHandler along with operationType and the callback.
 */
namespace Scripts.JsonModels.Operacion
{
    using System;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestAutenticarInfoClientePermisos : RequestOperacion
    {
        public RequestAutenticarInfoClientePermisos(string uri, Action callback, string loadingLabel, bool isMobileConnect) : base(uri, callback, loadingLabel, null, false)
        {
            conReintentos = true;
            this.isMobileConnect = isMobileConnect;
            init<RequestLoginUsuario.Info>();
        }

        bool isMobileConnect{get;set;}

        public override void webRequestParsedCallback()
        {
            RequestLoginUsuario.Info o=(RequestLoginUsuario.Info)rootObject;
            if(o!=null && o.mensaje!=null){
                if(o.mensaje.codResultado!=null&&o.mensaje.codResultado.Equals("0")){
                    // isMobileConnect chooses the arguments. When true it passes o.permisos and
                    // false; when false it passes null and true. For example, a mobile-connect
                    // reply with code "0" calls performLogin(o, o.permisos, false).
                    performLogin(o, isMobileConnect?o.permisos:null, !isMobileConnect);
                }
                // Runs for every code, and comes after performLogin when that ran.
                genericHandler(new GenericRootObject(o.token, o.mensaje.codResultado, o.mensaje.mostrar, o.mensaje.descripcion, operationType), callback);
            }else{
                genericHandler(new GenericRootObject(null, null, null, null, operationType), callback);
            }
            callback=null;
        }

    }
}
