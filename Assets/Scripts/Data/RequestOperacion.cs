/*
 * Base for requests that fetch JSON from a list of servers inside Unity coroutines, with an
 * optional response cache, retries that rotate servers, an offline mode fed by a preset JSON
 * string, and a loading dialog. A subclass sets uri and the other properties, usually through the
 * protected constructor, calls init<T>, and is called back through webRequestParsedCallback once
 * rootObject holds the cached or parsed result, or once retries run out. init<T> either replays
 * the cache through cachedResponse or starts waitRequestOperacion<T>. That coroutine starts a new
 * copy of itself on failure, and all copies share servidorActual, numReintento, exito and dialogo.
 * genericHandler reads the shared mensaje/token envelope, and performLogin copies login data and
 * business permissions into Session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using static Bootstrap;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestLoginUsuario;
using Scripts.MyLibs;
using UnityEngine;
using Info = Scripts.JsonModels.Operacion.RequestLoginUsuario.Info;

namespace Scripts.Data
{
    /// <summary>
    /// Subclasses supply webRequestParsedCallback, which runs on the coroutine side after
    /// init&lt;T&gt;. Dispose releases only the WWW that was created last.
    /// </summary>
    public abstract class RequestOperacion : IDisposable
    {
        public const int tipoOperacion = 0;
        /// <summary>
        /// Compared as a string against mensaje.codResultado in genericHandler. It also parses as a
        /// negative number, so the negative-code handling runs before logout is started.
        /// </summary>
        public const string CODIGO_RESULTADO_SESSION_EXPIRADA = "-1107";

        /// <summary>
        /// When true, a failed request is retried on the next server. When false, the first failure
        /// ends the request at once with exito false.
        /// </summary>
        private bool _conReintentos = true;

        //Atributesss
        private int numReintento;
        private string _loadingLabel = string.Empty;
        protected int servidorActual;
        private WWW webClient;
        /// <summary>
        /// A private copy of the caller's headers, made in init&lt;T&gt; and reused by crearWWW for
        /// the first attempt and every retry.
        /// </summary>
        private Dictionary<string, string> requestHeaders;
        /// <summary>
        /// Loading box opened by init&lt;T&gt;. Its text is replaced on each retry, and it is
        /// destroyed when the request succeeds or retries run out.
        /// </summary>
        private MyMessageBox dialogo = null;

        //Methodssss
        protected RequestOperacion()
        {
        }

        /// <summary>
        /// Loads the servers of type 0 and starts at the first one. The loading text defaults to
        /// "Cargando", and a null titulo keeps the fixed default title in init&lt;T&gt;.
        /// </summary>
        protected RequestOperacion(string uri, Action callback, string loading = "Cargando", string titulo = null,
            bool forceHideLoadingIcon = false)
        {
            this.uri = uri;
            this.callback = callback;
            loadingLabel = loading;
            servidores = ServidoresModel.traerServidorTipo(0);
            forcedTitle = titulo;
            this.forceHideLoadingIcon = forceHideLoadingIcon;
            servidorActual = 0;
        }

        /// <summary>
        /// Set either from the cache or from the parsed response before webRequestParsedCallback
        /// runs. It is null when the JSON did not map to T.
        /// </summary>
        public object rootObject { get; set; }

        public Action callback { get; set; }

        public string uri { get; set; }

        /// <summary>
        /// Read only when Script.offline is set; it takes the place of the server response, and
        /// null becomes an empty string.
        /// </summary>
        public string offline_json { get; set; }

        public List<ServidoresModel> servidores { get; set; }

        /// <summary>
        /// Set true once a response or the offline JSON is accepted. init&lt;T&gt; never resets it,
        /// and waitRequestOperacion reads the response only while it is false.
        /// </summary>
        public bool exito { get; set; }

        public bool conReintentos
        {
            get { return _conReintentos; }
            set { _conReintentos = value; }
        }

        public string loadingLabel
        {
            get { return _loadingLabel; }
            set { _loadingLabel = value; }
        }

        /// <summary>
        /// When true, init&lt;T&gt; tries the cache first, and a fresh network response is written
        /// back to the cache.
        /// </summary>
        public bool cacheable { get; set; }

        /// <summary>
        /// Writes the response to the cache even when cacheable is false, without reading the cache
        /// first.
        /// </summary>
        public bool forceSaveCache { get; set; }

        public string forcedTitle { get; set; }

        public bool forceHideLoadingIcon { get; set; }

        /// <summary>
        /// Key used for reading and writing the cache, together with the session phone number.
        /// </summary>
        public CacheModel.OperationType operationType { get; set; }

        /// <summary>
        ///     Este metodo es un handler general. Sirve para los codigosRespuesta NEGATIVOS y el resultado del mismo
        ///     y del  callback define que hacer.
        ///     Se puede utilizar un handler generico si el manejo de los Codigos de respuesta POSTIVOS es igual a todos lo request
        ///     que generan la llamada , en caso de no ser asi , usar el callback para discriminar el comportamiendo posterior al
        ///     handler generico.
        /// </summary>
        /// <param name="rootObject">El objeto con el mensaje y el token de la respuesta</param>
        /// <param name="callback">acción a realizar si el codResultado es positivo o 0</param>
        public void genericHandler(GenericRootObject rootObject, Action callback)
        {
            // Keeps the box created in the positive branch so its own dismiss callback can destroy
            // it.
            MyMessageBox msgBox = null;
            if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null)
            {
                // int.TryParse leaves this at 0 when the text is not a number. For example,
                // codResultado "abc" yields 0 and is handled as success below.
                int codResultado;
                try
                {
                    int.TryParse(rootObject.mensaje.codResultado, out codResultado);
                }
                catch (Exception)
                {
                    codResultado = int.Parse(MyHelpers.codResultadoDefault);
                }
                // For any negative code, the cached response for this operation and phone is
                // dropped first, so a failed result is not served again from the cache. Errors
                // from that step are swallowed.
                if (codResultado < 0)
                {
                    try
                    {
                        var cache = CacheModel.getCacheModel(rootObject.mensaje.operationType,
                            int.Parse(Session.telefono));
                        if (cache != null)
                        {
                            cache.delete();
                        }
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                    // The server's own text is shown only when mostrar is exactly "1" and
                    // descripcion is not blank. Otherwise the localized default error label from
                    // the errores screen is shown with the raw code.
                    if (rootObject.mensaje.mostrar.Equals("1") && rootObject.mensaje.descripcion != null &&
                        rootObject.mensaje.descripcion.Trim().Length > 0)
                    {
                        // Code -4006 with a message skips the notification and runs callback
                        // straight away.
                        if (codResultado != -4006)
                        {
                            msgBox =
                                MyMessageBox.Notification(
                                    rootObject.mensaje.descripcion + " MSJ: " + codResultado,
                                    "Aceptar", "Cybeno");
                            // For these codes the notification appears and callback also runs
                            // right away, without waiting for the box. Example: -8705 is inside
                            // -8709..-8701, so both happen, while -8700 only shows the box.
                            if ((codResultado >= -8709 && codResultado <= -8701) ||
                                (codResultado == -8403 || codResultado == -8799))
                            {
                                callback();
                            }
                        }
                        else
                        {
                            callback();
                        }
                    }
                    else
                    {
                        msgBox =
                            MyMessageBox.Notification(
                                new EtiquetasModel(CodPantalla.errores, "errorDef").valor +
                                " MSJ: " + rootObject.mensaje.codResultado, "Aceptar", "Cybeno");
                    }
                }
                else
                {
                    // Zero or positive code with a message: callback is deferred until the user
                    // dismisses the notification, and the box destroys itself first.
                    if (rootObject.mensaje.mostrar.Equals("1") && rootObject.mensaje.descripcion != null &&
                        rootObject.mensaje.descripcion.Trim().Length > 0)
                    {
                        msgBox =
                            MyMessageBox.Notification(
                                rootObject.mensaje.descripcion, "Aceptar", "Cybeno");
                        msgBox.Callback += delegate(bool response)
                        {
                            msgBox.destroy();
                            if (callback != null) callback();
                        };
                    }
                    else
                    {
                        // Zero or positive with nothing to show: callback runs immediately when it
                        // is not null.
                        if (callback != null) callback();
                    }
                }
            }
            else
            {
                // Reached when the envelope, its mensaje or its codResultado is missing. The box
                // shows the errorResp label and the default code, and callback is not run.
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " +
                                           MyHelpers.codResultadoDefault,
                    "Aceptar", "Cybeno");
            }
            // A non-blank token replaces the session token whatever the result code was, so error
            // replies that carry a token still refresh it.
            if (rootObject != null && rootObject.token != null && rootObject.token.Trim().Length > 0)
            {
                Session.token = rootObject.token;
            }
            // Runs after the handling above, so for "-1107" the user may see the notification and
            // the logout coroutine starts at the same time.
            if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null &&
                rootObject.mensaje.codResultado.Equals(CODIGO_RESULTADO_SESSION_EXPIRADA))
            {
                Coroutiner.StartCoroutine(Script.logout());
            }
        }

        /// <summary>
        ///     Invocador del WebService. Crea un WWW y lo agrega un MonoBehaviour con la funcionalidad estatica de la clase
        ///     Coroutiner a la pila de ejecuciones.
        /// </summary>
        /// <typeparam name="T">
        ///     El Root Object, o el Object que representa los datos recibidos por el WebRequest.
        /// </typeparam>
        public void init<T>(Dictionary<string, string> headersMC = null)
        {
            // Cleared on every call, so a later call without headers does not reuse headers from
            // an earlier one.
            requestHeaders = null;
            if (headersMC != null)
            {
                // Copying keeps later edits to the caller's dictionary out of this request and its
                // retries.
                var cloneHeaders = new Dictionary<string, string>();
                foreach (var kVPair in headersMC)
                {
                    cloneHeaders.Add(kVPair.Key, kVPair.Value);
                }
                requestHeaders = cloneHeaders;
            }

            var performRequest = true;
            if (cacheable)
            {
                try
                {
                    // The maximum cache age is looked up by the concrete subclass type. Any
                    // failure in this block, such as Session.telefono not parsing as an int, falls
                    // back to a network request.
                    var maxTimeMinutesCache = ConfiguracionCacheModel.getMaxTime(this.GetType());
                    var resp = CacheModel.getCache<T>(operationType, int.Parse(Session.telefono), maxTimeMinutesCache);
                    if (resp != null)
                    {
                        rootObject = resp;
                        performRequest = false;
                    }
                }
                catch (Exception)
                {
                    //ignore
                }
            }

            if (performRequest)
            {
                if (servidores != null)
                {
                    // Logs the full URL of the first attempt. Indexing servidores here and in
                    // crearWWW assumes the list has at least servidorActual + 1 entries.
                    MyHelpers.WriteLog(servidores[servidorActual].direccion + uri);
                }
                // Both branches open the same loading dialog, either with the forced title or the
                // default one. They differ only in whether a WWW is created.
                if (!Script.offline)
                {
                    if (forcedTitle == null)
                    {
                        dialogo = MyMessageBox.Loading(loadingLabel, null, null, "Cybeno", forceHideLoadingIcon);
                    }
                    else
                    {
                        dialogo = MyMessageBox.Loading(loadingLabel, null, null, forcedTitle, forceHideLoadingIcon);
                    }
                    webClient = crearWWW();
                    Coroutiner.StartCoroutine(waitRequestOperacion<T>(webClient));
                }
                else
                {
                    if (forcedTitle == null)
                    {
                        dialogo = MyMessageBox.Loading(loadingLabel, null, null, "Cybeno", forceHideLoadingIcon);
                    }
                    else
                    {
                        dialogo = MyMessageBox.Loading(loadingLabel, null, null, forcedTitle, forceHideLoadingIcon);
                    }
                    // A null WWW makes the coroutine yield a single frame and then use
                    // offline_json instead of a response.
                    Coroutiner.StartCoroutine(waitRequestOperacion<T>(null));
                }
            }
            else
            {
                // A cache hit still goes through a coroutine, so webRequestParsedCallback always
                // runs after init<T> has returned, as it does for network requests.
                Coroutiner.StartCoroutine(cachedResponse());
            }
        }

        /// <summary>
        /// Waits one frame and then hands the cached rootObject to the subclass. No dialog was
        /// opened, so none is destroyed.
        /// </summary>
        private IEnumerator cachedResponse()
        {
            yield return true;
            webRequestParsedCallback();
        }

        /// <summary>
        /// Builds the URL from the current server's address plus uri. Neither form sends a body,
        /// and the second form only adds the copied headers.
        /// </summary>
        private WWW crearWWW()
        {
            var url = servidores[servidorActual].direccion + uri;
            return requestHeaders == null ? new WWW(url) : new WWW(url, null, requestHeaders);
        }

        /// <summary>
        /// Handles one attempt. A failure either starts a new copy of this coroutine on the next
        /// server or, once retries are exhausted, finishes the request. A copy that started a retry
        /// ends without calling back, so webRequestParsedCallback runs once per request.
        /// </summary>
        private IEnumerator waitRequestOperacion<T>(WWW www)
        {
            yield return www;
            var result = string.Empty;

            if (!exito)
            {
                if (Script.offline)
                {
                    // The offline text goes through MyHelpers.DecodeFromUtf8 before parsing, and
                    // an offline request always counts as a success.
                    result = offline_json ?? String.Empty;
                    result = MyHelpers.DecodeFromUtf8(result);
                    exito = true;
                }
                else
                {
                    if ((www.responseHeaders.ContainsKey("STATUS") &&
                         www.responseHeaders["STATUS"].Contains(HttpStatusCode.OK.ToString())) ||//HTTPS.  
                        string.IsNullOrEmpty(www.error))//HTTP.
                    {
                        if (www.isDone)
                        {
                            result = www.text;
                            exito = true;
                        }
                    }
                    else if (conReintentos)
                    {
                        // Example with two servers and Script.maxReintentosOperacion 3: the server
                        // index goes 0, 1, 0, 1 and numReintento goes 1, 2, 3 over three retries.
                        // The fourth failure makes it 4, no new request starts, and the branch
                        // further down finishes the request.
                        servidorActual++;
                        if (servidorActual > (servidores.Count - 1))
                        {
                            servidorActual = 0;
                        }
                        numReintento++;
                        if (numReintento <= Script.maxReintentosOperacion)
                        {
                            // The localized reintento label has its @valor placeholder replaced
                            // with the attempt count, for example "2/3", and is shown in the
                            // loading dialog.
                            var reintentoLabel = new EtiquetasModel(CodPantalla.barraNavegacion, "reintento").valor;
                            reintentoLabel = reintentoLabel.Replace("@valor",
                                numReintento + "/" + Script.maxReintentosOperacion);
                            dialogo.Text = reintentoLabel;
                            webClient = crearWWW();
                            Coroutiner.StartCoroutine(waitRequestOperacion<T>(webClient));
                        }
                    }
                    else
                    {
                        // Without retries, pushing the counter past the maximum sends this
                        // coroutine straight to the finishing branch below.
                        numReintento = Script.maxReintentosOperacion + 1;
                        exito = false;
                    }
                }
            }

            if (exito)
            {
                MyHelpers.WriteLog(result);
                // The dialog closes before parsing, so it is gone even when mapping the JSON
                // fails.
                dialogo.destroy();
                try
                {
                    // LitJson maps the text onto T. A mapping error leaves rootObject null, and
                    // the subclass callback still runs.
                    rootObject = LitJson.JsonMapper.ToObject<T>(result);
                }
                catch (Exception)
                {
                    rootObject = null;
                }
                if (cacheable || forceSaveCache)
                {
                    try
                    {
                        // The record is keyed by the enum converted to int plus the session phone
                        // number and stamped with the current time. A null rootObject is passed on
                        // as well, and any failure while saving is ignored.
                        var cache = new CacheModel
                        {
                            operationType = (int) Convert.ChangeType(operationType, typeof (int)),
                            phoneNumber = int.Parse(Session.telefono),
                            time = DateTime.Now
                        };
                        cache.insertOrUpdate(rootObject);
                    }
                    catch (Exception)
                    {
                        //ignored
                    }
                }
                webRequestParsedCallback();
            }
            else if (numReintento > Script.maxReintentosOperacion)
            {
                dialogo.destroy();
                webRequestParsedCallback();
            }
        }

        /// <summary>
        /// Called once per request from the coroutine side: after a cache hit, after a successful
        /// parse, or after the final failure. Implementations should check exito and rootObject.
        /// </summary>
        public abstract void webRequestParsedCallback();

        /// <summary>
        /// Copies the login reply into Session and, for business users outside the DTH state,
        /// rebuilds the stored permission table. cambioDeNumero keeps the earlier business-user,
        /// account and email values instead of recomputing them.
        /// </summary>
        protected void performLogin(Info info, List<Permiso> permisos, bool cambioDeNumero = false)
        {
            // The full name is updated only when both nombre and apellido are present, so a
            // partial name leaves the previous session name in place.
            if (info != null && info.usuario != null && info.usuario.nombre != null && info.usuario.apellido != null)
            {
                Session.nombre = info.usuario.nombre + " " + info.usuario.apellido;
                Session.nombreSimple = info.usuario.nombre;
                Session.apellido = info.usuario.apellido;
            }
            if (info != null)
            {
                Session.telefono = info.numTelefono;
                // The pilot number always starts equal to the phone number taken from the reply.
                Session.numeroPiloto = Session.telefono;
            }
            bool esUsuarioEmpresas = false;
            if (!cambioDeNumero)
            {
                // Any tipo_usuario other than RESIDENCIAL, compared case-insensitively, marks a
                // business user. A missing tipo_usuario counts as residential.
                if (info.usuario != null && info.usuario.tipo_usuario != null &&
                    !info.usuario.tipo_usuario.ToUpperInvariant().Equals("RESIDENCIAL"))
                {
                    esUsuarioEmpresas = true;
                }
                Session.esUsuarioEmpresas = esUsuarioEmpresas;

                // A non-empty cuenta sets the account flag and is also stored as the session
                // email. Otherwise both are cleared.
                if (info != null && !string.IsNullOrEmpty(info.cuenta))
                {
                    Session.tieneCuentaEnELREVAN = true;
                    Session.email = info.cuenta;
                }
                else
                {
                    Session.tieneCuentaEnELREVAN = false;
                    Session.email = string.Empty;
                }
            }
            else
            {
                // When the number changes, the business flag from the earlier login decides the
                // permission rebuild below.
                esUsuarioEmpresas = Session.esUsuarioEmpresas;
            }

            Session.logueado = true;
            // A non-blank codUso is parsed with int.Parse, so a non-numeric value throws out of
            // performLogin.
            if (info.codUso != null && info.codUso.Trim().Length > 0)
            {
                Session.codEquipo = int.Parse(info.codUso);
            }
            if (info.token != null)
            {
                Session.token = info.token;
            }
            // These fields are overwritten only when present, so a reply without them keeps the
            // values from the earlier session. descPlan below is always overwritten, even with
            // null.
            if (info.codPrestacion != null) Session.codPrestacion = info.codPrestacion;
            if (info.codPlan != null) Session.codPlan = info.codPlan;
            if (info.numAbonado != null) Session.numAbonado = info.numAbonado;
            if (info.codSituacion != null) Session.codSituacion = info.codSituacion;
            if (info.codCliente != null) Session.codCliente = info.codCliente;
            if (info.codCuenta != null) Session.codCuenta = info.codCuenta;
            if (info.codPlanAA != null) Session.codPlanAA = info.codPlanAA;
            if (info.codPlanSCL != null) Session.codPlanSCL = info.codPlanSCL;
            Session.descPlan = info.desPlan;
            var aplicaPortSaldos = false;
            var esPostpagoPrepagado = false;
            var aplicaBloqueoNav = false;
            var aplicaTugo = false;
            var aplicaPlanMedida = false;
            var costoPasaSaldo = string.Empty;

            // bool.TryParse accepts only "true" or "false" in any letter case. A value such as "1"
            // or "si" leaves the flag false.
            if (info.aplicaPortSaldos != null)
            {
                bool.TryParse(info.aplicaPortSaldos, out aplicaPortSaldos);
            }
            if (info.pospagoPrep != null)
            {
                bool.TryParse(info.pospagoPrep, out esPostpagoPrepagado);
            }
            if (info.aplicaTugo != null)
            {
                bool.TryParse(info.aplicaTugo, out aplicaTugo);
            }
            if (info.aplicaPlanMedida != null)
            {
                bool.TryParse(info.aplicaPlanMedida, out aplicaPlanMedida);
            }
            // This flag is read only when Session.codPais is 503. For any other country it stays
            // false, whatever the reply says.
            if (info.aplicaBloqueoNav != null && Session.codPais == 503)
            {
                bool.TryParse(info.aplicaBloqueoNav, out aplicaBloqueoNav);
            }

            // The invariant culture fixes the decimal point, so 1.5 becomes "1.5" on any device.
            costoPasaSaldo = info.costoPasaSaldo.ToString(CultureInfo.InvariantCulture);
            Session.aplicaPortabilidadSaldos = aplicaPortSaldos;
            Session.esPostpagoPrepagado = esPostpagoPrepagado;
            Session.aplicaBloqueoNavegacion = aplicaBloqueoNav;
            Session.aplicaTugo = aplicaTugo;
            Session.costoPasaSaldo = costoPasaSaldo;
            // A missing bag code is stored as "-1".
            Session.codBolsaPasoSaldo = info.codBolsaPasoSaldo != null ? info.codBolsaPasoSaldo : "-1";
            // The "0.00" format always gives two decimals, for example 5 becomes "5.00", using the
            // separator of the current culture.
            Session.montoMinRecargaSOS = info.montoMinRecargaSOS.ToString("0.00");
            Session.montoMaxRecargaSOS = info.montoMaxRecargaSOS.ToString("0.00");
            Session.aplicaPlanMedida = aplicaPlanMedida;

            // Only the exact string "1" turns full-stack on, and anything else turns it off.
            if (info.esFullStack != null && info.esFullStack.Equals("1"))
            {
                Session.esFullStack = true;
            }
            else
            {
                Session.esFullStack = false;
            }


            // When tipoClienteDTH is null, esCybenoTv keeps its earlier value.
            if (info != null && info.tipoClienteDTH != null)
            {
                // The upper-case value is written back into info, so the caller's object is
                // changed as well. The comparisons below therefore ignore case, for example
                // "Prepago" matches PREPAGO.
                info.tipoClienteDTH = info.tipoClienteDTH.ToUpperInvariant();
                if (info.tipoClienteDTH.Equals("PREPAGADO") || info.tipoClienteDTH.Equals("HIBRIDO") ||
                    info.tipoClienteDTH.Equals("PREPAGO"))
                {
                    Session.tipoClienteDTH = info.tipoClienteDTH;
                    Session.esCybenoTv = esCybenoTvState.loginDTH;
                }
                else
                {
                    Session.tipoClienteDTH = string.Empty;
                    Session.esCybenoTv = esCybenoTvState.noCybenoTv;
                }
            }
            // A DTH login, whether from this reply or kept from earlier, clears every stored
            // business permission.
            if (Session.esCybenoTv == esCybenoTvState.loginDTH)
            {
                PermisosEmpresas.deleteAll();
            }
            // The table is rebuilt only when there is at least one permission. A business user
            // with an empty or null list keeps the previously stored rows.
            if (Session.esCybenoTv == esCybenoTvState.noCybenoTv && esUsuarioEmpresas && permisos != null &&
                permisos.Count > 0)
            {
                PermisosEmpresas.deleteAll();
                foreach (var permiso in permisos)
                {
                    var codEtiqueta = 0;
                    // Maps each permission name to the label code of its screen element. faqs,
                    // puntosPago and tiendas use the fixed codes -1, -2 and -3.
                    switch (permiso.elementoPermiso.nombre)
                    {
                        case "botonConsulta":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.paquetes, "botonConsulta").codEtiqueta;
                            break;
                        case "botonDataSharing":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing").codEtiqueta;
                            break;
                        case "botonEnviarEmail":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.saldoPostpago, "botonEnviarEmail").codEtiqueta;
                            break;
                        case "botonPasaSaldo":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo").codEtiqueta;
                            break;
                        case "botonServicios":
                            codEtiqueta = new EtiquetasModel(CodPantalla.miCuenta, "botonServicios").codEtiqueta;
                            break;
                        case "buzonNotificaciones":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "buzonNotificaciones").codEtiqueta;
                            break;
                        case "codigoCybeno":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "codigoCybeno").codEtiqueta;
                            break;
                        case "compraSaldo":
                            codEtiqueta = new EtiquetasModel(CodPantalla.recargas, "compraSaldo").codEtiqueta;
                            break;
                        case "consultasWhatsApp":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "consultasWhatsApp").codEtiqueta;
                            break;
                        case "faqs":
                            codEtiqueta = -1;
                            break;
                        case "labelAlertaFacturas":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.saldoPostpago, "labelAlertaFacturas").codEtiqueta;
                            break;
                        case "labelPendiente":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.saldoPostpago, "labelPendiente").codEtiqueta;
                            break;
                        case "labelSaldo":
                            codEtiqueta = new EtiquetasModel(CodPantalla.saldoPostpago, "labelSaldo").codEtiqueta;
                            break;
                        case "miCuenta":
                            codEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "miCuenta").codEtiqueta;
                            break;
                        case "misBeneficios":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "misBeneficios").codEtiqueta;
                            break;
                        case "misConsumos":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "misConsumos").codEtiqueta;
                            break;
                        case "misOfertas":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "misOfertas").codEtiqueta;
                            break;
                        case "consultaServicios":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "consultaServicios").codEtiqueta;
                            break;
                        case "novedades":
                            codEtiqueta = new EtiquetasModel(CodPantalla.barraNavegacion, "novedades").codEtiqueta;
                            break;
                        case "numerosAfiliados":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "numerosAfiliados").codEtiqueta;
                            break;
                        case "numerosFavoritos":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "numerosFavoritos").codEtiqueta;
                            break;
                        case "pagoFactura":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura").codEtiqueta;
                            break;
                        case "paquetes":
                            codEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "paquetes").codEtiqueta;
                            break;
                        case "puntosPago":
                            codEtiqueta = -2;
                            break;
                        case "recargaSOS":
                            codEtiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "recargaSOS").codEtiqueta;
                            break;
                        case "referidos":
                            codEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "referidos").codEtiqueta;
                            break;
                        case "restaurarApp":
                            codEtiqueta = new EtiquetasModel(CodPantalla.configuracion, "restaurarApp").codEtiqueta;
                            break;
                        case "roaming":
                            codEtiqueta = new EtiquetasModel(CodPantalla.barraNavegacion, "roaming").codEtiqueta;
                            break;
                        case "saldoPostpago":
                            codEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpago").codEtiqueta;
                            break;
                        case "smartControl":
                            codEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "smartControl").codEtiqueta;
                            break;
                        case "tiendas":
                            codEtiqueta = -3;
                            break;
                        case "tiendasRA":
                            codEtiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "tiendasRA").codEtiqueta;
                            break;
                        case "tituloCambiarContrasena":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.configuracion, "tituloCambiarContrasena").codEtiqueta;
                            break;
                        case "tituloGeofencing":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.configuracion, "tituloGeofencing").codEtiqueta;
                            break;
                        case "ultimasLlamadas":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "ultimasLlamadas").codEtiqueta;
                            break;
                        case "pagosRecurrentes":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "pagosRecurrentes").codEtiqueta;
                            break;
                        case "recargasRecurrentes":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "recargasRecurrentes").codEtiqueta;
                            break;
                        case "programarRecurrencias":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "programarRecurrencias").codEtiqueta;
                            break;
                        case "botonVerHistorial":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "botonVerHistorial").codEtiqueta;
                            break;
                        case "recurrenciasSuscritas":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "recurrenciasSuscritas").codEtiqueta;
                            break;
                        case "historialPagos":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "historialPagos").codEtiqueta;
                            break;
                        case "ultimasRecargas":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.recargas, "ultimasRecargas").codEtiqueta;
                            break;
                        case "botonContratarCybenoTv":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.contratacionDTH,
                                    "botonContratarCybenoTv").codEtiqueta;
                            break;
                        case "botonPlanesAlaMedida":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.subMenuPage, "botonPlanesAlaMedida").codEtiqueta;
                            break;
                        case "soporteChat":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.menuPrincipal, "soporteChat").codEtiqueta;
                            break;
                        case "tituloFacturasNoCiclicas":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas").codEtiqueta;
                            break;
                        case "CompraInmediata":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "CompraInmediata").codEtiqueta;
                            break;
                        case "ConCargoFactura":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "ConCargoFactura").codEtiqueta;
                            break;
                        case "InmediataTarjetaCredito":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "InmediataTarjetaCredito").codEtiqueta;
                            break;
                        case "aTerceros":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "aTerceros").codEtiqueta;
                            break;
                        case "InmediataRecurrente":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "InmediataRecurrente").codEtiqueta;
                            break;
                        case "InmediataRecurrenteTarjetaCredito":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "InmediataRecurrenteTarjetaCredito").codEtiqueta;
                            break;
                        case "sinMetodoCompra":
                            codEtiqueta =
                                new EtiquetasModel(CodPantalla.compraPaquetes, "sinMetodoCompra").codEtiqueta;
                            break;
                        default:
                            // Unknown names go straight to the next permission and are never
                            // stored.
                            continue;
                    }
                    // A code of 0, for example a label lookup that yields 0, skips the row.
                    if (codEtiqueta != 0)
                    {
                        var permisoEmpresa = new PermisosEmpresas
                        {
                            nombreEtiqueta = permiso.elementoPermiso.nombre,
                            tienePermiso = permiso.permiso.ToUpperInvariant().Equals("H"),
                            codEtiqueta = codEtiqueta
                        };
                        // Stored under its label code and name, so screens can look up permissions
                        // by label.
                        permisoEmpresa.insertOrUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Disposes only the WWW held at the moment, which is the one from the most recent attempt.
        /// </summary>
        public void Dispose()
        {
            if (webClient != null)
            {
                webClient.Dispose();
            }
        }

        /// <summary>
        /// Inner part of the envelope that genericHandler reads: the result code as text, the
        /// mostrar flag, the text to show, and the cache key to clear on failure.
        /// </summary>
        public class GenericMensaje
        {
            public GenericMensaje()
            {
            }

            public string codResultado { get; set; }

            public string mostrar { get; set; }

            public string descripcion { get; set; }

            public CacheModel.OperationType operationType { get; set; }
        }

        /// <summary>
        /// Envelope that genericHandler works on. It is built from flat values so a subclass can
        /// pass its own parsed reply through the shared handling.
        /// </summary>
        public class GenericRootObject
        {
            /// <summary>
            /// Builds the nested mensaje from the flat values. When no operation type is given, the
            /// enum's default value becomes the cache key that a negative code clears.
            /// </summary>
            public GenericRootObject(string token, string codResultado, string mostrar, string descripccion,
                CacheModel.OperationType operationType = default(CacheModel.OperationType))
            {
                this.token = token;
                mensaje = new GenericMensaje
                {
                    codResultado = codResultado,
                    mostrar = mostrar,
                    descripcion = descripccion,
                    operationType = operationType
                };
            }

            public GenericMensaje mensaje { get; set; }

            public string token { get; set; }
        }
    }
}
