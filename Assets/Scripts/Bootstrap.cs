/*
 * Bootstrap builds and drives the app shell, reached by other classes through the static Script
 * property that Awake assigns, so anything read before Awake finds null. Awake lays out a 1×4
 * StaticGrid with the top bar and a page area under the orthographic camera, fills four navigation
 * stacks (0 news, 1 main or login flow, 2 roaming submenu, 3 help submenu), and picks the first
 * page from Session state. Swipes and the Escape key go through onBack and the left menu, whose
 * buttons reinitializeMenuBar rebuilds from labels, permissions and login state whenever the
 * session changes. On focus, the app rechecks its version and validates the session token; a
 * successful check then starts the one-time notification popup and the rating prompt. The offer
 * badge on the top bar compares server offers against the comma-separated ids kept in
 * Session.ofertas.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.Pages;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.Data;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Gui3D.Base;

/*! 
 * \brief
 * Clase principal de la aplicación. Maneja toda la estructura de capas, páginas y transiciones de la aplicación.
 * 
 * Objeto principal de la App. Se encarga de crear la división 3D en capas del scene y controlar la navegación, así como de la configuración inicial de la aplicación.
 */
public class Bootstrap : MonoBehaviour {

	/*!
	 * \brief Activar cuando se pruebe la app sin el Backend
	 * Se activa cuando se realiza la integración de la app con el Backend para todo lo que corresponde
	 * a la aplicación del país Ecuador. Se podrá seleccionar cuando se rehaga la aplicación para los otros paises.
	 * La idea sería configurar primero lo que corresponde a Ecuador y después manejar con un parámetro para todos los paises
	 * la integración con el Backend.
	*/
	public bool debugging = true;
	public bool offline = false;
	public int maxReintentosOperacion = 3;
	public int maxReintentosActualizacion = 3;
	[HideInInspector]
	public Scripts.MyLibs.ECPNManager pushManager;
	/// <summary>
	/// Backing field for Script; only Awake assigns it, through the private setter.
	/// </summary>
	private static Bootstrap BootstrapScript = null;
	/*!
	 * \brief Este GameObject es creado de forma Singleton. Si ya existe, no se crea uno nuevo.
	 * Hace mucho mas fácil el acceso a la aplicación.
	 * 
	 * @return Singleton de esta clase.
	 */
	public static Bootstrap Script {
		get {
			return BootstrapScript;
		}
		
		private set {
			BootstrapScript = value;
		}
	}
	/// <summary>
	/// Set to true as soon as revisarVersionApp starts, so later focus events only repeat an update
	/// notice instead of sending a new version request.
	/// </summary>
	[HideInInspector]
	private bool versionChecked = false;
	/// <summary>
	/// Becomes true when revisarPopupNotificacion starts and is never reset here, so the
	/// notification popup is requested at most once per instance.
	/// </summary>
	[HideInInspector]
	private bool popupRevisado = false;
	/// <summary>
	/// Starts true and is cleared only when the server reports a higher version than
	/// MyHelpers.versionApp; together with updateUrl it makes each later focus show the update
	/// notice again.
	/// </summary>
	[HideInInspector]
	private bool correctVersion = true;
	/// <summary>
	/// Store URL taken from the version response for this OS; cleared at the start of every version
	/// callback.
	/// </summary>
	[HideInInspector]
	private string updateUrl = string.Empty;
	/// <summary>
	/// One-shot gate so evaluarApp runs at most once per instance, after the first successful token
	/// validation.
	/// </summary>
	private bool revisarEvaluarApp = true;
	/*!
	 * \brief Altura de la pagina a usar en la pagina principal. Generalmente se utiliza para los creates de las paginas en el ancho y alto.
	 * @return 
	 */
	public float PageHeight{
		get{
			// World screen height minus the top bar height; e.g. a 10-unit screen with a 1-unit
			// bar gives 9. This needs topBar to exist, which is why Awake reads it only after
			// creating the bar.
			return Helpers.getScreenWorldDimentions ().y - topBar.ActualDimentions.y;
		}
	}
	
	/*!
	 * \brief Posición vertical para todas las clases de que hereden de MyPage, al ubicarlas en su lugar correspondiente. Generalmente se usa junto con PageHeight.
	 * @return 
	 */
	public float PageOffset{
		get{
			// Negative half of the bar height, e.g. a 1-unit bar gives -0.5, shifting centred
			// pages down so they sit below the bar.
			return -topBar.ActualDimentions.y / 2;
		}
	}
	
	private int backToPageIndex;
	/*!
	 * \brief La Barra Superior usada por toda la app
	 * @return 
	 */
	[HideInInspector]
	public TopBar topBar{ get; set; }
	/*!
	 * \brief Pagina a usar cuando se navega back.
	 * @return Posición del arreglo de paginas. 0 Siempre será el background. La aplicación vale 1. La pagina principal vale 2.
	 */
	[HideInInspector]
	public int NavigateBackToPageIndex{
		// initBackIndex sets this to 2 when portalApp is true and to 1 otherwise.
		get{ return backToPageIndex; }
		private set{ backToPageIndex = value;}
	}
	/// <summary>
	/// One-column, four-row layout holding the top bar in row 0 and the page space in row 3;
	/// hideBars toggles it as a whole, and quitApplication destroys it.
	/// </summary>
	private Gui3D.Controls.StaticGrid grid;
	public bool portalApp{
		// True when the navigation-bar label "portalAplicaciones" has non-blank text; each access
		// builds a new EtiquetasModel, so the result follows whatever label data is current.
		get{ return new EtiquetasModel (CodPantalla.barraNavegacion, "portalAplicaciones").valor.Trim ().Length > 0; }
	}
	[HideInInspector]
	public bool recargarConsumos{ get; set; }
	[HideInInspector]
	public bool recargarSaldos{ get; set; }
	[HideInInspector]
	public bool recargarFacturas{ get; set; }
	// Use this for initialization
	private void Start () {
		// Runs first so its init calls come before the AppEvents registration below.
		initAppEvents ();
		//Actualizar DB de Contador Versiones.
		if (!PlayerPrefs.HasKey ("version_" + MyHelpers.versionApp) && Session.codPais != 0) {
			PlayerPrefs.SetInt ("version_" + MyHelpers.versionApp, 1);
			AppEvents.registroActualizar ();
		}

		// A push token is requested on every platform except WP8, and only when the stored token
		// is null or blank; this needs a scene object named "ECPNManager" carrying the component.
		if (Platform.ActualRunningPlatform != Platform.RunningPlatform.WP8) {
			pushManager = GameObject.Find ("ECPNManager").GetComponent<Scripts.MyLibs.ECPNManager> ();
			
			if (pushManager.devToken == null || pushManager.devToken.Trim ().Length == 0) {
				pushManager.RequestDeviceToken ();
			}
		}
		LeanTween.init ();
	}

	/// <summary>
	/// Disposes the SQLite database held by iBoxConnector.db when this object goes away; any
	/// exception is only logged, so teardown continues.
	/// </summary>
	private void OnDestroy(){
		try{
			if(iBoxConnector.db != null){
				iBoxConnector.db.GetDatabase().Dispose();
			}
		}catch(Exception e){
			MyHelpers.WriteLog(e);
		}
	}

	/// <summary>
	/// Priority order: an active CirclePager moves to its next tab; otherwise an open left menu is
	/// closed; otherwise the swipe does nothing.
	/// </summary>
	private static void swipeLeftHandler(){
		CirclePager cp = FindObjectOfType<CirclePager> ();
		if (cp != null && cp.isActiveAndEnabled) {
			cp.goNextTab ();
		} else if (MyLeftMenuBar.Instance != null && MyLeftMenuBar.Instance.IsShown) {
			MyLeftMenuBar.Instance.IsShown = false;
		}
	}

	/// <summary>
	/// Priority order: an active CirclePager goes back a tab, an active MySlider swallows the
	/// swipe, the main menu page opens the left menu, and any other page navigates back.
	/// </summary>
	private void swipeRigthHandler(){
		CirclePager cp = FindObjectOfType<CirclePager> ();
		if (cp != null && cp.isActiveAndEnabled) {
			cp.goBackTab ();
		} else {
			MySlider ms = FindObjectOfType<MySlider> ();
			if(ms != null && ms.isActiveAndEnabled){
				return;
			}else if (Navigation.CurrentPage.GetType ().Equals (typeof(MenuPrincipalMain)) && FindObjectOfType (typeof(Encuesta)) == null && FindObjectOfType(typeof(CambiarUsuario)) == null && FindObjectOfType(typeof(PopupSaldoPostpago)) == null && FindObjectOfType(typeof(MyMessageBox)) == null && FindObjectOfType(typeof(BlackTransparentBackground)) == null && FindObjectOfType(typeof(DropDownPopup)) == null && MyLeftMenuBar.Instance != null && !MyLeftMenuBar.Instance.IsShown) {
				MyLeftMenuBar.Instance.IsShown = true;
			}else if(Navigation.CanNavigateBack && !Navigation.CurrentPage.GetType().Equals(typeof(NovedadesMain))){
				onBack (Navigation.Effect.HorizontalSlide);
			}
		}
	}
	/*!
	 * \brief Método llamado al principio antes del Start
	 * Aquí se inicializa esta clase y se crean todas las Paginas de la App
	 */
	private void Awake() {
		// Lets the device's own sleep setting decide screen dimming.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		// The singleton is the Bootstrap component on the orthographic camera from
		// BaseConfiguration, so BaseConfiguration.Script must already exist at this point.
		Script = BaseConfiguration.Script.orthographicCamera.GetComponent<Bootstrap> ();

		// StartCoroutine runs updateDB's body synchronously up to its first yield, so a DB reset
		// and its loading box happen before any page below is built.
		StartCoroutine (updateDB());

		// Marks versionChecked, so the first focus event after launch does not start a second
		// version request.
		revisarVersionApp ();
		
		grid = MyGameObject.Instantiate<StaticGrid> ();
		// One column and four rows; only rows 0 and 3 are filled below.
		grid.create (1, 4);
		
		topBar = MyGameObject.Instantiate<TopBar> ();
		grid.addChildren (0, 0, topBar);
		
		// PageOffset is read here, after topBar exists, because it depends on the bar's height.
		BaseConfiguration.Script.PageOffset = PageOffset; //Se debe crear despues de crear la TopBar. Asi controlamos el PageOffset
		EmptySpace pageSpace = MyGameObject.Instantiate<EmptySpace> ();
		pageSpace.gameObject.name = "pageSpace";
		// Fills the full screen width and the height left under the top bar.
		pageSpace.ActualDimentions = new Vector3 (Helpers.getScreenWorldDimentions ().x, PageHeight, 0.1f);
		grid.addChildren (0, 3, pageSpace);
		
		// Four stacks: 0 news, 1 main or login flow, 2 roaming submenu, 3 help submenu.
		Navigation.initializeNavigationStack(4);
		// portalApp reads label data, so this depends on updateDB having already run.
		initBackIndex ();
		//Creamos el Stack principal
		NovedadesMain home = MyGameObject.Instantiate<NovedadesMain> ();
		home.create ();
		Navigation.initializeStack (0, home);
		
		// With no country chosen, the bars are hidden and the country login page becomes stack 1;
		// its position is captured before navigateToStack and written back afterwards, keeping z
		// at 100 whatever position navigation sets.
		if (Session.codPais == Paises.NINGUNO) {
			hideBars (true);
			LoginPais loginPais = MyGameObject.Instantiate<LoginPais> ();
			Helpers.setLayerRecursively (loginPais.gameObject, LayerMask.NameToLayer ("OrthographicObjects"));
			
			Vector3 position = loginPais.transform.localPosition;
			position.z = 100;
			Navigation.initializeStack (1, loginPais);
			Navigation.navigateToStack (1);
			loginPais.transform.localPosition = position;
		} else {
			pantallaInicio ();
		}
		
		// Stacks 2 and 3 are created here; reinitializeMenuBar below replaces them again when no
		// TV state is set.
		SubMenuPage subMenu2 = MyGameObject.Instantiate<SubMenuPage> ();
		subMenu2.create(SubMenuPage.SubMenusItems.RoamingMain, new EtiquetasModel(CodPantalla.barraNavegacion,"roaming").valor);
		Navigation.initializeStack (2, subMenu2);  
		
		//Creamos lo mismo pero para Ayuda
		SubMenuPage subMenu = MyGameObject.Instantiate<SubMenuPage>();
		subMenu.create(SubMenuPage.SubMenusItems.AyudaMain, new EtiquetasModel(CodPantalla.barraNavegacion, "ayuda").valor);
		Navigation.initializeStack (3, subMenu);  
		
		Navigation.navigationTime = 0.5f;
		Session.tiempoBloqueado = "N";
		// Stack 1 is reselected after stacks 2 and 3 were initialised, so the page chosen by
		// pantallaInicio is the one on screen.
		if (Session.codPais != Paises.NINGUNO) {
			Navigation.navigateToStack (1); //Se cambia de 2 a 1 por el nuevo flujo de cambio de Pais Default
		}
		// Fills the phone number or title and the icon on the top bar for an existing session.
		if (Session.logueado) {
			cargarTelefonoTitulo();
		}
		// Builds the left menu only after every stack exists, because it reinitialises stacks 2
		// and 3.
		reinitializeMenuBar ();
		
		
		// The grid is parented to the orthographic camera, moved to layer 9, and placed at z 120
		// so it renders through that camera.
		grid.transform.parent = BaseConfiguration.Script.orthographicCamera.transform;
		Helpers.setChildrenLayer (grid.gameObject, 9);
		grid.correctCenter (false);
		Vector3 pos = grid.transform.localPosition;
		pos.z = 120;
		grid.transform.localPosition = pos;

		// The swipe handlers are registered once here; the left one is static and needs no
		// instance.
		InputHandler.Script.OnSwipeRight += delegate() {
			swipeRigthHandler();
		};

		InputHandler.Script.OnSwipeLeft += delegate() {
			swipeLeftHandler();
		};

		// Refreshes the label catalog on every launch for the current country, with no completion
		// callback.
		new CatalogoActualizacion (Urls.getUrlActualizacion (Session.codPais, "ELREVAN"), Session.codPais, null, 0);
		// A forced PIN entry replaces stack 1 with ValidarPinUsuario, overriding the page
		// pantallaInicio placed there.
		if (Session.codPais != Paises.NINGUNO && Session.forzarIngresoPin) {
			ValidarPinUsuario pagina = MyGameObject.Instantiate<ValidarPinUsuario>();
			pagina.create( Session.email, Session.telefono, Session.codPais,false, true, false, false);
			Navigation.initializeStack (1, pagina);
			Navigation.navigateToStack (1);
		}
	}

	/*!
	 * \brief Método principal del engine que se ejecuta constantemente
	 */
	public void Update () {
		// On Android, Unity reports the hardware back button as Escape, so it shares the same path
		// as the back gesture.
		if(Input.GetKeyUp(KeyCode.Escape)){
			onBack(Navigation.Effect.Default);
		}
	}

	/// <summary>
	/// Sets popupRevisado before the request, so a second focus event cannot start another request
	/// while this one is pending.
	/// </summary>
	public IEnumerator revisarPopupNotificacion(){
		popupRevisado = true;
		
		RequestPopUpNotificaciones request = null;
		request = new RequestPopUpNotificaciones(Urls.getUrlPopUpNotificacion(), delegate () {
			if(request != null && request.rootObject != null){
				RequestPopUpNotificaciones.RootObject rootObj = (RequestPopUpNotificaciones.RootObject)request.rootObject;
				// Only the first entry of retorno is used; it is shown only when codResultado is
				// 0, asunto and leido are present, and leido equals "NO" after trimming and
				// upper-casing.
				if(rootObj != null && rootObj.codResultado == 0 && rootObj.retorno != null && rootObj.retorno.Count > 0 && rootObj.retorno[0].asunto != null && rootObj.retorno[0].leido != null && rootObj.retorno[0].leido.ToUpperInvariant().Trim().Equals("NO")){
					PopupNotificaciones popup = MyGameObject.Instantiate<PopupNotificaciones>();
					if(rootObj.retorno[0].tipo_push_notificacion != null){
						// The mode passed to popup.create is 1 for BUZON, 2 for PANTALLA, 3 for
						// URL and 0 for any other type; only PANTALLA and URL pass
						// valor_notificacion on.
						switch(rootObj.retorno[0].tipo_push_notificacion){
							case "BUZON": popup.create(rootObj.retorno[0].asunto, rootObj.retorno[0].cuerpo, rootObj.retorno[0].img64, rootObj.retorno[0].url, 1, string.Empty); break;
							case "PANTALLA": 
								if(!rootObj.retorno[0].valor_notificacion.Trim().Equals("10")){
								popup.create(rootObj.retorno[0].asunto, rootObj.retorno[0].cuerpo, rootObj.retorno[0].img64, rootObj.retorno[0].url, 2, rootObj.retorno[0].valor_notificacion);
							}else{//bloquear popup de portada sin consulta de facturas
								// For value "10", the popup is created only for noCybenoTv users
								// with codEquipo 2 or 10, or for loginDTH users whose
								// tipoClienteDTH is not "PREPAGO".
								if((Session.esCybenoTv == esCybenoTvState.noCybenoTv && (Session.codEquipo == 10 || Session.codEquipo == 2)) || (Session.esCybenoTv == esCybenoTvState.loginDTH && !Session.tipoClienteDTH.Equals("PREPAGO"))){
									popup.create(rootObj.retorno[0].asunto, rootObj.retorno[0].cuerpo, rootObj.retorno[0].img64, rootObj.retorno[0].url, 2, rootObj.retorno[0].valor_notificacion);
								}
							}
							break;
							case "URL": popup.create(rootObj.retorno[0].asunto, rootObj.retorno[0].cuerpo, rootObj.retorno[0].img64, rootObj.retorno[0].url, 3 , rootObj.retorno[0].valor_notificacion); break;
							default: popup.create(rootObj.retorno[0].asunto, rootObj.retorno[0].cuerpo, rootObj.retorno[0].img64, rootObj.retorno[0].url, 0, string.Empty); break;
						}
					}
					
				}
			}
		},string.Empty);
		
		// The coroutine ends after one step; the popup appears later from the request callback.
		yield return this;
	}
	
	/// <summary>
	/// With no blocking overlay, the back action closes the left menu, navigates back, or asks to
	/// quit at the root. With an overlay, it closes any Encuesta, CambiarUsuario or
	/// PopupSaldoPostpago. MyMessageBox, BlackTransparentBackground and DropDownPopup block back
	/// navigation without being closed here.
	/// </summary>
	private void onBack(Navigation.Effect effect){
		if(FindObjectOfType (typeof(Encuesta)) == null && FindObjectOfType(typeof(CambiarUsuario)) == null && FindObjectOfType(typeof(PopupSaldoPostpago)) == null && FindObjectOfType(typeof(MyMessageBox)) == null && FindObjectOfType(typeof(BlackTransparentBackground)) == null && FindObjectOfType(typeof(DropDownPopup)) == null ){
			if (MyLeftMenuBar.Instance.IsShown) {
				MyLeftMenuBar.Instance.IsShown = false;
			} else if(Navigation.CanNavigateBack){
				
				// GraficasNivelDos always goes back with a horizontal slide, whatever effect the
				// caller passed.
				if(FindObjectOfType (typeof(GraficasNivelDos)) != null){
					Navigation.navigateBackward (Navigation.Effect.HorizontalSlide, true, true);
				}else{
					Navigation.navigateBackward (effect, true, true);
				}
			}else {
				// At the root of the stack, back asks for confirmation, and a yes answer shuts the
				// app down through quitApplication.
				MyMessageBox.Question (new EtiquetasModel (CodPantalla.barraNavegacion, "cerrarApp").valor).Callback+=delegate(bool response) {
					if(response){
						StartCoroutine(quitApplication());
					} 
				};
			}
		}else{

			if(FindObjectOfType(typeof(Encuesta)) != null){
				Encuesta encuesta = (Encuesta)FindObjectOfType(typeof(Encuesta));
				Destroy(encuesta.gameObject);
			}

			if(FindObjectOfType (typeof(CambiarUsuario)) != null){
				CambiarUsuario cambiar = (CambiarUsuario)FindObjectOfType(typeof(CambiarUsuario));
				Destroy(cambiar.gameObject);
			}

			if(FindObjectOfType (typeof(PopupSaldoPostpago)) != null){
				PopupSaldoPostpago popup = (PopupSaldoPostpago)FindObjectOfType(typeof(PopupSaldoPostpago));
				popup.close();
			}
		}
	}
	
	/// <summary>
	/// Destroys the grid, then disables the cameras one per frame, clearing to black after each
	/// end-of-frame wait, so each later frame renders with one camera fewer before
	/// Application.Quit.
	/// </summary>
	private IEnumerator quitApplication(){
		DestroyImmediate (grid.gameObject);
		BaseConfiguration.Script.orthographicCamera.enabled = false;
		yield return new WaitForEndOfFrame ();
		
		GL.Clear (true,true, Color.black);
		BaseConfiguration.Script.perspectiveCamera.enabled = false;
		yield return new WaitForEndOfFrame ();
		
		GL.Clear (true,true, Color.black);
		BaseConfiguration.Script.TopOrthographicCamera.enabled = false;
		yield return new WaitForEndOfFrame ();
		
		GL.Clear (true,true, Color.black);
		Application.Quit ();
	}

	public void OnApplicationFocus(bool focusStatus){
		// The Script check limits this to after Awake has set the singleton; the first focus
		// checks the version, and later focuses only repeat a pending update notice.
		if (focusStatus && Script != null) {
			if(!versionChecked){
				revisarVersionApp ();
			}else{
				if(!correctVersion && updateUrl.Trim ().Length > 0){
					MyMessageBox.Notification (new EtiquetasModel(CodPantalla.barraNavegacion, "versionIncorrecta").valor, "Aceptar", "Cybeno", null).Callback+=delegate(bool response){
						Application.OpenURL(updateUrl);
					};
				}
			}
		}
		
		// The token is validated only for a logged-in session, with no message box already shown
		// and a TV state other than ordenServicio.
		if (focusStatus && Session.logueado && Script != null && FindObjectOfType (typeof(MyMessageBox)) == null && Session.esCybenoTv != esCybenoTvState.ordenServicio) {
			RequestValidarToken request = null; request = new RequestValidarToken (Urls.getUrlValidarToken (Session.codPais.ToString (), Session.telefono, Session.token), delegate {
				RequestValidarToken.RootObject rootObject = (RequestValidarToken.RootObject)request.rootObject;
				if(rootObject != null){
					// Any result other than "OK" shows a session-expired notice, and acknowledging
					// it runs logout.
					if (!rootObject.resultado.Equals ("OK") && FindObjectOfType (typeof(MyMessageBox)) == null) {
						MyMessageBox.Notification (new EtiquetasModel (CodPantalla.menuPrincipal, "sesionExpirada").valor, "Aceptar", "Cybeno", null).Callback+=delegate(bool response) {
							Scripts.Data.Coroutiner.StartCoroutine (logout());
						};
					} else if (rootObject.resultado.Equals("OK")) {
						// A valid token unlocks the one-time notification popup and the one-time
						// rating check.
						if(!popupRevisado){
							Scripts.Data.Coroutiner.StartCoroutine(revisarPopupNotificacion());
						}
						if(revisarEvaluarApp){
							revisarEvaluarApp = false;
							evaluarApp();
						}
					}
				}
			}, string.Empty);
		}
		
		// The "cerradoWidget" flag is consumed: it is reset to 0 before logging out, so it
		// triggers once per time it is set.
		if(focusStatus && Session.codPais != Paises.NINGUNO && PlayerPrefs.HasKey("cerradoWidget") && PlayerPrefs.GetInt("cerradoWidget") == 1){
			PlayerPrefs.SetInt("cerradoWidget",0);
			StartCoroutine(logout());
		}
	}

	/*!
	 * \brief Esconder la barra superior y menu de inferior.
	 * 
	 * @param hide True si desea esconder la barra. False de lo contrario
	 */
	public void hideBars(bool hide){
		// Hides the whole grid, so the top bar and the page-space row disappear together.
		grid.Hidden = hide;
	}

	/// <summary>
	/// When the stored DB version differs from MyHelpers.versionDB, it shows a loading box and
	/// deletes the database. With a country set, the catalog is downloaded again and the loading
	/// box closes in the callback; without one, the box closes at once.
	/// </summary>
	private IEnumerator updateDB(){
		VersionDBModel versionDB = new VersionDBModel ();
		if (!versionDB.getVersion().Equals (MyHelpers.versionDB)) {
			MyMessageBox tmpLoading = null;
			tmpLoading = MyMessageBox.Loading (new EtiquetasModel (CodPantalla.configuracion, "restaurarAppLoading").valor, null, null, "Cybeno", false);
			SQLiteConnector.deleteDB ();
			if(Session.codPais != Paises.NINGUNO){
				new CatalogoActualizacion (Urls.getUrlActualizacion (Session.codPais, "ELREVAN"), Session.codPais, delegate() {
					if(tmpLoading != null){
						tmpLoading.destroy ();
					}
				}, 0);
			}else{
				tmpLoading.destroy ();
			}
		}
		yield return null;
	}

	/// <summary>
	/// The callback takes the first retorno whose sistemaOperativo matches this OS
	/// case-insensitively. Versions are compared as integers after removing the dots, and any
	/// parsing error is swallowed, leaving correctVersion unchanged.
	/// </summary>
	void revisarVersionApp (){
		versionChecked = true;
		RequestVersionApp versionApp = null;
		versionApp = new RequestVersionApp(Urls.getUrlVersionApp(), delegate {
			string so = MyHelpers.obtenerSistemaOperativo().ToUpperInvariant();
			string version = string.Empty;
			updateUrl = string.Empty;
			try{
				if(versionApp != null && versionApp.rootObject != null){
					RequestVersionApp.RootObject rootObject = (RequestVersionApp.RootObject)versionApp.rootObject;
					if(rootObject != null && rootObject.retorno != null && rootObject.retorno.Count > 0){
						foreach(RequestVersionApp.Retorno retorno in rootObject.retorno){
							if(retorno.sistemaOperativo != null && retorno.sistemaOperativo.ToUpperInvariant().Equals(so)){
								version = retorno.version;
								updateUrl = retorno.url;
								break;
							}
						}
						if(version.Trim ().Length > 0 && updateUrl.Trim().Length > 0){
							// E.g. a server "2.1.3" becomes 213 and a local "2.0.9" becomes 209;
							// 213 > 209, so the update notice opens updateUrl when acknowledged.
							int versionNueva = int.Parse (version.Replace(".",string.Empty));
							int versionVieja = int.Parse (MyHelpers.versionApp.Replace(".",string.Empty));
							if(versionNueva > versionVieja){
								correctVersion = false;
								MyMessageBox.Notification (new EtiquetasModel (CodPantalla.barraNavegacion, "versionIncorrecta").valor, "Aceptar", "Cybeno", null).Callback+=delegate(bool response) {
									Application.OpenURL(updateUrl);
								};
							}
						}
					}
				}
			}catch(Exception){
			}
		}, string.Empty);		
	}
	
	/*!
	 * \brief Eliminar la página de Login país. Va al inicio de la aplicación.
	 */
	public void deleteLoginPais(){
		// After a country is chosen, stack 1 becomes the user login page, the menu is rebuilt, and
		// the catalog is refreshed for the new Session.codPais.
		LoginUsuario login = MyGameObject.Instantiate<LoginUsuario>();
		login.create(null);
		Navigation.initializeStack(1, login);
		Navigation.navigateToStack(1);
		reinitializeMenuBar();
		new CatalogoActualizacion(Urls.getUrlActualizacion(Session.codPais, "ELREVAN"), Session.codPais, null, 0);
	}
	
	/*!
	 * \brief Mostrar la página de login cuando se presiona volver atrás en la de validar clave o si estamos en la de inicio y se quiere iniciar sesión con otro número.
	 */
	public void showLoginPage(){
		// Replaces stack 1 with the default-country login page and rebuilds the menu for the
		// logged-out state.
		LoginPaisPredeterminado login = MyGameObject.Instantiate<LoginPaisPredeterminado>();
		login.create();
		Navigation.initializeStack(1, login);
		Navigation.navigateToStack(1);
		reinitializeMenuBar();
	}
	
	public void showLoginConfirmacionPage(string correo_ingresado){
		LoginUsuarioConfirmacion login = MyGameObject.Instantiate<LoginUsuarioConfirmacion>();
		// The download event is registered before the confirmation page is built.
		AppEvents.registrarDescarga ();

		login.create(correo_ingresado);
		Navigation.initializeStack(1, login);
		Navigation.navigateToStack(1);
		reinitializeMenuBar();
	}

	/// <summary>
	/// The menu is hidden without animation, and a frame passes before pantallaInicio rebuilds
	/// stack 1, then one more frame before the coroutine ends.
	/// </summary>
	private IEnumerator showHome(){
		MyLeftMenuBar.Instance.hideUnanimated ();
		yield return null;
		pantallaInicio();
		yield return null;
	}

	/// <summary>
	/// Destroys the current left menu immediately, so MyLeftMenuBar.Instance cannot point at the
	/// old one, then builds buttons for the regular branch or the TV branch. Most buttons need a
	/// non-blank label and a PermisosEmpresas permission, and many also need a login.
	/// </summary>
	public void reinitializeMenuBar(){


		// Every button gets a left margin of -0.17 from buttonColumn and a top margin of -0.05
		// from menuColumn.
		float menuColumn = -0.05f;
		float buttonColumn = -0.17f;

		if (MyLeftMenuBar.Instance != null && MyLeftMenuBar.Instance.gameObject != null) {
			DestroyImmediate (MyLeftMenuBar.Instance.gameObject);
		}

		PantallaModel pantalla = null;
		List<MyLeftMenuBarButton> items = new List<MyLeftMenuBarButton>();

		// The regular branch rebuilds stacks 2 and 3; the TV branch further down rebuilds only
		// stack 3.
		if(Session.esCybenoTv == esCybenoTvState.noCybenoTv){
			pantalla = new PantallaModel(CodPantalla.barraNavegacion);
			MyLeftMenuBarButton itemCuenta = MyGameObject.Instantiate<MyLeftMenuBarButton>();
			itemCuenta.create("Textures/ElrevanTextures/Icons/IconMiCuenta", pantalla.getEtiqueta("cuenta").valor, 0);
			itemCuenta.createColiderBackground();
			itemCuenta.menuPlaceHolder = false;
			itemCuenta.MarginProperty.Left = buttonColumn;
			itemCuenta.MarginProperty.Top = menuColumn;
			// The account button rebuilds the start page through showHome instead of opening a
			// label target.
			itemCuenta.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
				StartCoroutine(showHome());
			};
			items.Add(itemCuenta);
			if(Session.logueado){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "paquetes");
				if(etiqueta.valor.Trim ().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("paquetes")){
					MyLeftMenuBarButton itemPaquetes = MyGameObject.Instantiate<MyLeftMenuBarButton>();
					itemPaquetes.create(etiqueta.getIcono(), etiqueta.valor, 0);
					itemPaquetes.createColiderBackground();
					
					itemPaquetes.menuPlaceHolder = false;
					itemPaquetes.MarginProperty.Left = buttonColumn;
					itemPaquetes.MarginProperty.Top = menuColumn;
					// Each label-driven button opens its target through GoToPage and then
					// refreshes the offer badge.
					itemPaquetes.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
						new EtiquetasModel(CodPantalla.menuPrincipal, "paquetes").GoToPage();

						StartCoroutine(actualizarNotificacionOfertas());


					};
					items.Add(itemPaquetes);
				}
			}

			if(Session.logueado){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "misOfertas");
				if(etiqueta.valor.Trim ().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("misOfertas")){
					MyLeftMenuBarButton itemMisOfertas = MyGameObject.Instantiate<MyLeftMenuBarButton>();
					itemMisOfertas.create(etiqueta.getIcono(), etiqueta.valor, 1);
					itemMisOfertas.createColiderBackground();
					
					itemMisOfertas.menuPlaceHolder = false;
					itemMisOfertas.MarginProperty.Left = buttonColumn;
					itemMisOfertas.MarginProperty.Top = menuColumn;
					// The offers button clears the badge first, since the user is about to see the
					// offers.
					itemMisOfertas.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
						Coroutiner.StartCoroutine (eliminarNotificacion());
						new EtiquetasModel(CodPantalla.menuPrincipal, "misOfertas").GoToPage();
					};
					items.Add(itemMisOfertas);
				}
			}
			
			// Chat appears only for a logged-in user whose "soporteChat" label has activoLateral
			// equal to "SI".
			if(Session.logueado && new EtiquetasModel(CodPantalla.menuPrincipal, "soporteChat").activoLateral != null && new EtiquetasModel(CodPantalla.menuPrincipal, "soporteChat").activoLateral.Equals("SI")){
				EtiquetasModel etiquetaChat = new EtiquetasModel(CodPantalla.menuPrincipal, "soporteChat");
				MyLeftMenuBarButton itemChat = MyGameObject.Instantiate<MyLeftMenuBarButton>();
				itemChat.create("Textures/ElrevanTextures/Icons/chat-ai", etiquetaChat.valor, 0);
				itemChat.createColiderBackground();
				itemChat.menuPlaceHolder = false;
				itemChat.MarginProperty.Left = buttonColumn;
				itemChat.MarginProperty.Top = menuColumn;
				itemChat.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
					// The query string with the phone number and email is appended to the
					// "urlChat" label value.
					string parametros = "?numero="+Session.telefono+"&correo="+Session.email;

					// Each tap adds a new MyWebView component to this object and logs the chat
					// access through RequestIngresoEnvioChat.
					MyWebView webview =  gameObject.AddComponent<MyWebView>();
					webview.Init(gameObject.name, new EtiquetasModel (CodPantalla.menuPrincipal, "urlChat").valor + parametros, null);
					RequestIngresoEnvioChat request_chat = new RequestIngresoEnvioChat (Urls.getUrlRegistroLogChat (), null);
					StartCoroutine(actualizarNotificacionOfertas());
				};
				items.Add(itemChat);
			}

			if(Session.logueado && PermisosEmpresas.tienePermisoEtiqueta("miCuenta")){
				MyLeftMenuBarButton itemCuentaMenuLateral = MyGameObject.Instantiate<MyLeftMenuBarButton>();
				itemCuentaMenuLateral.create("Textures/ElrevanTextures/Icons/IconMiInformacion", new EtiquetasModel (CodPantalla.menuPrincipal, "miCuenta").valor, 0);
				itemCuentaMenuLateral.createColiderBackground();
				itemCuentaMenuLateral.menuPlaceHolder = false;
				itemCuentaMenuLateral.MarginProperty.Left = buttonColumn;
				itemCuentaMenuLateral.MarginProperty.Top = menuColumn;
				itemCuentaMenuLateral.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
					new EtiquetasModel(CodPantalla.menuPrincipal, "miCuenta").GoToPage();
					StartCoroutine(actualizarNotificacionOfertas());
				};
				items.Add(itemCuentaMenuLateral);
			}
			if(Session.logueado){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "consultaServicios");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("consultaServicios")){
					MyLeftMenuBarButton itemConsultaServicios = MyGameObject.Instantiate<MyLeftMenuBarButton>();
					itemConsultaServicios.create(etiqueta.getIcono(), etiqueta.valor, 0);
					itemConsultaServicios.createColiderBackground();
					itemConsultaServicios.menuPlaceHolder = false;
					itemConsultaServicios.MarginProperty.Left = buttonColumn;
					itemConsultaServicios.MarginProperty.Top = menuColumn;
					itemConsultaServicios.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
						new EtiquetasModel(CodPantalla.menuPrincipal, "consultaServicios").GoToPage();
						StartCoroutine(actualizarNotificacionOfertas());
					}; 
					items.Add(itemConsultaServicios);
				}
			}
			
			// The news entry needs no login; it switches to stack 0 and refreshes the top bar with
			// false.
			if(PermisosEmpresas.tienePermisoEtiqueta("novedades")){
				MyLeftMenuBarButton itemNovedades = MyGameObject.Instantiate<MyLeftMenuBarButton>();
				itemNovedades.create("Textures/ElrevanTextures/Icons/iconNovedades", pantalla.getEtiqueta("novedades").valor, 0);
				itemNovedades.createColiderBackground();
				
				itemNovedades.menuPlaceHolder = false;
				itemNovedades.MarginProperty.Left = buttonColumn;
				itemNovedades.MarginProperty.Top = menuColumn;
				itemNovedades.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
					Navigation.navigateToStack (0);
					((MyPage)Navigation.CurrentPage).refreshTopBar(false);
					StartCoroutine(actualizarNotificacionOfertas());
				};
				items.Add(itemNovedades);
			}

			if(Session.logueado){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "misBeneficios");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("misBeneficios")){
					MyLeftMenuBarButton itemMisBeneficios = MyGameObject.Instantiate<MyLeftMenuBarButton>();
					itemMisBeneficios.create(etiqueta.getIcono(), etiqueta.valor, 0);
					itemMisBeneficios.createColiderBackground();
					itemMisBeneficios.menuPlaceHolder = false;
					itemMisBeneficios.MarginProperty.Left = buttonColumn;
					itemMisBeneficios.MarginProperty.Top = menuColumn;
					itemMisBeneficios.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
						new EtiquetasModel(CodPantalla.menuPrincipal, "misBeneficios").GoToPage();
						StartCoroutine(actualizarNotificacionOfertas());
					}; 
					items.Add(itemMisBeneficios);
				}
			}

			// Roaming also needs no login; it switches to the roaming submenu on stack 2.
			if(PermisosEmpresas.tienePermisoEtiqueta("roaming")){
				MyLeftMenuBarButton itemRoaming = MyGameObject.Instantiate<MyLeftMenuBarButton>();
				itemRoaming.create("Textures/ElrevanTextures/Icons/iconRoaming", pantalla.getEtiqueta("roaming").valor, 0);
				itemRoaming.createColiderBackground();
				
				itemRoaming.menuPlaceHolder = false;
				itemRoaming.MarginProperty.Left = buttonColumn;
				itemRoaming.MarginProperty.Top = menuColumn;
				itemRoaming.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
					Navigation.navigateToStack (2);
					((MyPage)Navigation.CurrentPage).refreshTopBar(false);
					StartCoroutine(actualizarNotificacionOfertas());
				};
				items.Add(itemRoaming);
			}

			if(Session.logueado){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "referidos");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("referidos")){
					MyLeftMenuBarButton itemReferidos = MyGameObject.Instantiate<MyLeftMenuBarButton>();
					itemReferidos.create(etiqueta.getIcono(), etiqueta.valor, 0);
					itemReferidos.createColiderBackground();
					itemReferidos.menuPlaceHolder = false;
					itemReferidos.MarginProperty.Left = buttonColumn;
					itemReferidos.MarginProperty.Top = menuColumn;
					itemReferidos.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
						new EtiquetasModel(CodPantalla.menuPrincipal, "referidos").GoToPage();
						StartCoroutine(actualizarNotificacionOfertas());
					}; 
					items.Add(itemReferidos);
				}
			}
			
			// The menu title comes from the navigation-bar "titulo" label.
			MyLeftMenuBar.create(pantalla.getEtiqueta("titulo").valor, items);
			
			// Stacks 2 and 3 are rebuilt on every call, replacing the pages created in Awake.
			SubMenuPage subMenu2 = MyGameObject.Instantiate<SubMenuPage>();
			subMenu2.create(SubMenuPage.SubMenusItems.RoamingMain, new EtiquetasModel(CodPantalla.barraNavegacion,"roaming").valor);
			Navigation.initializeStack (2, subMenu2); 
			
			SubMenuPage subMenu = MyGameObject.Instantiate<SubMenuPage>();
			subMenu.create(SubMenuPage.SubMenusItems.AyudaMain, new EtiquetasModel(CodPantalla.barraNavegacion, "ayuda").valor);
			Navigation.initializeStack (3, subMenu);

		} else{
			// The TV branch offers account, package purchase, support and news; stack 2 is left as
			// it was before.
			EtiquetasModel etiquetaDTH = null;
			
			pantalla = new PantallaModel(CodPantalla.barraNavegacion);

			etiquetaDTH = pantalla.getEtiqueta("cuentaDTH");
			MyLeftMenuBarButton itemCuenta = MyGameObject.Instantiate<MyLeftMenuBarButton>();
			itemCuenta.create("Textures/ElrevanTextures/Icons/IconMiCuenta", etiquetaDTH.valor, 0);
			itemCuenta.createColiderBackground();
			itemCuenta.menuPlaceHolder = false;
			itemCuenta.MarginProperty.Left = buttonColumn;
			itemCuenta.MarginProperty.Top = menuColumn;
			itemCuenta.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
				StartCoroutine(showHome());
			};
			items.Add(itemCuenta);
			if(Session.logueado && Session.esCybenoTv != esCybenoTvState.ordenServicio){
				// Package purchase is hidden for tipoClienteDTH "PREPAGADO" and, like support, for
				// the ordenServicio state.
				if(!Session.tipoClienteDTH.Equals("PREPAGADO")){
					etiquetaDTH = pantalla.getEtiqueta("compraPaquetesDTH");
					if(etiquetaDTH.valor.Trim().Length > 0){
						MyLeftMenuBarButton itemCompraPaquetes = MyGameObject.Instantiate<MyLeftMenuBarButton>();
						itemCompraPaquetes.create("Textures/ElrevanTextures/Icons/iconPaquetes", etiquetaDTH.valor, 0);
						itemCompraPaquetes.createColiderBackground();
						itemCompraPaquetes.menuPlaceHolder = false;
						itemCompraPaquetes.MarginProperty.Left = buttonColumn;
						itemCompraPaquetes.MarginProperty.Top = menuColumn;
						itemCompraPaquetes.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
							pantalla.getEtiqueta("compraPaquetesDTH").GoToPage();
						}; 
						items.Add(itemCompraPaquetes);
					}
				}
			}
			if(Session.logueado && Session.esCybenoTv != esCybenoTvState.ordenServicio){
				etiquetaDTH = pantalla.getEtiqueta("soporteDTH");
				if(etiquetaDTH.valor.Trim().Length > 0){
					MyLeftMenuBarButton itemAyuda = MyGameObject.Instantiate<MyLeftMenuBarButton>();
					itemAyuda.create("Textures/ElrevanTextures/Icons/iconConsultas", etiquetaDTH.valor, 0);
					itemAyuda.createColiderBackground();
					itemAyuda.menuPlaceHolder = false;
					itemAyuda.MarginProperty.Left = buttonColumn;
					itemAyuda.MarginProperty.Top = menuColumn;
					itemAyuda.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
						// The label is fetched again at tap time, reassigning the captured
						// etiquetaDTH variable.
						etiquetaDTH = pantalla.getEtiqueta("soporteDTH");
						etiquetaDTH.GoToPage();
					}; 
					items.Add(itemAyuda);
				}
			}
			
			etiquetaDTH = pantalla.getEtiqueta("novedades");
			if(etiquetaDTH.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("novedades")){
				MyLeftMenuBarButton itemNovedades = MyGameObject.Instantiate<MyLeftMenuBarButton>();
				itemNovedades.create("Textures/ElrevanTextures/Icons/iconNovedades", pantalla.getEtiqueta("novedades").valor, 0);
				itemNovedades.createColiderBackground();
				
				itemNovedades.menuPlaceHolder = false;
				itemNovedades.MarginProperty.Left = buttonColumn;
				itemNovedades.MarginProperty.Top = menuColumn;
				itemNovedades.TapEvent+=delegate(MyGameObject sender, EventArgs e) {
					Navigation.navigateToStack (0);
					((MyPage)Navigation.CurrentPage).refreshTopBar(false);
					StartCoroutine(actualizarNotificacionOfertas());
				};
				items.Add(itemNovedades);
			}
			
			MyLeftMenuBar.create(pantalla.getEtiqueta("titulo").valor, items);
			
			SubMenuPage subMenu = MyGameObject.Instantiate<SubMenuPage>();
			subMenu.create(SubMenuPage.SubMenusItems.AyudaMain, new EtiquetasModel(CodPantalla.barraNavegacion, "ayuda").valor);
			Navigation.initializeStack (3, subMenu);
		}
	}
	
	/// <summary>
	/// Resets the hamburger icon, refreshes the catalog, clears the phone number from the top bar,
	/// clears the TV state and cached offers, and marks the session logged out. It then navigates
	/// to the login page, or to the portal when page stays null.
	/// </summary>
	public IEnumerator logout(){
		
		TopBar.hamburgerIcon.setBackground ("Textures/ElrevanTextures/Icons/hamburger_icon", true);
		TopBar.hamburgerIcon.setBackgroundRendererSortingOrder (1);
		new CatalogoActualizacion (Urls.getUrlActualizacion (Session.codPais, "ELREVAN"), Session.codPais, null, 0);
		
		TopBar.telefono.Text = string.Empty;
		TopBar.icono.Hidden = true;
		
		Page page = null;
		if(!portalApp){
			page = MyGameObject.Instantiate<LoginPaisPredeterminado> ();
			((LoginPaisPredeterminado)page).create ();
		}

		Session.clearCybenoTvState();

		Session.logueado = false;
		//Se limpia ofertas
		Session.ofertas = string.Empty;
		navigateMain (page);
		topBar.Hidden = true;
		// The menu is rebuilt only after this yield, when the coroutine resumes, so it is built in
		// the logged-out state.
		yield return true;
		reinitializeMenuBar();
	}

	public void loadNotificationsFromPush(){
		// Needs a logged-in session and the "buzonNotificaciones" permission; otherwise nothing
		// happens.
		if (Session.logueado && PermisosEmpresas.tienePermisoEtiqueta ("buzonNotificaciones")) {
			AplicacionesPage aplicaciones = MyGameObject.Instantiate<AplicacionesPage> ();
			// Stack 1 is reset to the portal page and the main menu is pushed on it, so the inbox
			// opens on top of that path.
			Navigation.initializeStack (1, aplicaciones); //Se cambia de 2 a 1 por el nuevo flujo de cambio de Pais Default
			Bootstrap.Script.reinitializeMenuBar ();
			MenuPrincipalMain mainPage = MyGameObject.Instantiate<MenuPrincipalMain> ();
			mainPage.correctCenter (false);
			Navigation.navigateForwardTo (mainPage, Navigation.Effect.Default);
			RequestBuzonNotificaciones request = null;
			// When the response arrives, BuzonNotificaciones is pushed forward; any exception
			// while building it is swallowed, leaving the main menu on screen.
			request = new RequestBuzonNotificaciones (Urls.getUrlBuzonNotificaciones (), delegate() {
				try{
					if(request != null && request.rootObject != null){
						BuzonNotificaciones notificaciones = MyGameObject.Instantiate<BuzonNotificaciones> ();
						notificaciones.create ((RequestBuzonNotificaciones.RootObject)request.rootObject);
						notificaciones.correctCenter (false);
						Navigation.navigateForwardTo (notificaciones, Navigation.Effect.Default);
					}
				}catch(Exception){}
			}, new EtiquetasModel(CodPantalla.menuPrincipal, "buzonNotificacionesLoading").valor);
		}
	}

	/*!
	 * \brief Pasos generales para cargar una sección determinada
	 * 
	 * @param name Nombre clave de la sección. Debe ir en inglés este nombre. No la etiqueta en el idioma de la app.
	 */
	public void loadSection(string name){
		// Matches an English key exactly or a Spanish fragment with a case-sensitive Contains, and
		// the first matching branch wins. E.g. "pago_factura" with codEquipo 5 fails the payment
		// branch because of the equipment check and falls through to "factura", which opens
		// saldoPostpago. Nothing happens when logged out.
		if (Session.logueado) {
			if ((name.Equals ("payments") || name.Contains ("pago")) && (Session.codEquipo == 2 || Session.codEquipo == 10)) {
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura")){
					etiqueta.GoToPage();
				}
			} else if(name.Equals("topup") || name.Contains("recarga")){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo")){
					etiqueta.GoToPage();
				}
			} else if(name.Equals("packages") || name.Contains("paquete")){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "paquetes");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("paquetes")){
					etiqueta.GoToPage();
				}
			} else if(name.Contains("oferta")){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "misOfertas");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("misOfertas")){
					etiqueta.GoToPage();
				}
			}else if(name.Contains("factura")){
				EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpago");
				if(etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("saldoPostpago")){
					etiqueta.GoToPage();
				}
			}
		}
	}
	
	/// <summary>
	/// Int32.TryParse follows the current culture; "12a", null, or values outside the int range
	/// return false.
	/// </summary>
	public static bool isConvertible (string campo){
		bool result = false;
		int number = 0;
		result = Int32.TryParse (campo, out number);
		return result;
	}
	
	/*!
	 * \brief Validar el formato de un email. Devolver true si sí lo es, false de lo contrario
	 * 
	 * @param strEmail Email a validar
	 * @return true si sí lo es, false de lo contrario
	 */
	public static bool IsValidEmail(string strEmail){
		// Matches a local part made of word characters, hyphens or dots, then "@", then dotted
		// domain labels or a bracketed numeric prefix, ending in 2 to 4 letters or 1 to 3 digits.
		// Regex.IsMatch throws on a null string.
		return System.Text.RegularExpressions.Regex.IsMatch(strEmail, @"^(([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?))*$");
	}
	
	public void cargarTelefonoTitulo(){
		// The noCybenoTv state shows the phone number with a phone icon; any other TV state shows
		// the "tituloCybenoTv" label with its icon.
		if(Session.esCybenoTv == esCybenoTvState.noCybenoTv){
			TopBar.telefono.Text = Session.telefono;
			TopBar.icono.setBackground ("Textures/ElrevanTextures/Icons/iconTelefonoCirculo", true);
		}else{
			TopBar.telefono.Text = new EtiquetasModel(CodPantalla.contratacionDTH, "tituloCybenoTv").valor;
			TopBar.icono.setBackground ("Textures/ElrevanTextures/Icons/iconCybenoTv", true);
		}
		
		TopBar.icono.Hidden = false;
	}

	public void initAppEvents(){
		// The event SDK is initialised only once a country is chosen.
		if (Session.codPais != Paises.NINGUNO) {
			AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");
			AppsFlyer.setAppID ("YOUR_APP_ID");
		}
	}

	/*!
	 * \brief Carga el Page principal en caso de no haber logueado. Si estamos en una transición, utilizar en vez de navigateToStack(1).
	 * 
	 * 
	 * @param page UN Page a navegar. Si la aplicación es portal Válido es null.
	 */
	public void navigateMain(Page page = null){
		// In portal mode, stack 1 is reset to AplicacionesPage and any given page is pushed on top
		// of it with a top bar refresh. Otherwise the page becomes the root of stack 1, or null
		// just reselects the existing stack 1.
		if (portalApp) {
			Navigation.initializeStack(1, MyGameObject.Instantiate<AplicacionesPage>());
			Navigation.navigateToStack(1);
			//If the asked Page isn't null
			if(page != null){
				Navigation.navigateForwardTo (page, Navigation.Effect.Default);
				MyPage myPage = page as MyPage;
				if(myPage != null){
					myPage.refreshTopBar(true);
				}
			}
		} else {
			if(page != null){
				Navigation.initializeStack(1, page);
				Navigation.navigateToStack(1);
			} else {
				Navigation.navigateToStack(1);
			}
		}

	}

	/*!
	*	\brief Carga el Page principal en caso de haber logueado. Determina en la del perfil.
	*/
	private void pantallaInicio(){
		// There are three cases: logged out (portal or login page), the ordenServicio TV state
		// (order status page), and logged in (main menu, or the portal alone).
		if (!Session.logueado) { 
			Page pg = null;
			if(portalApp){
				navigateMain(null);
			}else{
				pg = MyGameObject.Instantiate<LoginPaisPredeterminado>();
				((LoginPaisPredeterminado)pg).create();
				navigateMain(pg);
				topBar.Hidden = true;
			}
		} else if(Session.esCybenoTv == esCybenoTvState.ordenServicio){	//CybenoTV con Solo Orden de Servicio
			// With the order id and status stored in Session, the status page is built directly.
			// Otherwise an empty status page is shown first and filled from a background request,
			// and any failure shows an error carrying codResultadoDefault.
			if(!string.IsNullOrEmpty(Session.ordenServicio) && !string.IsNullOrEmpty(Session.estadoOrdenServicio)){
				CybenoTvEstadoPage estado = MyGameObject.Instantiate<CybenoTvEstadoPage>();
				//Se crear la pantalla de CybenoTvEstadoPage y se envía el objeto necesario
				estado.create(new RequestObtenerOrdenesServicioDTH.OrdenesServicio{ id_orden_servicio = Session.ordenServicio, estado = Session.estadoOrdenServicio});
				navigateMain(estado);
				estado.refreshTopBar(false);
			}else{
				//Se muestra la CybenoTvEstadoPage y luego se actualiza con la información necesaria
				CybenoTvEstadoPage estado = MyGameObject.Instantiate<CybenoTvEstadoPage>();
				navigateMain(estado);
				
				//Obtener Ordenes de Servisio DTH en Backgroud
				RequestObtenerOrdenesServicioDTHBackground requestOrdenes = null;
				requestOrdenes = new RequestObtenerOrdenesServicioDTHBackground(Urls.getUrlOrdenesDeServicioDTH(Session.email, false), delegate(){
					try{
						RequestObtenerOrdenesServicioDTH.RootObject requestOrdenesRootObject = requestOrdenes.rootObject as RequestObtenerOrdenesServicioDTH.RootObject;
						estado.create(requestOrdenesRootObject);
						estado.refreshTopBar(true);
					}catch(Exception){
						MyMessageBox.Notification (new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null).Callback+=delegate(bool response){};
					}
				});
				 
			}
		}  else {
			// In portal mode home stays null, so navigateMain shows only AplicacionesPage and no
			// top bar refresh is made.
			MenuPrincipalMain home = null;
			//Si el portal no está activo, mostrar la pantalla de Home.
			if(!portalApp){
				home = MyGameObject.Instantiate<MenuPrincipalMain>();
			}
			navigateMain(home);
			if(!portalApp){
				home.refreshTopBar(true);
			}
		}
	}

	public void initBackIndex(){
		// The back index is 2 in portal mode and 1 otherwise, matching the portal page that sits
		// under the main page.
		NavigateBackToPageIndex = portalApp ? 2 : 1;
	}

	private void evaluarApp(){
		// The rating state lives in PlayerPrefs: evalVersion, evalApp ("app" or "desactivado"),
		// evalApp_cont, and evalApp_fecha as a round-trip "O" date. A new app version, no country,
		// or no login resets it to a count of 1 dated today.
		if ((!PlayerPrefs.HasKey ("evalVersion") || Session.codPais == Paises.NINGUNO || !Session.logueado || PlayerPrefs.GetString ("evalVersion") != MyHelpers.versionApp)) {
			PlayerPrefs.SetString("evalVersion", MyHelpers.versionApp);
			PlayerPrefs.SetString ("evalApp", "app");
			PlayerPrefs.SetInt ("evalApp_cont", 1);
			PlayerPrefs.SetString ("evalApp_fecha", DateTime.Today.ToString ("O"));
		} else {
			if (PlayerPrefs.HasKey ("evalApp") && PlayerPrefs.GetString ("evalApp") != "desactivado" && PlayerPrefs.HasKey ("evalApp_cont") && PlayerPrefs.HasKey ("evalApp_fecha")) {
				DateTime fecha_actual = DateTime.Today;
				DateTime fecha_mostrado = DateTime.ParseExact(PlayerPrefs.GetString ("evalApp_fecha"), "O", CultureInfo.InvariantCulture);
				
				// Whole days since the stored date, with the fraction dropped by the int cast.
				int result = (int)(fecha_actual - fecha_mostrado).TotalDays;
				int contador = PlayerPrefs.GetInt ("evalApp_cont") + 1;
				// The prompt shows once 5 days have passed or the incremented count reaches 5.
				// E.g. a stored count of 4 gives 5 and shows it; a count of 2 with a date 3 days
				// old stores 3. The count is not stored when the prompt is shown.
				if (result >= 5 || contador >= 5) {
					PopupEvaluarApp alertas = MyGameObject.Instantiate<PopupEvaluarApp>();
					alertas.create (delegate(int result_) {
						// -1 disables the prompt, 0 restarts the count at 0 from today, and any
						// positive rating is sent, disables the prompt and opens the store.
						switch(result_) {
						// No, gracias
						case -1:
							consumirServicio(result_, delegate() {
								PlayerPrefs.SetString ("evalApp", "desactivado");
								Destroy (alertas.gameObject);
							});
							break;
						// Ahora no
						case 0:
							consumirServicio(result_, delegate() {
								PlayerPrefs.SetString ("evalApp", "app");
								PlayerPrefs.SetInt ("evalApp_cont", 0);
								PlayerPrefs.SetString ("evalApp_fecha", DateTime.Today.ToString ("O"));
								Destroy (alertas.gameObject);
							});
							break;
							// Valoración
						default:
							consumirServicio(result_, delegate() {
								Destroy (alertas.gameObject);
								PlayerPrefs.SetString ("evalApp", "desactivado");
								abrirMarket ();
							});
							break;
						};
					});
				} else {
					PlayerPrefs.SetInt ("evalApp_cont", contador);
				}
			} else if (!PlayerPrefs.HasKey ("evalApp")) {
				PlayerPrefs.SetString ("evalApp", "app");
				PlayerPrefs.SetInt ("evalApp_cont", 1);
				PlayerPrefs.SetString ("evalApp_fecha", DateTime.Today.ToString ("O"));
			}
		}
	}

	private void consumirServicio(int valor, System.Action callback){
		// Only positive values are sent to the rating service, with a loading text; otherwise the
		// callback runs at once.
		if (valor > 0) {
			new RequestEvaluarApp (Urls.getUrlValoracionApp (valor), callback, new EtiquetasModel(CodPantalla.valoracionApp, "mensajeCargando").valor);
		} else {
			callback ();
		}
	}

	private void abrirMarket(){
		// Opens the store's details page through the market scheme.
		Application.OpenURL ("market://details?id=YOUR_APP_ID");
	}

	public static IEnumerator eliminarNotificacion(){
		
		// Restores the plain hamburger icon and, when the badge parts exist, clears and hides the
		// count, alert icon and badge grid.
		TopBar.hamburgerIcon.setBackground ("Textures/ElrevanTextures/Icons/hamburger_icon", true);
		TopBar.hamburgerIcon.setBackgroundRendererSortingOrder (1);
		
		if(TopBar.alert_icon != null && TopBar.labelOfertas != null){
			TopBar.labelOfertas.Text = string.Empty;
			TopBar.alert_icon.active = false;
			TopBar.labelOfertas.active = false;
			TopBar.gridOfertas.active = false;
		}
		yield return new WaitForSeconds(0);
	}

	public static IEnumerator actualizarNotificacionOfertas(){
		// The badge is refreshed only for a logged-in user; the menu is closed right away, before
		// the response arrives.
		if(Session.logueado){
			RequestOfertaPersonalizada request = null;
			request = new RequestOfertaPersonalizada (Urls.getUrlObtenerOfertaPersonalizada(), delegate {
				RequestOfertaPersonalizada.RootObject rootObj = (RequestOfertaPersonalizada.RootObject)request.rootObject;
				
				//Validar para qué pantalla o ícono de Menú debe mostrarse la notificación.
				if(rootObj != null && rootObj.retorno != null && rootObj.retorno.Count > 0){
					
					string img_notificacion_path = "Textures/ElrevanTextures/Icons/hamburger_icon_alert";
					System.Collections.ArrayList ofertas_del_usuario_logueado = new System.Collections.ArrayList();
					// Session.ofertas is a comma-separated list, usually ending in a comma. E.g.
					// "3,7," splits into "3", "7" and "", and server ids 3, 7 and 9 give one new
					// offer, so the badge shows "1".
					string[] ofertas_del_eeprom = Session.ofertas.Split(',');
					for(int p = 0;p < ofertas_del_eeprom.Length;p++)
					{
						ofertas_del_usuario_logueado.Add(ofertas_del_eeprom[p].ToString().Trim());
					}
					
					
					
					int ofertas_nuevas = 0;
					for(int i = 0; i < rootObj.retorno.Count; i++){
						// Ids are compared as strings, matching the trimmed entries stored in
						// Session.ofertas.
						if(!ofertas_del_usuario_logueado.Contains(rootObj.retorno[i].tcamtofertapersonalizadaid.ToString())){
							ofertas_nuevas++;
						}
					}
					
					if(ofertas_nuevas > 0){
						//Si hay ofertas nuevas entonces se pintan los íconos del menú.
						try{
							TopBar.hamburgerIcon.setBackground (img_notificacion_path, true);
							TopBar.hamburgerIcon.setBackgroundRendererSortingOrder (1);
							TopBar.labelOfertas.Text = ofertas_nuevas.ToString();
							TopBar.alert_icon.active = true;
							
							TopBar.labelOfertas.active = true;
							
							
							TopBar.gridOfertas.active = true;
							
						}catch(Exception) {
							
						}
					}
					
				}
			},string.Empty);
		}
		MyLeftMenuBar.Instance.IsShown = false;
		// The coroutine then waits 220 seconds before it finishes.
		yield return new WaitForSeconds(220);
	}

	/// <summary>
	/// Appends each returned id not already cached, followed by a comma; e.g. "3," with ids 3 and 9
	/// becomes "3,9,". Null input or a null retorno leaves the cache unchanged.
	/// </summary>
	public static void almacenarOfertasEnCache(RequestOfertaPersonalizada.RootObject rootObj){
		if(rootObj != null && rootObj.retorno != null){

			System.Collections.ArrayList ofertas_del_usuario_logueado = new System.Collections.ArrayList();
			string[] ofertas_del_eeprom = Session.ofertas.Split(',');
			for(int p = 0;p < ofertas_del_eeprom.Length;p++)
			{
				ofertas_del_usuario_logueado.Add(ofertas_del_eeprom[p].ToString().Trim());
			}
			
			
			
			for(int i = 0; i < rootObj.retorno.Count; i++){
				if(!ofertas_del_usuario_logueado.Contains(rootObj.retorno[i].tcamtofertapersonalizadaid.ToString())){
					Session.ofertas = Session.ofertas + rootObj.retorno[i].tcamtofertapersonalizadaid.ToString() + ",";
				}
			}
		}
	}
	
}
