/*
 * Parses the login response and decides which of several outcomes it signals.
 * webRequestParsedCallback first resets Session.esCybenoTv, then tests, in order, a fixed set of
 * error codes, a non-empty retorno list, and a full success. The first two call the callback
 * directly. Success stores the login data through performLogin and then hands a GenericRootObject
 * plus the callback to genericHandler. Anything else goes to genericHandler with the server's
 * error text or with all nulls, and every path clears callback afterwards.
 */
namespace Scripts.JsonModels.Operacion {
    using System;
    using System.Collections.Generic;
    using Scripts.Data;
    using Scripts.DataModels;

    public class RequestLoginUsuario : RequestOperacion {

        /// <summary>
        /// The optional titulo and forceHideLoadingIcon go straight to the base; unlike the other
        /// operations here, no retry or cache flag is set before RootObject is registered as the
        /// parse target.
        /// </summary>
        public RequestLoginUsuario(string uri, Action callback, string loadingLabel, string titulo = null, bool forceHideLoadingIcon = false)
            : base(uri, callback, loadingLabel, titulo, forceHideLoadingIcon) {
            this.init<RootObject>();
        }

        /// <summary>
        /// The order of the checks matters: an error code or a retorno list returns before the
        /// success test, so a response that carries info together with a listed cod_error is never
        /// treated as a login.
        /// </summary>
        public override void webRequestParsedCallback ()
		{
            // rootObject is null when nothing was parsed, and that case falls through to the
            // all-null handler at the end.
            RootObject r = (RootObject)rootObject;
            // Reset on every response so a value left from an earlier call does not carry into
            // this one.
            Session.esCybenoTv = esCybenoTvState.noCybenoTv;

            if (r != null) {
                // These five codes skip genericHandler entirely. The callback runs without any
                // GenericRootObject, so callers must inspect rootObject to tell which case
                // occurred. Other non-zero codes continue to the checks below.
                if ((r.cod_error == -9405) || (r.cod_error == -9408) || (r.cod_error == -9419) || (r.cod_error == -9418) || (r.cod_error == -9502)) {
                    if (callback != null)
                        callback();
                    // Cleared right after use so no later step in this object can run it a second
                    // time.
                    callback = null;
                    return;
                }

                // A non-empty retorno list is also handed back raw through the callback. An empty
                // list (Count 0) or a missing one continues to the success test.
                if ((r.retorno != null) && (r.retorno.Count > 0)) {
                    if (callback != null)
                        callback();
                    callback = null;
                    return;
                }

                if ((r.info != null) || (Session.esCybenoTv != esCybenoTvState.noCybenoTv)) {
                    // Success needs info.mensaje and its codResultado to be present and cod_error
                    // to equal 0. cod_error is an int, so a response without that key still reads
                    // as 0 here.
                    if ((r.info.mensaje != null) && (r.info.mensaje.codResultado != null) && (r.cod_error == 0)) {

                        // Stored upper-cased with the invariant culture, so later text comparisons
                        // do not depend on the device locale. A missing value leaves the previous
                        // Session value untouched.
                        if (r.tipoClienteDTH != null)
                            Session.tipoClienteDTH = r.tipoClienteDTH.ToUpperInvariant();

                        // When usuario sits at the root instead of inside info, it is copied in,
                        // so performLogin finds it in one place.
                        if ((r.info.usuario == null) && (r.usuario != null))
                            r.info.usuario = r.usuario;

                        // The permissions passed here come from the root's permisosUsuario, not
                        // from info.permisosUsuario. performLogin runs before genericHandler
                        // receives the callback.
                        performLogin(r.info, r.permisosUsuario);
                        genericHandler(new GenericRootObject( r.info.token,
                                                              r.info.mensaje.codResultado,
                                                              r.info.mensaje.mostrar,
                                                              r.info.mensaje.descripcion ),
                                       callback);

                        callback = null;
                        return;
                    }
                }

                // Failure with server text: cod_error becomes the result code string and mostrar
                // is forced to "1". For example, cod_error -12 with descripcionError "x" gives
                // ("-12", "1", "x") and a null token.
                if (!String.IsNullOrEmpty(r.descripcionError)) {
                    genericHandler(new GenericRootObject (null, r.cod_error.ToString (), "1", r.descripcionError), callback);
                } else {
                    // No description: every field is null, the same as for an unparsed response.
                    genericHandler(new GenericRootObject (null, null, null, null), callback);
                }
            } else
                genericHandler(new GenericRootObject(null, null, null, null), callback);

            callback = null;
		}



        /// <summary>
        /// One record of the retorno list. intentos_fallidos_na is nullable, so it stays null when
        /// the key is absent instead of reading as 0.
        /// </summary>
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
            public int num_abonado { get; set; }
            public int num_celular { get; set; }
            public string nombre_cuenta { get; set; }
            public string nombre_cliente { get; set; }
            public int cod_tipo { get; set; }
            public int cod_segmento { get; set; }
            public string des_segmento { get; set; }
            public int es_piloto { get; set; }
            public int numero_padre { get; set; }
            public string estado { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string uso { get; set; }
            public string cod_categoria { get; set; }
            public string des_categoria { get; set; }
            public int? intentos_fallidos_na { get; set; }
        }

        public class ElementoPermiso
        {
            public ElementoPermiso()
            {
            }

            public int secelementoid { get; set; }
            public int sectipoelementoid { get; set; }
            public int secaplicacionid { get; set; }
            public int secelementoid_padre { get; set; }
            public string nombre { get; set; }
            public string etiqueta { get; set; }
            public string descripcion { get; set; }
            public string estado { get; set; }
        }

        public class Permiso
        {
            public Permiso()
            {
            }

            public int Secpermisoperfilid { get; set; }
            public ElementoPermiso elementoPermiso { get; set; }
            public string permiso { get; set; }
            public bool heredado { get; set; }
        }

        /// <summary>
        /// Only codResultado, mostrar and descripcion are forwarded to GenericRootObject by the
        /// callback above; the other fields are parsed but not read in this file.
        /// </summary>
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

        /// <summary>
        /// The login payload handed to performLogin; its usuario may be filled from
        /// RootObject.usuario just before that call. Amounts here are double, while RootObject
        /// declares the same-named amounts as int.
        /// </summary>
        public class Info
        {
            public Info()
            {
            }

            public Mensaje mensaje { get; set; }
            public string codUso { get; set; }
            public string correoCliente { get; set; }
            public string codCiclo { get; set; }
            public string codCliente { get; set; }
            public string codCuenta { get; set; }
            public string numAbonado { get; set; }
            public string codPrestacion { get; set; }
            public string codPlan { get; set; }
            public string desPlan { get; set; }
            public string token { get; set; }
            public string nombreCliente { get; set; }
            public string codSituacion { get; set; }
            public string esEmpresa { get; set; }
            public string aplicaPortSaldos { get; set; }
            public string tipoPlanSmart { get; set; }
            public string pospagoPrep { get; set; }
            public string aplicaBloqueoNav { get; set; }
            public string aplicaTugo { get; set; }
            public double costoPasaSaldo { get; set; }
            public string codBolsaPasoSaldo { get; set; }
            public double montoMinRecargaSOS { get; set; }
            public double montoMaxRecargaSOS { get; set; }
            public string aplicaPlanMedida { get; set; }
            public string numTelefono { get; set; }
            public string esFullStack { get; set; }
            public string tipoClienteDTH { get; set; }
            public string cuenta { get; set; }
            public string codPlanAA { get; set; }
            public string codPlanSCL { get; set; }
            public Usuario usuario { get; set; }
            public List<Permiso> permisos { get; set; }
            public List<Permiso> permisosUsuario { get; set; }
        }

        public class Usuario
        {
            public Usuario()
            {
            }

            public int secusuarioid { get; set; }
            public string usuario { get; set; }
            public string nombre { get; set; }
            public string apellido { get; set; }
            public string clave { get; set; }
            public string email { get; set; }
            public int expira { get; set; }
            public int bloqueado { get; set; }
            public int intentos_fallidos { get; set; }
            public string creado_el { get; set; }
            public string creado_por { get; set; }
            public string estado { get; set; }
            public int usuario_ldap { get; set; }
            public string area { get; set; }
            public string tipo_usuario { get; set; }
        }

        public class OrdenesServicio
        {
            public OrdenesServicio()
            {
            }

            public string id_orden_servicio { get; set; }
            public string id_venta { get; set; }
            public string estado { get; set; }
            public string creado_el { get; set; }
        }

        /// <summary>
        /// Root of the login response. Besides info, it repeats many of info's fields at the top
        /// level. The callback reads cod_error, retorno, info, usuario, tipoClienteDTH,
        /// permisosUsuario and descripcionError. ordenesServicio uses the type nested in
        /// RequestObtenerOrdenesServicioDTH rather than the OrdenesServicio declared in this class.
        /// </summary>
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
            public Info info { get; set; }
            public Usuario usuario { get; set; }
            public List<Retorno> retorno { get; set; }
            public List<RequestObtenerOrdenesServicioDTH.OrdenesServicio> ordenesServicio { get; set; }

            public string codUso { get; set; }
            public string correoCliente { get; set; }
            public string codCiclo { get; set; }
            public string codCliente { get; set; }
            public string codCuenta { get; set; }
            public string numAbonado { get; set; }
            public string codPrestacion { get; set; }
            public string codPlan { get; set; }
            public string desPlan { get; set; }
            public string token { get; set; }
            public string nombreCliente { get; set; }
            public string codSituacion { get; set; }
            public string esEmpresa { get; set; }
            public string aplicaPortSaldos { get; set; }
            public string tipoPlanSmart { get; set; }
            public string pospagoPrep { get; set; }
            public string aplicaBloqueoNav { get; set; }
            public string aplicaTugo { get; set; }
            public int costoPasaSaldo { get; set; }
            public string codBolsaPasoSaldo { get; set; }
            public int montoMinRecargaSOS { get; set; }
            public int montoMaxRecargaSOS { get; set; }
            public string aplicaPlanMedida { get; set; }
            public string numTelefono { get; set; }
            public string tipoClienteDTH { get; set; }
            public string codPlanAA { get; set; }
            public string codPlanSCL { get; set; }
            public Mensaje mensaje { get; set; }
            public List<Permiso> permisos { get; set; }
            public List<Permiso> permisosUsuario { get; set; }
        }

    }
}
