/*
 * Provides an abstract base for server requests and also applies login data to the static Session.
 * The constructor loads the server list for tipoOperacion and starts at index 0. init<T> first
 * tries a cached reply of type T for the current phone number; on a miss it builds a WWW request
 * to the current server's address plus uri. waitRequestOperacion<T> waits on that request and
 * moves to the next server on failure, up to the configured retry limit. It then parses the JSON
 * into T, may save it to cache and calls the subclass's webRequestParsedCallback. exito,
 * numReintento, servidorActual and webClient carry state across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using static Bootstrap;
using Scripts.MyLibs;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Esta clase representa las consultas para el proyecto en segundo plano
	/// </summary>
	public abstract class RequestOperationLog : IDisposable
	{
		protected RequestOperationLog () {
		}

		/// <summary>
		/// Constructor de la peticion
		/// </summary>
		protected RequestOperationLog (string uri, Action callback) {
			this.uri = uri;
			this.callback = callback;
			// Servers are looked up by the constant tipoOperacion, and servidorActual indexes into
			// this list for the first request and for every retry.
			servidores = ServidoresModel.traerServidorTipo (tipoOperacion);
			servidorActual = 0;
		}

		#region Atributos estandar

		/// <summary>
		/// Holds the reply: either the cached object found by init or the LitJson result of type T,
		/// and null when parsing fails.
		/// </summary>
		public object rootObject { get; set; }

		public Action callback { get; set; }

		public string uri { get; set; }

		public string offline_json { get; set; }

		public List<ServidoresModel> servidores { get; set; }

		/// <summary>
		/// Set true once a reply text is accepted or offline JSON is used. If it is already true
		/// when waitRequestOperacion runs, the reply checks are skipped and the empty result string
		/// is what gets parsed.
		/// </summary>
		public bool exito { get; set; }

		/// <summary>
		/// Retries are on by default; when false, a failed reply ends the operation at once and the
		/// callback still runs.
		/// </summary>
		bool _conReintentos = true;

		public bool conReintentos {
			get
			{
				return _conReintentos;
			}
			set
			{
				_conReintentos = value;
			}
		}

		/// <summary>
		/// Counts failed attempts; once it exceeds Script.maxReintentosOperacion, the final branch
		/// of waitRequestOperacion calls back with exito false.
		/// </summary>
		private int numReintento;

		/// <summary>
		/// Index into servidores; it wraps back to 0 after the last server.
		/// </summary>
		protected int servidorActual;

		/// <summary>
		/// The request currently in flight; it is replaced on each retry and disposed by Dispose.
		/// </summary>
		private WWW webClient;

		string _loadingLabel = string.Empty;

		public string loadingLabel {
			get
			{
				return _loadingLabel;
			}
			set
			{
				_loadingLabel = value;
			}
		}

		#endregion

		#region Atributos de Cache

		/// <summary>
		/// Indica si la operacion va a recurrir al cache
		/// </summary>
		public bool cacheable { get; set; }

		/// <summary>
		/// Indica si se debe forzar a almacenar en cache la operacion
		/// sirve para los casos en los que el objeto no se actualiza
		/// pero no se recupera del cache
		/// </summary>
		public bool forceSaveCache { get; set; }
		#endregion

		public string forcedTitle { get; set; }

		public bool forceHideLoadingIcon { get; set; }

		/// <summary>
		/// Tipo de operacion
		/// </summary>
		public CacheModel.OperationType operationType { get; set; }

		public class GenericRootObject
		{
			public GenericRootObject (string logid) {
				this.logid = logid;

			}

			public string logid { get; set; }
		}

		public void genericHandler (GenericRootObject rootObject, Action callback) {
		}


		public const int tipoOperacion = 0;

		public const string CODIGO_RESULTADO_SESSION_EXPIRADA = "-1107";



		/// <summary>
		/// Chooses between cache and network: a usable cached T sets rootObject and skips the
		/// request, otherwise a WWW is created when online. It only builds webClient; nothing in
		/// this method starts waitRequestOperacion or a coroutine.
		/// </summary>
		public void init<T>(Dictionary<string, string> headersMC = null)
		{
			var doRequestOp = true;


			// forceSaveCache alone does not trigger a cache read here, only cacheable does.
			if (cacheable) {
				//intentar traer de cache
				try {

					// The maximum cache age is configured per concrete request class, since
					// GetType returns the subclass type.
					int cacheMaxTime = ConfiguracionCacheModel.getMaxTime (GetType ());

					// Cache entries are keyed by operationType and the session phone number parsed
					// as an int. A non-numeric telefono throws, the exception is swallowed below,
					// and the request goes to the network.
					object cacheResponse = CacheModel.getCache<T> (operationType, 
						                       int.Parse (Session.telefono), 
						                       cacheMaxTime);


					// A null result leaves doRequestOp true, so the server is queried.
					if (cacheResponse != null) {
						rootObject = cacheResponse;
						doRequestOp = false;
					}
				} catch (System.Exception ) {
				}
			}
	
			if (doRequestOp) {

				if (servidores != null) {
					// Logs the full URL: the current server's address followed by uri.
					MyHelpers.WriteLog (servidores [servidorActual].direccion + uri);
				}

				if (!Script.offline) {
					// In offline mode no WWW is built; the reply then comes from offline_json.
					webClient = new WWW (servidores [servidorActual].direccion + uri);
				}

			}
		}

		/// <summary>
		/// Yields once so the callback runs on a later frame rather than inside the caller.
		/// </summary>
		private IEnumerator cachedResponse ()
		{
			yield return true;
			webRequestParsedCallback ();
		}

		/// <summary>
		/// Cuello de botella para los servicios
		/// </summary>
		/// <param name="www">objeto que encapsula la respuesta del servidor</param>
		/// <typeparam name="T">devuelve el objeto respuesta generico</typeparam>
		IEnumerator waitRequestOperacion<T> (WWW www) {
			// Suspends until the WWW finishes; in offline mode the object is not read after this
			// point.
			yield return www;

			string result = string.Empty;

			if (!this.exito) {
				if (Script.offline) {
					// A null offline_json becomes an empty string before UTF-8 decoding.
					result = offline_json != null ? offline_json : string.Empty;
					result = MyHelpers.DecodeFromUtf8 (result);
					exito = true;
				} else if (www.responseHeaders.ContainsKey("STATUS") && www.responseHeaders["STATUS"].Contains(System.Net.HttpStatusCode.OK.ToString()) || string.IsNullOrEmpty(www.error)) {
					// If the request isn't done, exito stays false; with numReintento within the
					// limit, no callback follows.
					if (www.isDone) {
						result = www.text;

						this.exito = true;
					}



				} else if (this.conReintentos) {

					// Moves to the next server and wraps: with 3 servers, index 2 becomes 3 and is
					// reset to 0.
					this.servidorActual++;

					if (this.servidorActual > this.servidores.Count - 1) {
						this.servidorActual = 0;
					}

					// Example with maxReintentosOperacion 3: failures 1 to 3 each start a new
					// request. The 4th failure exceeds the limit, so the final branch below calls
					// the callback with exito false.
					this.numReintento += 1;

					if (this.numReintento <= Script.maxReintentosOperacion) {

						// Builds a retry label from the barraNavegacion text, replacing @valor
						// with the attempt count, e.g. "2/3".
						string reintentoLabel = new EtiquetasModel (CodPantalla.barraNavegacion, "reintento").valor;
						reintentoLabel = reintentoLabel.Replace ("@valor", this.numReintento + "/" + Script.maxReintentosOperacion);


						// A retry replaces webClient and waits on it within this routine.
						webClient = new WWW (servidores [this.servidorActual].direccion + uri);

						// The retry runs as a nested iterator, forwarding each yielded value so
						// the outer coroutine waits for it.
						IEnumerator reintento = waitRequestOperacion<T> (webClient);
						while (reintento.MoveNext ()) {
							yield return reintento.Current;
						}
						// Stops here so the outer run doesn't parse or call back a second time;
						// the nested run already did both.
						yield break;

					}

				} else {
					// Without retries, numReintento is pushed past the limit so the last branch
					// still calls webRequestParsedCallback, reporting failure through exito false.
					this.numReintento = Script.maxReintentosOperacion + 1;
					this.exito = false;
				}


			}

			if (this.exito) {

				MyHelpers.WriteLog (result);

				try {
					// A parse failure leaves rootObject null while exito stays true, so the
					// subclass callback must cope with a null result.
					this.rootObject = LitJson.JsonMapper.ToObject<T> (result);
				} catch (System.Exception ) {
					this.rootObject = null;
				}

				// forceSaveCache saves the reply without enabling the cache read in init;
				// cacheable does both.
				if (cacheable || forceSaveCache) {
					//SAVE CACHE
					try {
						// The entry stores the enum as an int, the phone as an int and the current
						// local time. Any failure here, such as a non-numeric telefono, is ignored
						// so the callback still runs.
						CacheModel cache = new CacheModel {
							operationType = (int)Convert.ChangeType (operationType, typeof(int)),
							phoneNumber = int.Parse (Session.telefono),
							time = DateTime.Now
						};

						//esta llamada puede recurrir a dontinsert
						cache.insertOrUpdate (rootObject);

					} catch (System.Exception ) {
						//CACHE EXCEPTION.
					}
				}
				// Runs after caching, so the subclass sees rootObject already set.
				this.webRequestParsedCallback ();
			} else if (numReintento > Script.maxReintentosOperacion) {
				this.webRequestParsedCallback ();
			}
		}

		/// <summary>
		/// Copies the login reply into the static Session fields, then rebuilds the
		/// PermisosEmpresas table for enterprise users. With cambioDeNumero true, the enterprise
		/// flag and the account/email fields keep their current Session values, while the remaining
		/// fields are refreshed from info.
		/// </summary>
		protected void performLogin(RequestLoginUsuario.Info info, List<RequestLoginUsuario.Permiso> permisos, bool cambioDeNumero) {

			//guardamos el nombre y el apellido
			if ((info != null) && (info.usuario != null) && (info.usuario.nombre != null) && (info.usuario.apellido != null)) {
				// The name is stored only when both parts are present, as "nombre apellido" plus
				// each part separately.
				Scripts.DataModels.Session.nombre = info.usuario.nombre + " " + info.usuario.apellido;
				Scripts.DataModels.Session.nombreSimple = info.usuario.nombre;
				Scripts.DataModels.Session.apellido = info.usuario.apellido;
			}

			if (info != null) {
				Scripts.DataModels.Session.telefono = info.numTelefono;

				// numeroPiloto is set to the same phone number.
				Scripts.DataModels.Session.numeroPiloto = Scripts.DataModels.Session.telefono;
			}



			bool esUsuarioEmpresas = false;

			if (!cambioDeNumero) {
				// Any non-null tipo_usuario other than RESIDENCIAL (in any case) marks an
				// enterprise user; a null usuario or tipo_usuario leaves it false.
				if ((info.usuario != null) && (info.usuario.tipo_usuario != null) && (!info.usuario.tipo_usuario.ToUpperInvariant().Equals("RESIDENCIAL"))) {
					esUsuarioEmpresas = true;
				}

				//guardamos true si es usuaior de empresas
				Scripts.DataModels.Session.esUsuarioEmpresas = esUsuarioEmpresas;

				// A non-empty cuenta doubles as the email; otherwise both the flag and the email
				// are cleared.
				if (((info != null) && (!string.IsNullOrEmpty(info.cuenta)))) {
					Scripts.DataModels.Session.tieneCuentaEnELREVAN = true;
					Scripts.DataModels.Session.email = info.cuenta;
				} else {
					Scripts.DataModels.Session.tieneCuentaEnELREVAN = false;
					Scripts.DataModels.Session.email = string.Empty;
				}

			} else {
				esUsuarioEmpresas = Scripts.DataModels.Session.esUsuarioEmpresas;
			}


			Scripts.DataModels.Session.logueado = true;

			//codigo.Uso del celular guardamos credenciales
			if (info.codUso != null && info.codUso.Trim ().Length > 0) {
				Scripts.DataModels.Session.codEquipo = int.Parse (info.codUso);
			}

			// Each of these fields is copied only when present, so a null in the reply keeps the
			// previous Session value.
			if ((info.token != null)) {
				Scripts.DataModels.Session.token = info.token;
			}

			//guardo el codigo de la prestacion del numero
			if ((info.codPrestacion != null)) {
				Scripts.DataModels.Session.codPrestacion = info.codPrestacion;
			}

			//codigo de plan
			if ((info.codPlan != null)) {
				Scripts.DataModels.Session.codPlan = info.codPlan;
			}

			//numero abonado
			if ((info.numAbonado != null)) {
				Scripts.DataModels.Session.numAbonado = info.numAbonado;
			}

			//situacion
			if (info.codSituacion != null) {
				Scripts.DataModels.Session.codSituacion = info.codSituacion;
			}

			if ((info.codCliente != null)) {
				Scripts.DataModels.Session.codCliente = info.codCliente;
			}
			if ((info.codCuenta != null)) {
				Scripts.DataModels.Session.codCuenta = info.codCuenta;
			}
			if ((info.codPlanAA != null)) {
				Scripts.DataModels.Session.codPlanAA = info.codPlanAA;
			}
			if ((info.codPlanSCL != null)) {
				Scripts.DataModels.Session.codPlanSCL = info.codPlanSCL;
			}

			// Si es usuario Pospago-Prepago o Prepago
			bool aplicaPortabilidadSaldos = false;
			bool esPostpagoPrepagado = false;
			bool aplicaBloqueoNavegacion = false;
			bool aplicaTugo = false;
			bool aplicaPlanMedida = false;
			string costoPasaSaldo = string.Empty;
			Scripts.DataModels.Session.descPlan = info.desPlan;

			// bool.TryParse accepts "true" or "false" in any case; anything else, such as "1",
			// leaves the flag false.
			if(!string.IsNullOrEmpty(info.aplicaPortSaldos))
				bool.TryParse(info.aplicaPortSaldos, out aplicaPortabilidadSaldos);

			if(!string.IsNullOrEmpty(info.pospagoPrep))
				bool.TryParse(info.pospagoPrep, out esPostpagoPrepagado);

			if (!string.IsNullOrEmpty(info.aplicaTugo))
				bool.TryParse(info.aplicaTugo, out aplicaTugo);  

			if (!string.IsNullOrEmpty(info.aplicaPlanMedida))
				bool.TryParse(info.aplicaPlanMedida, out aplicaPlanMedida);

			// This flag is parsed only when Session.codPais equals 503; in every other case it
			// stays false.
			if (!string.IsNullOrEmpty(info.aplicaBloqueoNav) && Session.codPais == 503)
				bool.TryParse(info.aplicaBloqueoNav, out aplicaBloqueoNavegacion);



			// The invariant culture keeps the text independent of the device locale.
			costoPasaSaldo = info.costoPasaSaldo.ToString(CultureInfo.InvariantCulture);

			Scripts.DataModels.Session.aplicaPortabilidadSaldos = aplicaPortabilidadSaldos;
			Scripts.DataModels.Session.esPostpagoPrepagado = esPostpagoPrepagado;
			Scripts.DataModels.Session.aplicaBloqueoNavegacion = aplicaBloqueoNavegacion;
			Scripts.DataModels.Session.aplicaTugo = aplicaTugo;
			Scripts.DataModels.Session.costoPasaSaldo = costoPasaSaldo;
			// A missing codBolsaPasoSaldo is stored as "-1".
			Scripts.DataModels.Session.codBolsaPasoSaldo = info.codBolsaPasoSaldo != null ? info.codBolsaPasoSaldo : "-1";
			// The "0.00" format gives two decimals, e.g. 5 becomes "5.00", using the current
			// culture's separator.
			Scripts.DataModels.Session.montoMinRecargaSOS = info.montoMinRecargaSOS.ToString("0.00");
			Scripts.DataModels.Session.montoMaxRecargaSOS = info.montoMaxRecargaSOS.ToString("0.00");
			Scripts.DataModels.Session.aplicaPlanMedida = aplicaPlanMedida;


			// Only the exact string "1" sets esFullStack; any other value, or null, clears it.
			if (info.esFullStack != null && info.esFullStack.Equals("1")) {
				Scripts.DataModels.Session.esFullStack = true;
			} else {
				Scripts.DataModels.Session.esFullStack = false;
			}

			//llenamos el campo de tipo de cliente tra hibrido board
			if ((info != null) && (info.tipoClienteDTH != null)) {
				// Upper-casing first makes the match case-insensitive and stores the normalized
				// value, e.g. "hibrido" becomes "HIBRIDO". With a null tipoClienteDTH, esCybenoTv
				// keeps its prior Session value.
				info.tipoClienteDTH = info.tipoClienteDTH.ToUpperInvariant ();

				if (info.tipoClienteDTH.Equals ("PREPAGADO") || info.tipoClienteDTH.Equals ("HIBRIDO") || info.tipoClienteDTH.Equals("PREPAGO")) {
					Scripts.DataModels.Session.tipoClienteDTH = info.tipoClienteDTH;
					Scripts.DataModels.Session.esCybenoTv = esCybenoTvState.loginDTH;
				} else {
					Scripts.DataModels.Session.tipoClienteDTH = string.Empty;
					Scripts.DataModels.Session.esCybenoTv = esCybenoTvState.noCybenoTv;
				}
			}


			// A loginDTH session clears all stored enterprise permissions.
			if (Scripts.DataModels.Session.esCybenoTv == esCybenoTvState.loginDTH) {
				PermisosEmpresas.deleteAll ();
			}


			// Permissions are rebuilt only for non-DTH enterprise users with a non-empty list.
			// deleteAll runs first so rows absent from this reply don't remain.
			if ((Scripts.DataModels.Session.esCybenoTv == esCybenoTvState.noCybenoTv) &&
			    (esUsuarioEmpresas) &&
			    (permisos != null) &&
			    (permisos.Count > 0)) {
				PermisosEmpresas.deleteAll ();

				foreach (RequestLoginUsuario.Permiso p in permisos) {
					int codEtiqueta;

					// Maps each permission name to the label code of its screen entry. faqs,
					// puntosPago and tiendas get fixed negative codes, and unknown names get 0.
					switch (p.elementoPermiso.nombre) {
					case "botonConsulta":
						codEtiqueta = (new EtiquetasModel (CodPantalla.paquetes, "botonConsulta")).codEtiqueta;
						break;

					case "botonDataSharing":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "botonDataSharing")).codEtiqueta;
						break;

					case "botonEnviarEmail":
						codEtiqueta = (new EtiquetasModel (CodPantalla.saldoPostpago, "botonEnviarEmail")).codEtiqueta;
						break;

					case "botonPasaSaldo":
						codEtiqueta = (new EtiquetasModel (CodPantalla.saldoPrepago, "botonPasaSaldo")).codEtiqueta;
						break;

					case "botonServicios":
						codEtiqueta = (new EtiquetasModel (CodPantalla.miCuenta, "botonServicios")).codEtiqueta;
						break;

					case "buzonNotificaciones":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "buzonNotificaciones")).codEtiqueta;
						break;

					case "codigoCybeno":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "codigoCybeno")).codEtiqueta;
						break;

					case "compraSaldo":
						codEtiqueta = (new EtiquetasModel (CodPantalla.recargas, "compraSaldo")).codEtiqueta;
						break;

					case "consultasWhatsApp":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "consultasWhatsApp")).codEtiqueta;
						break;

					case "faqs":
						codEtiqueta = -1;
						break;

					case "labelAlertaFacturas":
						codEtiqueta = (new EtiquetasModel (CodPantalla.saldoPostpago, "labelAlertaFacturas")).codEtiqueta;
						break;

					case "labelPendiente":
						codEtiqueta = (new EtiquetasModel (CodPantalla.saldoPostpago, "labelPendiente")).codEtiqueta;
						break;

					case "labelSaldo":
						codEtiqueta = (new EtiquetasModel (CodPantalla.saldoPostpago, "labelSaldo")).codEtiqueta;
						break;

					case "miCuenta":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "miCuenta")).codEtiqueta;
						break;

					case "misBeneficios":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "misBeneficios")).codEtiqueta;
						break;

					case "misConsumos":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "misConsumos")).codEtiqueta;
						break;

					case "misOfertas":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "misOfertas")).codEtiqueta;
						break;

					case "consultaServicios":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "consultaServicios")).codEtiqueta;
						break;

					case "novedades":
						codEtiqueta = (new EtiquetasModel (CodPantalla.barraNavegacion, "novedades")).codEtiqueta;
						break;

					case "numerosAfiliados":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "numerosAfiliados")).codEtiqueta;
						break;

					case "numerosFavoritos":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "numerosFavoritos")).codEtiqueta;
						break;

					case "pagoFactura":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "pagoFactura")).codEtiqueta;
						break;

					case "paquetes":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "paquetes")).codEtiqueta;
						break;

					case "puntosPago":
						codEtiqueta = -2;
						break;

					case "recargaSOS":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "recargaSOS")).codEtiqueta;
						break;

					case "referidos":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "referidos")).codEtiqueta;
						break;

					case "restaurarApp":
						codEtiqueta = (new EtiquetasModel (CodPantalla.configuracion, "restaurarApp")).codEtiqueta;
						break;

					case "roaming":
						codEtiqueta = (new EtiquetasModel (CodPantalla.barraNavegacion, "roaming")).codEtiqueta;
						break;

					case "saldoPostpago":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "saldoPostpago")).codEtiqueta;
						break;

					case "smartControl":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "smartControl")).codEtiqueta;
						break;

					case "tiendas":
						codEtiqueta = -3;
						break;

					case "tiendasRA":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "tiendasRA")).codEtiqueta;
						break;

					case "tituloCambiarContrasena":
						codEtiqueta = (new EtiquetasModel (CodPantalla.configuracion, "tituloCambiarContrasena")).codEtiqueta;
						break;

					case "tituloGeofencing":
						codEtiqueta = (new EtiquetasModel (CodPantalla.configuracion, "tituloGeofencing")).codEtiqueta;
						break;

					case "ultimasLlamadas":
						codEtiqueta = (new EtiquetasModel (CodPantalla.menuPrincipal, "ultimasLlamadas")).codEtiqueta;
						break;

					case "pagosRecurrentes":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "pagosRecurrentes")).codEtiqueta;
						break;

					case "recargasRecurrentes":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "recargasRecurrentes")).codEtiqueta;
						break;

					case "programarRecurrencias":
						codEtiqueta = (new EtiquetasModel (CodPantalla.subMenuPage, "programarRecurrencias")).codEtiqueta;
						break;

					case "botonVerHistorial":
						codEtiqueta = new EtiquetasModel(CodPantalla.compraPaquetes, "botonVerHistorial").codEtiqueta;
						break;

					case "recurrenciasSuscritas":
						codEtiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "recurrenciasSuscritas").codEtiqueta;
						break;

					case "historialPagos":
						codEtiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "historialPagos").codEtiqueta;
						break;

					case "ultimasRecargas":
						codEtiqueta = new EtiquetasModel(CodPantalla.recargas, "ultimasRecargas").codEtiqueta;
						break;

					case "botonContratarCybenoTv":
						codEtiqueta = new EtiquetasModel(CodPantalla.contratacionDTH, "botonContratarCybenoTv").codEtiqueta;
						break;

					case "botonPlanesAlaMedida":
						codEtiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "botonPlanesAlaMedida").codEtiqueta;
						break;

					case "soporteChat":
						codEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "soporteChat").codEtiqueta;
						break;

					case "tituloFacturasNoCiclicas":
						codEtiqueta = new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas").codEtiqueta;
						break;

					default:
						codEtiqueta = 0;
						break;
					}

					// A 0 code skips the row, so unknown permission names are dropped.
					// tienePermiso is true only when permiso is "H" in any case.
					if (codEtiqueta != 0) {
						(new PermisosEmpresas {nombreEtiqueta = p.elementoPermiso.nombre, tienePermiso = p.permiso.ToUpperInvariant().Equals("H"), codEtiqueta = codEtiqueta}).insertOrUpdate();
					}
				}
			}
		}

		//ONLY IF YOU NEED TO "PARSE" SOMETHING
		public abstract void webRequestParsedCallback ();

		/// <summary>
		/// Releases only the WWW currently held in webClient.
		/// </summary>
		public void Dispose () {
			if (webClient != null) {
				webClient.Dispose ();
			}
		}
	}
}
