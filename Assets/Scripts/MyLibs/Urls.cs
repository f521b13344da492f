/*
 * Builds the request paths the app sends to its back-end services, plus one absolute WhatsApp send
 * link, as plain strings. Nearly all of them are relative paths under /admon or /director. Each
 * method only joins or formats text, and none of them sends a request; getUrlParametro also writes
 * its path to the Unity log. Most methods read the signed-in context from the static Session at
 * call time (country code, phone, token, email, flags) and device data from MyHelpers, so Session
 * must already hold those values before a path is built. User text usually goes through
 * Uri.EscapeDataString, sometimes followed by MyHelpers.cleanInput. Several methods read
 * Bootstrap.Script.pushManager.devToken with no null check, so pushManager must be assigned before
 * they run.
 */
using System;
using UnityEngine;
using System.Linq;
using Scripts.DataModels;

namespace Scripts.MyLibs
{
    /// <summary>
    /// Static class with no fields of its own. Every value comes from parameters or is read fresh
    /// from Session, MyHelpers, FechaActualizacionModel or Bootstrap.Script on each call, so the
    /// same method returns a different path once the session changes.
    /// </summary>
    public static class Urls
    {
        #region Seguridad
        /// <summary>
        /// codPais is appended exactly as given, with no escaping. A value containing a slash or a
        /// reserved character would change the path's segment structure, so callers must pass a
        /// plain code.
        /// </summary>
        public static string getUrlObtenerConfiguracion(string codPais)
        {
            return "/admon/moduloseguridad/obtenerConfiguracion/" + codPais;
        }

        /// <summary>
        /// Only usuario is escaped. numero and codPais go in raw, and the path ends with the fixed
        /// channel literal that most methods here hard-code.
        /// </summary>
        public static string getUrlRecordarPin(string numero, string usuario, string codPais)
        {
            return "/admon/moduloseguridad/recordarPin/" + numero + "/" + Uri.EscapeDataString(usuario) + "/" + codPais + "/ELREVAN";
        }

        /// <summary>
        /// Each name and the password are escaped first and then passed to MyHelpers.cleanInput, so
        /// cleanInput sees percent-encoded text, not the raw input. migrarCuenta and codPais are
        /// raw. ambiente defaults to the same channel literal that the other methods hard-code, and
        /// a caller can override it.
        /// </summary>
        public static string getUrlRegistroUsuario(string correo, string nombre, string apellido, string contrasena, string migrarCuenta, string codPais, string ambiente = "ELREVAN")
        {
            return "/admon/moduloseguridad/crearUsuario/"
                    + Uri.EscapeDataString(correo) + "/"
                    + MyHelpers.cleanInput(Uri.EscapeDataString(nombre)) + "/"
                    + MyHelpers.cleanInput(Uri.EscapeDataString(apellido)) + "/"
                    + MyHelpers.cleanInput(Uri.EscapeDataString(contrasena)) + "/"
                    + migrarCuenta + "/" + codPais + "/"
                    + ambiente;
        }

        /// <summary>
        /// codPais is an int here and is turned into text with ToString, while
        /// getUrlObtenerConfiguracion takes it as a string. The PIN gets the same escape-then-clean
        /// treatment that passwords get in getUrlRegistroUsuario.
        /// </summary>
        public static string getUrlValidarPinAfiliado(string correo, string numero, string pin, int codPais)
        {
            return "/admon/moduloseguridad/validarPin/" + Uri.EscapeDataString(correo) + "/" + numero + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(pin)) + "/" + codPais.ToString() + "/ELREVAN";
        }

        /// <summary>
        /// The segment order differs from its siblings: the channel literal comes before the
        /// country code instead of closing the path. Only the email is escaped.
        /// </summary>
        public static string getUrlAgregarNumero(string correo, string numero, string numeroPadre, string nombre, int codPais)
        {
            return "/admon/moduloseguridad/asignarNumero/" + Uri.EscapeDataString(correo) + "/" + numero + "/" + numeroPadre + "/ELREVAN" + "/" + codPais.ToString();
        }

        public static string getUrlRecuperarContrasena(string correoUsuario, string codPais)
        {
            return "/admon/moduloseguridad/recordarClave/" + Uri.EscapeDataString(correoUsuario) + "/" + codPais;
        }

        /// <summary>
        /// Only the number comes from the caller; email and country come from Session. The first
        /// segment is a literal "%20" and a literal "false" sits after the email, giving
        /// eliminarNumero/%20/{numero}/{email}/false/{country}/ followed by the channel.
        /// </summary>
        public static string getUrlEliminarNumeroAfiliado(string numero)
        {
            return "/admon/moduloseguridad/eliminarNumero/%20" + "/" + numero + "/" + Uri.EscapeDataString(Session.email) + "/" + "false" + "/" + Session.codPais.ToString() + "/ELREVAN";
        }

        /// <summary>
        /// usuario is escaped, so an email with "@" or "+" stays inside one segment. codPais is
        /// raw.
        /// </summary>
        public static string getUrlObtenerNumeros(string usuario, string codPais)
        {
            return "/admon/moduloseguridad/obtenerNumeros/" + Uri.EscapeDataString(usuario) + "/" + codPais;
        }

        /// <summary>
        /// Both the current and the new password are escaped and then cleaned, while the user is
        /// only escaped. Unlike most methods, this path has no country or channel segment.
        /// </summary>
        public static string getUrlCambioContrasena(string usuario, string claveActual, string claveNueva)
        {
            return "/admon/moduloseguridad/cambioClave/" + Uri.EscapeDataString(usuario) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(claveActual)) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(claveNueva));
        }
        #endregion


        /// <summary>
        /// Country comes from Session, then the number, then a fixed "1234" segment and the
        /// channel. Device brand, model, OS and app version are each escaped and then cleaned. The
        /// device identifier goes in the ?id= query, not in the path.
        /// </summary>
        public static string getUrlPermisosEmpresasMobileConnect(string numeroMC)
        {
            return "/director/loginv2/autenticarinfoclientepermisos/" + Session.codPais.ToString() + "/" + numeroMC + "/1234/ELREVAN/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerMarca())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerModelo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.versionApp)) + "?id=" + Uri.EscapeDataString(Session.DeviceIdentifier);
        }

        /// <summary>
        /// Every value is joined without escaping. The version comes from Session.versionApps, not
        /// from the MyHelpers.versionApp used by the other methods, and the raw session token
        /// closes the path.
        /// </summary>
        public static string getUrlPaquetesTerceros(string idPaquete, string numTercero)
        {
            return "/director/paquetes/comprapaquetetercero/" + Session.codPais + "/" + Session.telefono + "/" + idPaquete + "/" + numTercero + "/ELREVAN/" + Session.versionApps + "/" + Session.token;
        }

        #region Notificaciones
        /// <summary>
        /// Sends no token or channel, only the session's country and phone, so it can be built as
        /// soon as those two are set.
        /// </summary>
        public static string getUrlBuzonNotificaciones()
        {
            return "/admon/serviciosadmon/listadoNotificaciones/" + Session.codPais + "/" + Session.telefono;
        }

        /// <summary>
        /// notificacionId is appended raw after the session's country and phone, the same shape
        /// getUrlEliminarNotificacion uses.
        /// </summary>
        public static string getUrlLeerNotificacion(string notificacionId)
		{
			return "/admon/serviciosadmon/leerNotificacion/" + Session.codPais + "/" + Session.telefono + "/" + notificacionId;
		}
        #endregion
        
        
        #region Formularios
        
        /// <summary>
        /// The offset comes from a case-insensitive compare: "empresas" in any case gives 2000,
        /// "dth" gives 3000, and anything else keeps 1000. The sum is the key for
        /// FechaActualizacionModel.getFechaActualizacion, so each channel of a country has its own
        /// stored stamp. For example, codPais 100 with canal "DTH" looks up key 3100.
        /// </summary>
        public static string getUrlActualizacion(int codPais, string canal = "ELREVAN")
        {
            int complemento = 1000; // MOVIL
            if (canal.ToUpperInvariant().Equals("EMPRESAS"))
                complemento = 2000; // EMPRESAS
            else if (canal.ToUpperInvariant().Equals("DTH"))
                complemento = 3000; // DTH

            string dt = FechaActualizacionModel.getFechaActualizacion(codPais + complemento);

            // This compare is case-sensitive. Only the exact text "ELREVAN" takes the V2 path,
            // which has no channel segment. Any other value, including lower-case "elrevan" (which
            // kept offset 1000 above), takes V3 with the escaped channel. For example, 100 with
            // "Empresas" and stamp dt gives catalogosverV3/100/Empresas/dt.
            if (canal.Equals("ELREVAN"))
            {
                return "/admon/serviciosadmon/catalogosverV2/" + codPais + "/" + dt;
            }
            else
            {
                return "/admon/serviciosadmon/catalogosverV3/" + codPais + "/" + Uri.EscapeDataString(canal) + "/" + dt;
            }

        }

        public static string getUrlActualizacionMontoRecarga(int codPais)
        {
            return "/admon/serviciosadmon/montorecarga/" + codPais;
        }

        /// <summary>
        /// The channel is picked by priority: a DTH login wins over the empresas flag, and
        /// otherwise the default literal is used. Full stack then appends "FS". For example, an
        /// empresas user with esFullStack gives "EmpresasFS", and a user with neither flag but full
        /// stack gives "ELREVANFS".
        /// </summary>
        public static string getUrlActualizacionPaquetes(int codPais)
        {
            string canal = "ELREVAN";
            if (Scripts.DataModels.Session.esCybenoTv == esCybenoTvState.loginDTH)
                canal = "DTH";
            else if (Scripts.DataModels.Session.esUsuarioEmpresas == true)
                canal = "Empresas";

            if (Session.esFullStack)
                canal += "FS";

            // The OS name and a literal "-999" segment go in raw. Joining codEquipo with
            // string.Empty turns it into text before escaping, so a null reference becomes an
            // empty segment rather than an exception. codPrestacion and codPlan are escaped.
            return "/admon/serviciosadmon/paquetesV5/" + codPais + "/" + canal + "/" + MyHelpers.obtenerSistemaOperativo() + "/-999/" + Uri.EscapeDataString(Session.codEquipo + string.Empty) + "/" + Uri.EscapeDataString(Session.codPrestacion) + "/" + Uri.EscapeDataString(Session.codPlan);
        }

        public static string getUrlRealizarEncuesta(int codPais, string numAbonado)
        {
            return "/admon/serviciosadmon/realizarEncuesta/" + codPais + "/" + numAbonado;
        }

        public static string getUrlDetalleEncuesta()
        {
            return "/admon/serviciosadmon/detalleEncuesta/" + Session.codPais;
        }

        /// <summary>
        /// codPais and encuestaId are numbers and go in raw. The codes are escaped, and the client
        /// name and answer string are escaped and then cleaned. Escaping turns any "/" inside
        /// cadenaRespuestas into %2F, so the answers stay a single segment.
        /// </summary>
        public static string getUrlGuardarEncuesta(int codPais, int encuestaId, string codCliente, string numAbonado, string nombreCliente, string numTelefono, string codSituacion, string cadenaRespuestas)
        {
            return "/admon/serviciosadmon/guardarEncuesta/" + codPais + "/"
                            + encuestaId + "/"
                            + Uri.EscapeDataString(codCliente) + "/"
                            + Uri.EscapeDataString(numAbonado) + "/"
                            + MyHelpers.cleanInput(Uri.EscapeDataString(nombreCliente)) + "/"
                            + Uri.EscapeDataString(numTelefono) + "/"
                            + Uri.EscapeDataString(codSituacion) + "/"
                            + MyHelpers.cleanInput(Uri.EscapeDataString(cadenaRespuestas))
                            ;
        }

        /// <summary>
        /// Takes no parameters and reads no session state, so it can be built before sign-in.
        /// </summary>
        public static string getUrlVersionApp()
        {
            return "/admon/serviciosadmon/versionapp";
        }

        /// <summary>
        /// Same country/phone/id shape as getUrlLeerNotificacion; only the action name differs.
        /// </summary>
        public static string getUrlEliminarNotificacion(string notificacionId)
		{
			return "/admon/serviciosadmon/eliminaNotificacion/" + Session.codPais + "/" + Session.telefono + "/" + notificacionId;
		}

        /// <summary>
        /// The V2 notification listing takes the same two session values as
        /// getUrlBuzonNotificaciones and nothing else.
        /// </summary>
        public static string getUrlPopUpNotificacion()
        {
            return "/admon/serviciosadmon/listadoNotificacionesV2/" + Session.codPais + "/" + Session.telefono;
        }

        /// <summary>
        /// Sends the numeric OS id from obtenerIdSistemaOperativo, not the OS name. codCliente,
        /// numAbonado, estado, codEquipo and diasNotificacion are raw. The device id is escaped,
        /// and the push token is escaped and cleaned. devToken is read straight off pushManager, so
        /// pushManager must exist first.
        /// </summary>
        public static string getUrlAlertaFactura(string diasNotificacion, string estado)
        {
            return "/admon/serviciosadmon/suscripcionAlertaFacturas/" + Session.codPais + "/" + MyHelpers.obtenerIdSistemaOperativo() + "/" + Session.codCliente + "/" + Session.numAbonado + "/" + Scripts.DataModels.Session.telefono + "/" + estado + "/" + Uri.EscapeDataString(Scripts.DataModels.Session.DeviceIdentifier) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(Bootstrap.Script.pushManager.devToken)) + "/" + Session.codEquipo + "/" + diasNotificacion;
        }

        /// <summary>
        /// Latitude and longitude default to 0 and then render as "0". The invariant culture keeps
        /// "." as the decimal mark on every device locale, so -12.5f is sent as "-12.5" and never
        /// as "-12,5". Like getUrlAlertaFactura, it needs pushManager assigned.
        /// </summary>
        public static string getUrlGeofencing(string estado, float latitud = 0, float longitud = 0)
        {
            return "/admon/serviciosadmon/geofencing/" + Session.codPais + "/" + MyHelpers.obtenerIdSistemaOperativo() + "/" + Scripts.DataModels.Session.telefono + "/" + estado + "/" + Uri.EscapeDataString(Scripts.DataModels.Session.DeviceIdentifier) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(Bootstrap.Script.pushManager.devToken)) + "/" + latitud.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + longitud.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }        



        /// <summary>
        /// This is the common signed-in shape: session country and phone raw, then the channel
        /// literal, then the escaped app version, with the escaped session token last.
        /// </summary>
        public static string getUrlFacturasNoCiclo()
        {
            return "/director/consultasaldos/consultadocumentos/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }


        /// <summary>
        /// Takes the country as an int parameter, so it does not depend on Session being filled.
        /// </summary>
        public static string getUrlActualizacionHorasPaquetes(int codPais)
        {
            return "/admon/serviciosadmon/horasSuscripcion/" + codPais;
        }        

        /// <summary>
        /// codPlanAA is trimmed before the length check, so an empty or whitespace-only value
        /// becomes the literal "-999". Trim is called on it directly, so it must not be null.
        /// codPlanSCL is escaped as is.
        /// </summary>
        public static string getUrlObtenerOfertaPersonalizada()
        {
            return "/admon/serviciosadmon/ofertaPersonalizada/" + Session.codPais + "/ELREVAN/" + Scripts.DataModels.Session.telefono + "/" + Uri.EscapeDataString(Session.codPlanSCL) + "/" + Uri.EscapeDataString((Session.codPlanAA.Trim().Length > 0 ? Session.codPlanAA : "-999"));
        }

        /// <summary>
        /// valoracion is an int and goes in raw. The OS name, OS version, brand, model and app
        /// version follow in that order, each escaped and then cleaned.
        /// </summary>
        public static string getUrlValoracionApp(int valoracion)
        {
            return "/admon/serviciosadmon/valoracionApp/" + Session.codPais + "/" + Scripts.DataModels.Session.telefono + "/" + valoracion + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerVersionSistemaOperativo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerMarca())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerModelo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.versionApp)) ;
        }
        /// <summary>
        /// A fixed path with no session values.
        /// </summary>
        public static string getUrlObtenerTiemposCache()
        {
            return "/admon/serviciosadmon/obtenerTiemposCache";
        }

        /// <summary>
        /// codArea is raw. getMigrationUrlAppStore below has the same shape and differs only in the
        /// action name.
        /// </summary>
        public static string getMigrationUrlPlayStore(string codArea)
        {
            return "/director/migration/getMigrationURLPlayStore/" + codArea;
        }

        public static string getMigrationUrlAppStore(string codArea)
        {
            return "/director/migration/getMigrationURLAppStore/" + codArea;
        }
        /// <summary>
        /// This uses Session.numeroPiloto, not Session.telefono. The app version, agrupacion and
        /// nombreParametro are all raw.
        /// </summary>
        public static string getUrlParametro(string agrupacion, string nombreParametro)
        {
            // Logs the exact text returned on the next line, so any edit to the path has to be
            // made in both expressions to keep the log accurate.
            UnityEngine.Debug.Log("/director/commons/getParameter/" + Session.codPais + "/" + Session.numeroPiloto + "/ELREVAN/" + MyHelpers.versionApp + "/" + agrupacion + "/" + nombreParametro);
            return "/director/commons/getParameter/" + Session.codPais + "/" + Session.numeroPiloto + "/ELREVAN/" + MyHelpers.versionApp + "/" + agrupacion + "/" + nombreParametro;
        }

        #endregion
        
        /// <summary>
        /// numProceso and the session token are raw. correo only passes through cleanInput and is
        /// not escaped, while the app version is escaped and then cleaned.
        /// </summary>
        public static string getUrlEnvioFacturaEmail(string numProceso, string correo)
        {
            return "/director/consultasaldos/visualizacionenviodescargafactbitacora/" + Session.codPais + "/" + Session.telefono + "/" + numProceso + "/" + MyHelpers.cleanInput(correo) + "/ELREVAN/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.versionApp)) + "/" + Session.token;
        }

        /// <summary>
        /// Every value, including the token, comes from parameters and goes in raw, so this path
        /// can be built from values not yet stored in Session.
        /// </summary>
        public static string getUrlValidarToken(string codPais, string numero, string token)
        {
            return "/director/login/validatokensesion/" + codPais + "/" + numero + "/ELREVAN/" + token;
        }

        /// <summary>
        /// A fixed "123" segment follows the number. Brand, model and OS are escaped but not
        /// cleaned, the app version is raw, and the escaped device identifier starts the query with
        /// ?id=.
        /// </summary>
        public static string getUrlLoginComplemento(string cod_pais, string numero, bool recibirNotificaciones = false)
        {
            string url = "/director/loginv2/autenticarinfocliente/" + cod_pais + "/" + numero + "/123/ELREVAN/" + Uri.EscapeDataString(MyHelpers.obtenerMarca()) + "/" + Uri.EscapeDataString(MyHelpers.obtenerModelo()) + "/" + Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo()) + "/" + MyHelpers.versionApp + "?id=" + Uri.EscapeDataString(Scripts.DataModels.Session.DeviceIdentifier);
            // The push token is added only when all four hold: the caller asked for it,
            // pushManager exists, devToken is not null, and devToken is not blank after Trim. It
            // uses "&" because the query already began with ?id=.
            if (recibirNotificaciones == true && Bootstrap.Script.pushManager != null && Bootstrap.Script.pushManager.devToken != null && Bootstrap.Script.pushManager.devToken.Trim().Length > 0)
            {
                url += "&notificationToken=" + Uri.EscapeDataString(Bootstrap.Script.pushManager.devToken);
            }
            return url;
        }

        public static string getUrlConsumoPaquete()
        {
            return "/director/miconsumo/consumopaquetemth/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + MyHelpers.versionApp + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Uses no session values at all. Device data is escaped and cleaned, and telefono is
        /// appended raw in the numTelefono query parameter.
        /// </summary>
        public static string getUrlRegistroDescarga(int codPais, string telefono)
        {
            return "/director/conteodescargas/conteodescargas/" + codPais + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerMarca())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerModelo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.obtenerVersionSistemaOperativo())) + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(MyHelpers.versionApp)) + "?numTelefono=" + telefono;
        }

        /// <summary>
        /// Same signed-in shape as getUrlFacturasNoCiclo, under micuenta.
        /// </summary>
        public static string getUrlMiCuenta()
        {
            return "/director/micuenta/cuentaconsumo/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// The timestamp is the local clock in day-month-year hours:minutes:seconds form, escaped
        /// so the space and colons become %20 and %3A. Fixed "/0/1/" follows, where the SinCache
        /// variant sends "/0/0/". A DTH login appends tipoClienteDTH after the token; otherwise
        /// nothing is added.
        /// </summary>
        public static string getUrlSaldoPostpago()
        {
            return "/director/consultasaldos/consultafacturas/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(DateTime.Now.ToLocalTime().ToString("dd-MM-yyyy HH:mm:ss")) + "/0/1/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + (Session.esCybenoTv == esCybenoTvState.loginDTH ? "/" + Session.tipoClienteDTH : string.Empty);
        }

        /// <summary>
        /// Unlike getUrlSaldoPrepagoSinCache, this has no timestamp and no flag segments.
        /// </summary>
        public static string getUrlSaldoPrepago()
        {
            return "/director/consultasaldos/consultasaldoprepago/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Whenever Session.codPais is not 507, the caller's nombreTitular is replaced by "TITULAR"
        /// before use. The amount uses "#00.00" with the invariant culture, so 5.5 becomes "05.50"
        /// and 123.456 becomes "123.46".
        /// </summary>
        public static string getUrlPagoFactura(string telefono, double importe, string numeroTarjeta, string mes, string anio, string cvv, string nombreTarjeta, bool conValidacion, string nombreTitular)
        {
            if (Session.codPais != 507)
                nombreTitular = "TITULAR";
            // conValidacion only picks the endpoint name (pagarcuenta or pagarcuentasinverificar);
            // the segment list is the same in both. Card number, month, year and cvv are raw, the
            // card name and the IP from MyHelpers.getIpAddress are escaped, and the holder name is
            // escaped and then cleaned.
            if (conValidacion)
                return "/director/consultasaldos/pagarcuenta/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(importe.ToString("#00.00", System.Globalization.CultureInfo.InvariantCulture)) + "/" + numeroTarjeta + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(nombreTitular)) + "/" + mes + "/" + anio + "/" + cvv + "/" + Uri.EscapeDataString(nombreTarjeta) + "/" + Uri.EscapeDataString(MyHelpers.getIpAddress()) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);

            return "/director/consultasaldos/pagarcuentasinverificar/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(importe.ToString("#00.00", System.Globalization.CultureInfo.InvariantCulture)) + "/" + numeroTarjeta + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(nombreTitular)) + "/" + mes + "/" + anio + "/" + cvv + "/" + Uri.EscapeDataString(nombreTarjeta) + "/" + Uri.EscapeDataString(MyHelpers.getIpAddress()) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlServiciosAdicionales()
        {
            return "/director/miconsumo/consumopass/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlUltimasRecargas()
        {
            return "/director/recargas/ultimasrecargas/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Mirrors getUrlPagoFactura, including the 507 holder-name rule and the endpoint choice,
        /// but sends an escaped codMonto instead of a formatted amount.
        /// </summary>
        public static string getUrlCompraSaldo(string telefono, string codMonto, string numeroTarjeta, string mes, string anio, string cvv, string nombreTarjeta, bool conValidacion, string nombreTitular)
        {
            if (Session.codPais != 507)
                nombreTitular = "TITULAR";

            if (conValidacion)
                return "/director/recargas/comprarecarga/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(codMonto) + "/" + numeroTarjeta + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(nombreTitular)) + "/" + mes + "/" + anio + "/" + cvv + "/" + Uri.EscapeDataString(nombreTarjeta) + "/" + Uri.EscapeDataString(MyHelpers.getIpAddress()) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);

            return "/director/recargas/comprarecargasinverificar/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(codMonto) + "/" + numeroTarjeta + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(nombreTitular)) + "/" + mes + "/" + anio + "/" + cvv + "/" + Uri.EscapeDataString(nombreTarjeta) + "/" + Uri.EscapeDataString(MyHelpers.getIpAddress()) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// codPaquete is an int and goes in raw, and palabra_clave is escaped. The channel segment
        /// becomes "AMTFS" when Session.esFullStack is set and is the usual literal otherwise.
        /// </summary>
        public static string getUrlCompraPaquetes(int codPaquete, string palabra_clave)
        {
            return "/director/paquetes/comprapaquete/" + Session.codPais + "/" + Session.telefono + "/" + codPaquete + "/" + Uri.EscapeDataString(palabra_clave) + "/" + (Session.esFullStack ? "AMTFS" : "ELREVAN") + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }
        public static string getUrlPaquetesContratados()
        {
            return "/director/paquetes/consultapaquetescontratados/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Same signed-in shape as getUrlMiCuenta, with the consultarservicios action.
        /// </summary>
        public static string getUrlConsultaServicios()
        {
            return "/director/micuenta/consultarservicios/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// estado is an int and goes in raw, and codServicio is escaped. It uses the same
        /// full-stack channel switch as getUrlCompraPaquetes.
        /// </summary>
        public static string getUrlActivarDesactivarServicio(string codServicio, int estado)
        {
            return "/director/micuenta/activardesactivarservicios/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(codServicio) + "/" + estado + "/" + (Session.esFullStack ? "AMTFS" : "ELREVAN") + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlUltimasLlamadas()
        {
            return "/director/micuenta/detallellamadas/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Same signed-in shape, under misservicios.
        /// </summary>
        public static string getUrlNumerosFavoritos()
        {
            return "/director/misservicios/numerosfavoritos/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlEstadoConsultas()
        {
            return "/director/micuenta/consultacasos/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// telefono is the target number and goes in raw after the session phone. The description
        /// is escaped and then cleaned, tipologiaId is an int, and the email is escaped.
        /// </summary>
        public static string getUrlNuevaConsulta(string telefono, string descripcionCaso, int tipologiaId, string email)
        {
            return "/director/micuenta/consultasabiertas/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(descripcionCaso)) + "/" + tipologiaId + "/" + Uri.EscapeDataString(email) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// The OS name is escaped. The path ends in "/" before the query, the push token is
        /// inserted as read with no escaping, and then comes the escaped device id. pushManager is
        /// dereferenced without a check, so it must be assigned.
        /// </summary>
        public static string getUrlActivarTokenNotificaciones(string codPais, string telefono)
        {
            return "/director/login/gestiontoken/" + codPais + "/" + telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo()) + "/?notificationToken=" + Bootstrap.Script.pushManager.devToken + "&id=" + Uri.EscapeDataString(Session.DeviceIdentifier);
        }

        /// <summary>
        /// Same endpoint as the activation path, but the query carries only the device id and there
        /// is no slash before "?". Whether notificationToken is present is the only thing that
        /// tells the two apart.
        /// </summary>
        public static string getUrlDesActivarTokenNotificaciones(string codPais, string telefono)
        {
            return "/director/login/gestiontoken/" + codPais + "/" + telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo()) + "?id=" + Uri.EscapeDataString(Session.DeviceIdentifier);
        }

        public static string getUrlESPNPlay()
        {
            return "/director/espn/play/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlMisConsumos()
        {
            return "/director/miconsumo/consumogeneral/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Same signed-in shape under recargas. The run of spaces in the expression does not change
        /// the result.
        /// </summary>
        public static string getUrlSaldoDatosPortar()
        {
            return "/director/recargas/getsaldodatoportar/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp)									   + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// tipo is an int. cantidad is formatted "0.00" in the invariant culture, so 2.5f becomes
        /// "2.50" and 3f becomes "3.00". Unlike most paths, the app version comes before these
        /// values and the token still closes the path.
        /// </summary>
        public static string getUrlCalcualrSaldoDatosPortar(int tipo, float cantidad)
        {
            return "/director/recargas/calcularaprovisionamientoport/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + tipo.ToString() + "/" + cantidad.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Same segment layout and formatting as the calculation path above; only the action name
        /// differs.
        /// </summary>
        public static string getUrlRealizarAjustePortabilidad(int tipo, float cantidad)
        {
            return "/director/recargas/realizarajusteport/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + tipo.ToString() + "/" + cantidad.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Same signed-in shape under miconsumo.
        /// </summary>
        public static string getUrlSaldoPostpagoPrepagado()
        {
            return "/director/miconsumo/saldopospagoprepagado/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlBloqueoNavegacion()
        {
            return "/director/misservicios/bloqueonavegacion/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Like getUrlHistorialCompras below, this sends only the session's country and phone, with
        /// no token.
        /// </summary>
        public static string getUrlSuscripcionPaquetes()
        {
            return "/admon/serviciosadmon/suscripcionPaquetes/" + Session.codPais + "/" + Session.telefono;
        }

        public static string getUrlHistorialCompras()
        {
            return "/admon/serviciosadmon/historialCompras/" + Session.codPais + "/" + Session.telefono;
        }

        /// <summary>
        /// When tipoRecurrencia is "0" and diaInicio is blank after Trim, diaInicio becomes "0" so
        /// the path never has an empty segment there. diaInicio must not be null, since Trim is
        /// called on it.
        /// </summary>
        public static string getUrlGuardarSuscripcion(int suscripcionId, int codPais, int codPaquete, string codCliente, string numAbonado, string numTelefono, int codUso, string estado, string tipoRecurrencia, string diaInicio, string hora, int obviar, string tokenTarjeta)
        {
            if (tipoRecurrencia.Equals("0") && diaInicio.Trim().Length == 0)
                diaInicio = "0";

            // The check reads Session.codPais, while the path uses the codPais parameter. A
            // tokenTarjeta that is null or the literal text "null" takes the shorter branch.
            // Otherwise the escaped card token and the session email are appended after the
            // session token. Most other values in both branches are raw.
            if (Session.codPais == 507 && tokenTarjeta != null && !tokenTarjeta.Equals("null"))
            {
                return "/director/paquetes/configurarPaquete/" + suscripcionId + "/" + codPais + "/" + codPaquete + "/" + codCliente + "/" + numAbonado + "/" + numTelefono + "/" + codUso + "/" + estado + "/" + tipoRecurrencia + "/" + diaInicio + "/" + hora + "/" + obviar + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/" + Uri.EscapeDataString(tokenTarjeta) + "/" + Uri.EscapeDataString(Session.email);
            }
            else
            {
                return "/director/paquetes/configurarPaquete/" + suscripcionId + "/" + codPais + "/" + codPaquete + "/" + codCliente + "/" + numAbonado + "/" + numTelefono + "/" + codUso + "/" + estado + "/" + tipoRecurrencia + "/" + diaInicio + "/" + hora + "/" + obviar + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
            }  
        }

        /// <summary>
        /// Country, number and token come from parameters, and the app version is raw, so nothing
        /// here is escaped.
        /// </summary>
        public static string getUrlConsultaBeneficios(int codPais, string numero, string token)
        {
            return "/director/beneficiopromocion/consultabeneficios/" + codPais + "/" + numero + "/ELREVAN/" + MyHelpers.versionApp + "/" + token;
        }

        /// <summary>
        /// Both names are escaped and then cleaned, premioId and productoReferido are escaped, and
        /// numReferido and the parameter token are raw.
        /// </summary>
        public static string getUrlIngresarReferido(int codPais, string numero, string nomBeneficiado, string numReferido, string nomReferido, string premioId, string productoReferido, string token)
        {
            return "/director/beneficiopromocion/ingresoreferidos/" + codPais + "/" + numero + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(nomBeneficiado)) + "/" + numReferido + "/" + MyHelpers.cleanInput(Uri.EscapeDataString(nomReferido)) + "/" + Uri.EscapeDataString(premioId) + "/" + Uri.EscapeDataString(productoReferido) + "/ELREVAN/" + MyHelpers.versionApp + "/" + token;
        }

        public static string getUrlConsultaReferidos(int codPais, string numero, string token)
        {
            return "/director/beneficiopromocion/consultareferidos/" + codPais + "/" + numero + "/ELREVAN/" + MyHelpers.versionApp + "/" + token;
        }

		/// <summary>
		/// codPais and numero come from parameters, but the token comes from Session. numeroDestino
		/// and monto are raw strings.
		/// </summary>
		public static string getUrlPasaSaldo(int codPais, string numero, string numeroDestino, string monto)
		{
			return "/director/recargas/pasasaldo/" + codPais + "/" + numero + "/" + numeroDestino + "/" + monto + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
		}

        #region TuGo

        /// <summary>
        /// Same signed-in shape under misservicios, shared with getUrlHistorialTuGo.
        /// </summary>
        public static string getUrlDispositivosTuGo()
        {
            return "/director/misservicios/dispositivostugo/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlHistorialTuGo()
        {
            return "/director/misservicios/historialtugo/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        #endregion

        #region Listas de numeros favoritos
        
        public static string getUrlValidarListasNumerosFavoritos()
        {
            return "/director/misservicios/validarlistasnumfav/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// numeroFavorito is raw and codLista is escaped. getUrlIngresoNumeroFavorito uses the same
        /// layout.
        /// </summary>
        public static string getUrlEliminarNumeroFavorito(string numeroFavorito, string codLista)
        {
            return "/director/misservicios/eliminarnumfav/" + Session.codPais + "/" + Session.telefono + "/" + numeroFavorito + "/" + Uri.EscapeDataString(codLista) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlIngresoNumeroFavorito(string numeroFavorito, string codLista)
        {
            return "/director/misservicios/ingresonumfav/" + Session.codPais + "/" + Session.telefono + "/" + numeroFavorito + "/" + Uri.EscapeDataString(codLista) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// The old number comes first and the new number second, both raw, followed by the escaped
        /// list code.
        /// </summary>
        public static string getUrlModificarNumeroFavorito(string numeroFavoritoAnterior, string numeroFavorito, string codLista)
        {
            return "/director/misservicios/modificarnumfav/" + Session.codPais + "/" + Session.telefono + "/" + numeroFavoritoAnterior + "/" + numeroFavorito + "/" + Uri.EscapeDataString(codLista) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        #endregion

        #region Saldo SOS

        /// <summary>
        /// The format string fills the channel through placeholder {3}. monto uses the invariant
        /// culture's default float text and is then escaped, so 2.5f becomes "2.5" and 10f becomes
        /// "10".
        /// </summary>
        public static string getUrlRecargaSos(float monto)
        {
            return string.Format("/director/recargas/realizarrecargasos/{0}/{1}/{2}/{3}/{4}/{5}", Session.codPais, Session.telefono, Uri.EscapeDataString(monto.ToString(System.Globalization.CultureInfo.InvariantCulture)), "ELREVAN", Uri.EscapeDataString(MyHelpers.versionApp), Uri.EscapeDataString(Session.token));
        }

        /// <summary>
        /// numProceso is raw, and the channel literal is written into the format string itself, not
        /// passed as an argument.
        /// </summary>
        public static string getUrlConsultaCargos(string numProceso)
        {
            return string.Format("/director/consultasaldos/consultaCargos/{0}/{1}/{2}/ELREVAN/{3}/{4}", Session.codPais, Session.telefono, numProceso, Uri.EscapeDataString(MyHelpers.versionApp), Uri.EscapeDataString(Session.token));
        }

        /// <summary>
        /// In both sos paths the channel comes before the phone, which is the reverse of most other
        /// paths in this class.
        /// </summary>
        public static string getUrlScoringSos()
        {
            return string.Format("/director/sos/getScoring/{0}/{1}/{2}/{3}/{4}", Session.codPais, "ELREVAN", Session.telefono, Uri.EscapeDataString(MyHelpers.versionApp), Uri.EscapeDataString(Session.token));
        }

        /// <summary>
        /// amountId is inserted raw between the phone and the escaped app version.
        /// </summary>
        public static string getUrlTopUpSos(string amountId)
        {
            return string.Format("/director/sos/trySosTopUp/{0}/{1}/{2}/{3}/{4}/{5}", Session.codPais, "ELREVAN", Session.telefono, amountId, Uri.EscapeDataString(MyHelpers.versionApp), Uri.EscapeDataString(Session.token));
        }

        #endregion

        #region Data Sharing
        /**
        *  /director/midatasharing/estasuscrito/{codPais}/{numeroPiloto}/{canal}/{versionApp}/{token}
        *
        *  parámetros:
        * - numeroPiloto: número de teléfono
        * - Tipo cliente cybeno (ELREVAN o DTH*)
        */
        public static string getUrlDataSharingEstaSuscrito()
        {
            // Always sends the fixed channel literal, and uses Session.telefono as the pilot
            // number.
            return "/director/midatasharing/estasuscrito/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /**
        *  /director/midatasharing/obtdatasharinginfo/{codpais}/{numeroPiloto}/{canal}/{versionApp}/{token}
        *
        *  parámetros:
        * - numeroPiloto: número de teléfono
        * - Tipo cliente cybeno (ELREVAN o DTH*)
        */
        public static string getUrlDataSharingObtenerInfo()
        {
            return "/director/midatasharing/obtdatasharinginfo/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /*
        *      /director/midatasharing/validarnumero/{codpais}/{numeroPiloto}/{VARIABLE-numero-a-evaluar}/{canal}/{versionApp}/{token}
        */
        public static string getUrlDataSharingValidarNumero(string numeroSecundario)
        {
            // numeroSecundario is inserted raw between the session phone and the channel literal.
            return "/director/midatasharing/validarnumero/" + Session.codPais + "/" + Session.telefono + "/" + numeroSecundario + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /*
        *       /director/midatasharing/obtlistnumsecundario/{codpais}/{numeroPiloto}/{canal}/{versionApp}/{token}
        */
        public static string getUrlDataSharingObtenerNumerosSecundarios()
        {
            return "/director/midatasharing/obtlistnumsecundario/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp)
                                                           + "/" + Uri.EscapeDataString(Session.token);
        }

        /*
        *       /director/midatasharing/obtnumcliente/{codpais}/{numeroPiloto}/{canal}/{versionApp}/{token}
        */
        public static string getUrlDataSharingObtenerNumerosCliente()
        {
            return "/director/midatasharing/obtnumcliente/" + Session.codPais + "/" + Session.telefono + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp)
                                                           + "/" + Uri.EscapeDataString(Session.token);
        }


        /// <summary>
        /// This and the two distribution paths below are fixed strings ending in a slash, with no
        /// session values in them.
        /// </summary>
        public static string getUrlDataSharingValidaBolsaAfectada()
        {
            return "/director/midatasharing/validabolsaafectada/";
        }
        public static string getUrlDataSharingRealizarDistribucionManual()
        {
            return "/director/midatasharing/distribuirbolsamanual/";
        }
        public static string getUrlDataSharingRealizarDistribucionAutomatica()
        {
            return "/director/midatasharing/distribuirbolsaauto/";
        }
        #endregion

        #region planes a la medida
        /// <summary>
        /// Session.telefono appears twice. The flag is inverted: esDistribucion true sends "0" and
        /// false sends "1".
        /// </summary>
        public static string getUrlPlanesAlaMedidaObtenerGrupos(bool esDistribucion)
        {
            return "/director/misservicios/grptelasocplanmedida/" + Session.codPais + "/" + Session.telefono + "/" + Session.telefono + "/" + (esDistribucion ? "0" : "1") + "/" + "ELREVAN" + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }
        public static string getUrlPlanesAlaMedidaDistribuirSaldos()
        {
            return "/director/misservicios/distribucionsaldos/";
        }

        /// <summary>
        /// The phone appears twice and then numDestino goes in raw. The amount uses the invariant
        /// culture's default float text, so 10f becomes "10" and 12.75f becomes "12.75", with no
        /// fixed decimals.
        /// </summary>
        public static string getUrlPlanesAlaMedidaAsignacionSaldo(string numDestino, float montoDistribuir)
        {
            return "/director/misservicios/asignacionsaldos/" + Session.codPais + "/" + Session.telefono + "/" + Session.telefono + "/" + numDestino + "/" + montoDistribuir.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + "ELREVAN" + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlObtenerCodigoCaptcha()
        {
            return "/admon/captcha/obtenerCodigo";
        }

        /// <summary>
        /// Both the captcha id and the typed value are escaped, so spaces or slashes in the value
        /// stay inside their segments.
        /// </summary>
        public static string getUrlValidarCodigoCaptcha(string captchaId, string valor)
        {
            return "/admon/captcha/validaCaptcha/" + Uri.EscapeDataString(captchaId) + "/" + Uri.EscapeDataString(valor);
        }

        /// <summary>
        /// The password comes right after the number and is escaped but not cleaned. The country
        /// code follows it, then the channel, the escaped client IP, and the escaped device data.
        /// </summary>
        public static string getUrlLogin(string cod_pais, string numero, string contrasena, bool recibirNotificaciones = false)
        {
            String url = "/director/loginv2/loginUsuario/" + numero + "/" + Uri.EscapeDataString(contrasena) + "/" + cod_pais + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.getIpAddress()) + "/" + Uri.EscapeDataString(MyHelpers.obtenerMarca()) + "/" + Uri.EscapeDataString(MyHelpers.obtenerModelo()) + "/" + Uri.EscapeDataString(MyHelpers.obtenerSistemaOperativo()) + "/" + MyHelpers.versionApp + "?id=" + Uri.EscapeDataString(Scripts.DataModels.Session.DeviceIdentifier);

            // This is the same four-part guard as getUrlLoginComplemento: the token is added to
            // the query only when it was asked for, pushManager exists, and devToken is not blank.
            if (recibirNotificaciones == true && Bootstrap.Script.pushManager != null && Bootstrap.Script.pushManager.devToken != null && Bootstrap.Script.pushManager.devToken.Trim().Length > 0)
            {
                url += "&notificationToken=" + Uri.EscapeDataString(Bootstrap.Script.pushManager.devToken);
            }
            return url;
        }

        /// <summary>
        /// Card management paths are fixed strings ending in a slash.
        /// </summary>
        public static string getUrlAfiliarTarjeta()
        {
            return "/director/misservicios/afiliartarjetacredito/";
        }

        public static string getUrlModificarTarjeta()
        {
            return "/director/misservicios/modificartarjetacredito/";
        }

        public static string getUrlConsultarTarjetasAfiliadas()
        {
            return "/director/misservicios/consultartarjetasafiliadas/";
        }

        /// <summary>
        /// The "sinverificar" counterparts at getUrlRecargaConTarjetaAfiliadaSinVerificar and
        /// getUrlFacturaConTarjetaAfiliadaSinVerificar share this form.
        /// </summary>
        public static string getUrlRecargaConTarjetaAfiliada()
        {
            return "/director/recargas/comprarecargaidtc/";
        }

        public static string getUrlFacturaConTarjetaAfiliada()
        {
            return "/director/consultasaldos/pagofacturaidtc/";
        }
        public static string getUrlFacturaConTarjetaAfiliadaSinVerificar()
        {
            return "/director/consultasaldos/pagofacturaidtcsinverificar/";
        }
        public static string getUrlRecargaConTarjetaAfiliadaSinVerificar()
        {
            return "/director/recargas/comprarecargaidtcsinverificar/";
        }


        /// <summary>
        /// The user's name from Session and the benefit text are both escaped.
        /// </summary>
        public static string getUrlBeneficio(string beneficio)
        {
            return "/admon/serviciosadmon/beneficio/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(Session.nombre) + "/" + Uri.EscapeDataString(beneficio);
        }

        /// <summary>
        /// The recurring-charge actions appear twice, once under consultasaldos here and once under
        /// recargas below, with the same action names, so the caller must choose the right module.
        /// </summary>
        public static string getUrlConsultarCobroRecurrente()
        {
            return "/director/consultasaldos/consultarcobrorecurrente";
        }

        public static string getUrlCrearCobroRecurrente()
        {
            return "/director/consultasaldos/crearcobrorecurrente";
        }

        public static string getUrlActualizarCobroRecurrente()
        {
            return "/director/consultasaldos/actualizarcobrorecurrente";
        }

        public static string getUrlConsultarRecargasRecurrentes()
        {
            return "/director/recargas/consultarcobrorecurrente";
        }

        public static string getUrlCrearRecargaRecurrente()
        {
            return "/director/recargas/crearcobrorecurrente";
        }

        public static string getUrlActualizarRecargaRecurrente()
        {
            return "/director/recargas/actualizarcobrorecurrente";
        }

        public static string getUrlConsultarHistoricoPagos()
        {
            return "/director/misservicios/consultarcobrorecurrentehistorico";
        }

        /// <summary>
        /// resultado and codPlan are escaped. A null or empty palabraClave is sent as "%20", so the
        /// path never has two adjacent slashes at that position.
        /// </summary>
        public static string getUrlCompraPaqueteClave(int idOferta, string resultado, string palabraClave)
        {
            return "/director/paquetes/comprapaqueteclave/" + Session.codPais + "/" + Session.telefono + "/" + idOferta + "/" + Uri.EscapeDataString(resultado) + "/" + (string.IsNullOrEmpty(palabraClave) ? "%20" : Uri.EscapeDataString(palabraClave)) + "/" + Uri.EscapeDataString(Session.codPlan) + "/ELREVAN" + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Two literal "%20" segments follow the phone, and the app version is raw.
        /// </summary>
        public static string getUrlConsultarCodigoCybeno()
        {
            return "/director/misservicios/consultacodcybeno/" + Session.codPais + "/" + Session.telefono + "/%20/%20/ELREVAN/" + MyHelpers.versionApp + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// The escaped code goes right after the phone, ahead of the same two "%20" segments.
        /// </summary>
        public static string getUrlAsigModifCodigoCybeno(string codigoCybeno)
        {
            return "/director/misservicios/asigmodifcodcybeno/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(codigoCybeno) + "/%20/%20/ELREVAN/" + MyHelpers.versionApp + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Same timestamp format as getUrlSaldoPostpago, then "/0/0/", then "1" for an empresas
        /// user or "0" otherwise.
        /// </summary>
        public static string getUrlMisConsumosSinCache()
        {
            return "/director/miconsumo/consumogeneral/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(DateTime.Now.ToLocalTime().ToString("dd-MM-yyyy HH:mm:ss")) + "/0/0/" + (Session.esUsuarioEmpresas ? "1" : "0") + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// The same path as getUrlSaldoPostpago except for "/0/0/" in place of "/0/1/". The DTH
        /// suffix rule is identical.
        /// </summary>
        public static string getUrlSaldoPostpagoSinCache()
        {
            return "/director/consultasaldos/consultafacturas/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(DateTime.Now.ToLocalTime().ToString("dd-MM-yyyy HH:mm:ss")) + "/0/0/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + (Session.esCybenoTv == esCybenoTvState.loginDTH ? "/" + Session.tipoClienteDTH : string.Empty);
        }

        /// <summary>
        /// Unlike getUrlSaldoPrepago, this adds the escaped timestamp and "/0/0/" before the
        /// channel.
        /// </summary>
        public static string getUrlSaldoPrepagoSinCache()
        {
            return "/director/consultasaldos/consultasaldoprepago/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(DateTime.Now.ToLocalTime().ToString("dd-MM-yyyy HH:mm:ss")) + "/0/0/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlCompraPaqueteTC()
        {
            return "/director/paquetes/comprapaqueteidtc";
        }

        /// <summary>
        /// Session.telefono appears twice. The amount uses "#00.00" in the invariant culture.
        /// Client code, email, card type and token are escaped, and verificar is an int that closes
        /// the path.
        /// </summary>
        public static string getUrlParametrosPGPPagoFactura(double importe, string tipoTarjeta, int verificar)
        {
            return "/director/consultasaldos/pagarcuenta/" + Session.codPais + "/" + Session.telefono + "/" + Session.telefono + "/" + Uri.EscapeDataString(importe.ToString("#00.00", System.Globalization.CultureInfo.InvariantCulture)) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.codCliente) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tipoTarjeta) + "/" + Uri.EscapeDataString(Session.token) + "/" + verificar;
        }

        /// <summary>
        /// Unlike the invoice variant above, this has no client code. codMonto is escaped, and
        /// verificar is appended after the token.
        /// </summary>
        public static string getUrlParametrosPGPRecargas(string telefono, string codMonto, string tipoTarjeta, int verificar)
        {
            return "/director/recargas/comprarecarga/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(codMonto) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tipoTarjeta) + "/" + Uri.EscapeDataString(Session.token) + "/" + verificar;
        }

        public static string getUrlObtenerTarjetasAfiliadasPGP()
        {
            return "/director/misservicios/consultartarjetasregistradaspgp";
        }

        /// <summary>
        /// codMonto is raw here, while getUrlParametrosPGPRecargas escapes it. The email and card
        /// token are escaped.
        /// </summary>
        public static string getUrlCompraSaldoTarjetaAfiliadaPGP(string telefono, string codMonto, string tokenTarjeta)
        {
            return "/director/recargas/compraRecargasTokenPGP/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + codMonto + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tokenTarjeta) + "/" + Uri.EscapeDataString(Session.token);
        }
        /// <summary>
        /// Uses its own endpoint name and appends verificar after the token; the rest matches
        /// getUrlCompraSaldoTarjetaAfiliadaPGP.
        /// </summary>
        public static string getUrlCompraSaldoTarjetaAfiliadaPGPVerificar(string telefono, string codMonto, string tokenTarjeta, int verificar)
        {
            return "/director/recargas/compraRecargasTokenPGPVerificar/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + codMonto + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tokenTarjeta) + "/" + Uri.EscapeDataString(Session.token) + "/" + verificar;
        }

        public static string getUrlPagoFacturaTarjetaAfiliadaPGP(string telefono, double importe, string tokenTarjeta)
        {
            return "/director/consultasaldos/pagoParcialTotalTokenPGP/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(importe.ToString("#00.00", System.Globalization.CultureInfo.InvariantCulture)) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.codCliente) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tokenTarjeta) + "/" + Uri.EscapeDataString(Session.token);
        }
        /// <summary>
        /// Calls the same pagoParcialTotalTokenPGP endpoint as the method above, and differs only
        /// by the trailing verificar segment.
        /// </summary>
        public static string getUrlPagoFacturaTarjetaAfiliadaPGPVerificar(string telefono, double importe, string tokenTarjeta, int verificar)
        {
            return "/director/consultasaldos/pagoParcialTotalTokenPGP/" + Session.codPais + "/" + Session.telefono + "/" + telefono + "/" + Uri.EscapeDataString(importe.ToString("#00.00", System.Globalization.CultureInfo.InvariantCulture)) + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.codCliente) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tokenTarjeta) + "/" + Uri.EscapeDataString(Session.token) + "/" + verificar;
        }

        public static string getUrlAgregarTarjetaPGP()
        {
            return "/director/misservicios/registratarjetaafiliacion";
        }

        public static string getUrlModificarTarjetaPGP()
        {
            return "/director/misservicios/modificartarjetaregistradapgp";
        }

        /// <summary>
        /// Session.email is appended raw, with no escaping.
        /// </summary>
        public static string getUrlHistorialPagos()
        {
            return "/admon/serviciosadmon/historialPagos/" + Session.codPais + "/" + Session.email;
        }

        /// <summary>
        /// The package code is an int and goes in raw. Email, card token and session token are
        /// escaped.
        /// </summary>
        public static string getUrlCompraPaqueteTarjetaAfiliadaPGP(int codPaquete, string tokenTarjeta)
        {
            return "/director/paquetes/comprapaquetetokenpgp/" + Session.codPais + "/" + Session.telefono + "/" + codPaquete + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.email) + "/" + Uri.EscapeDataString(tokenTarjeta) + "/" + Uri.EscapeDataString(Session.token);
        }

        public static string getUrlEliminarTarjetasPGP()
        {
            return "/director/misservicios/eliminartarjetapgp";
        }

        /// <summary>
        /// idLog comes first. The email is raw and there is no app version segment.
        /// </summary>
        public static string getUrlAfiliarDebitoAutomaticoPGP(string idLog)
        {
            return"/director/misservicios/afiliardebitoautomaticopgp/" + idLog + "/" + Session.codPais + "/" + Session.telefono + "/" + Session.email + "/ELREVAN/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// maskedPan is inserted raw between the phone and the channel literal.
        /// </summary>
        public static string getUrlOperacionDebitoAutomaticoPGP(string maskedPan)
        {
            return "/director/misservicios/operaciondebitoautomaticopgp/" + Session.codPais + "/" + Session.telefono + "/" + maskedPan + "/ELREVAN/" + Uri.EscapeDataString(Session.token);
        }

        /// <summary>
        /// Effective login means the flag is set and Session.logueado is true; if either is false,
        /// "NULL" replaces both the phone and the token. For example, a call with the default true
        /// while not logged in still gives /NULL/{version}/NULL/.
        /// </summary>
        public static string getUrlRegionDTH(bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenerregiones/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN";

            return "/director/DTH/obtenerregiones/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN";
        }

        /// <summary>
        /// Same login rule as getUrlRegionDTH. region is raw and comes after the channel literal.
        /// </summary>
        public static string getUrlProvinciaDTH(string region, bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenerprovincias/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN/" + region;

            return "/director/DTH/obtenerprovincias/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN/" + region;
        }

        /// <summary>
        /// Extends the province path with a raw provincia, so the segments nest region, then
        /// province, then city.
        /// </summary>
        public static string getUrlCiudadDTH(string region, string provincia, bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenerciudades/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN/" + region + "/" + provincia;

            return "/director/DTH/obtenerciudades/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN/" + region + "/" + provincia;
        }
        /// <summary>
        /// Adds a raw ciudad after region and province, following the same login rule.
        /// </summary>
        public static string getUrlComunaDTH(string region, string provincia, string ciudad, bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenercomunas/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN/" + region + "/" + provincia + "/" + ciudad;

            return "/director/DTH/obtenercomunas/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN/" + region + "/" + provincia + "/" + ciudad;
        }

        /// <summary>
        /// Same login rule and layout as getUrlRegionDTH, differing only in the action name. The
        /// next four methods follow the same pattern.
        /// </summary>
        public static string getUrlTiposPlanes(bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenertiposplanes/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN";

            return "/director/DTH/obtenertiposplanes/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN";
        }

        public static string getUrlPeriodosFinanciamiento(bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenerperiodosfinanciamiento/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN";

            return "/director/DTH/obtenerperiodosfinanciamiento/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN";
        }

        public static string getUrlTiposId(bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenertiposid/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN";

            return "/director/DTH/obtenertiposid/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN";
        }

        public static string getUrlDecosDTH(bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/consultardecos/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN";

            return "/director/DTH/consultardecos/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN";
        }

        public static string getUrlZonasCoberturaDTH(bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenerzonasdecobertura/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN";

            return "/director/DTH/obtenerzonasdecobertura/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN";
        }

        /// <summary>
        /// Sends only the country code, whatever the login state.
        /// </summary>
        public static string getUrlTerminosDTH()
        {
            return "/director/DTH/obtenerterminoscondiciones/" + Session.codPais;
        }

        /// <summary>
        /// Always writes "NULL" for the phone and the token, whatever the login state. The number
        /// comes last and goes in raw.
        /// </summary>
        public static string getUrlPinMessage(string tel)
        {
            return "/director/DTH/notificasms/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN/" + tel;
        }

        /// <summary>
        /// tipoTarjeta is raw, and monto and email are escaped. The phone segment is the session
        /// phone when logged in and "0" otherwise. tipoOperacion defaults to "0".
        /// </summary>
        public static string getUrlPagoTecnocomDTH(string tipoTarjeta, string monto, string email, string tipoOperacion = "0")
        {
            return "/director/DTH/pagopgp/" + Session.codPais + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + tipoTarjeta + "/" + Uri.EscapeDataString(monto) + "/" + Uri.EscapeDataString(email) + "/" + (Session.logueado ? Session.telefono : "0") + "/" + tipoOperacion;
        }

        /// <summary>
        /// The token is the caller's card token, not Session.token. It follows the same "0" phone
        /// rule when logged out.
        /// </summary>
        public static string getUrlPagoTarjetaRegistradaDTH(string monto, string email, string token)
        {
            return "/director/DTH/pagotokenpgp/" + Session.codPais + "/ELREVAN/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(monto) + "/" + Uri.EscapeDataString(email) + "/" + Uri.EscapeDataString(token) + "/" + (Session.logueado ? Session.telefono : "0");
        }

        public static string getUrlVentaDTH()
        {
            return "/director/DTH/ingresarVenta";
        }

        public static string getUrlCredixDTH()
        {
            return "/director/DTH/pagofinanciadocredix";
        }

        public static string getUrlConfirmarTerminos()
        {
            return "/director/DTH/aceptarTerminosCondiciones";
        }

        /// <summary>
        /// correo is used only when not effectively logged in. A logged-in call uses Session.email
        /// and ignores correo. The default "" escapes to an empty final segment.
        /// </summary>
        public static string getUrlOrdenesDeServicioDTH(string correo = "", bool clienteCybeno = true)
        {
            clienteCybeno = clienteCybeno && Session.logueado;
            if (!clienteCybeno)
                return "/director/DTH/obtenerordenesdeservicio/" + Session.codPais + "/NULL/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/NULL/ELREVAN/" + Uri.EscapeDataString(correo);

            return "/director/DTH/obtenerordenesdeservicio/" + Session.codPais + "/" + Session.telefono + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN/" + Uri.EscapeDataString(Session.email);
        }

        /// <summary>
        /// The session phone appears twice, both times escaped, once before the version and once
        /// after the channel.
        /// </summary>
        public static string getUrlInfoClienteDTH()
        {
            return "/director/DTH2/obtenerinfoclientedth/" + Session.codPais + "/" + Uri.EscapeDataString(Session.telefono) + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN/" + Uri.EscapeDataString(Session.telefono);
        }

        public static string getUrlCompraEquipoAdicional()
        {
            return "/director/DTH2/adquirirdecoadicional";
        }

        public static string getUrlCambioPlanDTH()
        {
            return "/director/DTH2/cambiodeplan";
        }

        public static string getUrlCambioViviendaDTH()
        {
            return "/director/DTH2/cambiovivienda";
        }

        /// <summary>
        /// Keeps only the characters Char.IsNumber accepts, so "+12 (34) 56-78" becomes "12345678".
        /// IsNumber also accepts other Unicode numeric characters, such as superscript digits. An
        /// empty or all-symbol number leaves phone empty.
        /// </summary>
        public static string getUrlWhatsAppMessage(string msg, string numero)
        {
            char[] aux = numero.ToCharArray();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in aux)
                if (Char.IsNumber(c))
                    sb.Append(c.ToString());

            // The message is escaped, so spaces, "&" and "=" cannot break the query string.
            return string.Format("https://api.whatsapp.com/send?phone={0}&text={1}", sb.ToString(), Uri.EscapeDataString(msg));
        }

        /// <summary>
        /// Same layout as getUrlInfoClienteDTH, with the phone escaped in both positions.
        /// </summary>
        public static string getUrlConsumosDTH()
        {
            return "/director/DTH2/obtenersuscripcionesactivasmth/" + Session.codPais + "/" + Uri.EscapeDataString(Session.telefono) + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" + Uri.EscapeDataString(Session.token) + "/ELREVAN/" + Uri.EscapeDataString(Session.telefono);
        }
        /// <summary>
        /// This path ends at the channel literal, with no trailing phone segment.
        /// </summary>
        public static string getUrlPrecioCambioViviendaPrepagadoDTH()
        {
            return "/director/DTH2/obtenercostocambioviviendaprepagado/" + Session.codPais + "/" +
                                    Uri.EscapeDataString(Session.telefono) + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" +
                                    Uri.EscapeDataString(Session.token) + "/ELREVAN";

        }

        public static string getUrlObtenerPaquetesPospagoDTH()
        {
			return "/director/DTH2/obtenerpaquetesdisponiblespospago/" + Session.codPais + "/" +
                                                Uri.EscapeDataString(Session.telefono) + "/" + Uri.EscapeDataString(MyHelpers.versionApp) + "/" +
                                                Uri.EscapeDataString(Session.token) + "/ELREVAN/" + Uri.EscapeDataString(Session.telefono);

        }     

        /// <summary>
        /// Every text value is escaped. codPais is an int and goes in as its digits.
        /// </summary>
        public static string getUrlObtenerInfoPagoPGP(string logId, int codPais, string telefono, string email){
            return "/director/pgpws/obtenerLog/"+Uri.EscapeDataString(logId)+"/"+codPais+"/"+Uri.EscapeDataString(telefono)+"/"+Uri.EscapeDataString(email);
        }
        /// <summary>
        /// Fills the three context values from Session and delegates to the full overload.
        /// </summary>
        public static string getUrlObtenerInfoPagoPGP(string logId)
        {
            return getUrlObtenerInfoPagoPGP(logId, Session.codPais, Session.telefono, Session.email);
        }

        public static string getUrlObtenerDebitoAutomaticoDTH()
        {
            return "/director/DTH2/obtenerafiliacionda";
        }

        public static string getUrlModificarDebitoAutomaticoDTH()
        {
            return "/director/DTH2/modificartokenda";
        }


        /// <summary>
        /// codEquipo's ToString is called directly, so codEquipo must not be null. A fixed
        /// hyphenated text segment follows, the IP and version are raw, and the path ends with the
        /// literal "NULL".
        /// </summary>
        public static string getUrlRegistroLogChat()
        {
            string url = "/director/openchat/prueba/"+Session.codPais+"/ELREVAN/registroIngresoChatInbenta/"+Session.telefono+"/"+Session.codEquipo.ToString()+"/"+"Se-Ingreso-Al-Chat-Desde-ELREVAN"+"/"+MyHelpers.getIpAddress() + "/" + MyHelpers.versionApp + "/" + "NULL";
            return url;
        }

        #endregion
    }
}
