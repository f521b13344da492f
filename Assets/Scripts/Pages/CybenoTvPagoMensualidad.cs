/*
 * Builds the last step of a monthly-fee payment flow and charges the fee with either a saved
 * tokenized card or a new card entered on a payment gateway web page. Each public create overload
 * turns a server card list into TarjetaTokenizadaModel items and passes them to the private
 * create. The private create builds a left panel for picking a new card's type and a right panel
 * for active saved cards, and both panels share one pay handler. ButtonPagarTapEvent confirms the
 * amount, creates the guest's account first when needed, and then calls irAPagoKitSinPgp or
 * irAPagoKitConPgp. On success both paths mark the fee paid on the shared FormsDataRegistroDTH
 * instance, load financing periods and move on to the equipment payment page, while
 * navigatedBackToPage reloads the saved cards into the right drop-down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.DataModels;
using static Scripts.Controls.BaseDropDown;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Gui3D.Base;

namespace Scripts.Pages
{
	/// <summary>
	/// Page for the monthly-fee charge, shown as step 5 of 5. It must be set up through one of the
	/// create overloads before it is displayed, because the constructor builds nothing and every
	/// handler reads fields those overloads fill.
	/// </summary>
	public class CybenoTvPagoMensualidad : MyPage {
		//DTOs
		private PantallaModel pantalla;
		//Components
		private MyWebView webView;
		/// <summary>
		/// Its active tab, not the button that was tapped, decides which payment path
		/// ButtonPagarTapEvent takes.
		/// </summary>
		private TabbedController tabbedController;
		/// <summary>
		/// Left panel (new card) and right panel (saved cards); the tab callback shows one and
		/// hides the other.
		/// </summary>
		private VerticalStack vsLeft;
		private VerticalStack vsRight;
		/// <summary>
		/// tarjetaLeft is keyed by card type name; tarjetaRight is keyed by card token and carries
		/// the TarjetaTokenizadaModel as its chosen object, which irAPagoKitSinPgp casts back.
		/// </summary>
		private SingleSpriteDropDown tarjetaLeft,tarjetaRight;
		/// <summary>
		/// Amount shown on the page, used in the confirmation text and sent in the saved-card
		/// charge; the new-card path sends formularioVenta.getTotalPlan() instead.
		/// </summary>
		private double monto;
		/// <summary>
		/// Every card that came back, inactive ones included; only active ones reach the drop-down,
		/// but this full list is what MisFormasPagoPage receives.
		/// </summary>
		private List<TarjetaTokenizadaModel> tarjetasTokenizadas;
		RequestConsultarTarjetasAfiliadas.RootObject rootTarjetasAfiliadas;
		RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasAfiliadasPGP;
		/// <summary>
		/// Kept as a field so the account-creation callback can read the response from the request
		/// that raised it.
		/// </summary>
		RequestCrearUsuario requestUsuario;
		/// <summary>
		/// The handler currently attached to webView.OnCompleted, kept so that a later gateway
		/// opening can detach it before attaching a new one.
		/// </summary>
		private EventHandler<Sharer.CompletedEventArgs> webViewCompletadoHandler;

		/// <summary>
		/// Left empty on purpose; all construction happens in create.
		/// </summary>
		public CybenoTvPagoMensualidad () {
		}

		/// <summary>
		/// Each navigation hook calls the base hook first and then shows the top bar icon again for
		/// users who are not logged in.
		/// </summary>
		public override void navigatedToPage(){
			base.navigatedToPage ();
			if (!Session.logueado)
				TopBar.icono.gameObject.SetActive (true);
		}
		/// <summary>
		/// Besides restoring the icon, reloads the saved cards so that coming back from another
		/// page, for example the payment-methods page, refreshes the right drop-down.
		/// </summary>
		public override void navigatedBackToPage(){
			base.navigatedBackToPage ();
			if (!Session.logueado)
				TopBar.icono.gameObject.SetActive (true);
			// Country code 507 uses a different card service and response shape, and it always
			// takes identity from Session with no guest fallback.
			if (Session.codPais == 507) {
				RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
				// Request body for the card lookup: a fixed channel, the country code as a string,
				// and the user's email, phone, token and app version.
				RequestConsultarTarjetasAfiliadas.PostRootObject postr = new RequestConsultarTarjetasAfiliadas.PostRootObject ();
				postr.canal = "ELREVAN";
				postr.codArea = Session.codPais + "";
				postr.correoElectronico = Session.email;
				postr.numTelefono = Session.telefono;
				postr.token = Session.token;
				postr.version = Session.versionApps;
				string postdata = LitJson.JsonMapper.ToJson(postr);

				// The variable is declared before it is assigned so that the callback lambda can
				// read rootObject from this same request.
				tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas (Urls.getUrlConsultarTarjetasAfiliadas (),
					() => {
						rootTarjetasAfiliadas = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
						List<DropDownOption> tarjetasRegistradasDropDown = new List<DropDownOption> ();
						List<TarjetaTokenizadaModel> tarjetasModel = new List<TarjetaTokenizadaModel> ();
						// Guards against a null or empty list; the Where below also skips cards
						// whose estado is null, so ToUpperInvariant cannot throw on them.
						if (rootTarjetasAfiliadas.tarjetas != null && rootTarjetasAfiliadas.tarjetas.Count > 0) {
							
							foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjetaAfiliada in rootTarjetasAfiliadas.tarjetas.Where(x=>x.estado!=null)) {
								TarjetaTokenizadaModel modelTarjeta = new TarjetaTokenizadaModel () {
									estado = tarjetaAfiliada.estado,
									mascara = tarjetaAfiliada.mascaraTarjeta,
									nombreTitular = tarjetaAfiliada.nombreTitular,
									numeroTarjeta = tarjetaAfiliada.numeroTarjeta,
									tipoTarjeta = tarjetaAfiliada.tipoTarjeta,
									token = tarjetaAfiliada.tokenTarjeta
								};
								// Every card with an estado goes into the model list, but only
								// "ACTIVA" ones, in any letter case, become options. For example,
								// cards with states "Activa", "INACTIVA" and null give two models
								// and one option.
								tarjetasModel.Add (modelTarjeta);
								if(tarjetaAfiliada.estado.ToUpperInvariant().Equals("ACTIVA"))
									tarjetasRegistradasDropDown.Add (new DropDownOption (tarjetaAfiliada.tokenTarjeta, tarjetaAfiliada.mascaraTarjeta,modelTarjeta));
							}
						}
						this.tarjetasTokenizadas = tarjetasModel;
						// The first active card becomes the default; with none, an empty key
						// leaves nothing chosen, which ButtonPagarTapEvent later rejects.
						tarjetaRight.setOptions (tarjetasRegistradasDropDown, tarjetasRegistradasDropDown.Count > 0 ? tarjetasRegistradasDropDown [0].key : string.Empty, null, ButtonConfiguration.RegularWhite);
						tarjetaRight.setKey (tarjetasRegistradasDropDown.Count > 0 ? tarjetasRegistradasDropDown [0].key : string.Empty);
					}, postdata, new EtiquetasModel (CodPantalla.editarFormasPago, "mensajeCargando").valor);
			} else {
				RequestConsultarTarjetasAfiliadas.PostRootObject postr = new RequestConsultarTarjetasAfiliadas.PostRootObject ();
				postr.canal = "ELREVAN";
				postr.codArea = Session.codPais + "";
				// A guest has no session email or phone, so the contact data typed into the
				// registration form is used instead.
				postr.correoElectronico = Session.logueado ? Session.email : FormsDataRegistroDTH.getInstance().cuentaCorreo;
				postr.numTelefono = Session.logueado ? Session.telefono : FormsDataRegistroDTH.getInstance().cuentaNumeroContacto;
				// The session token is sent only when a user is logged in.
				if (Session.logueado)
					postr.token = Session.token;
				postr.version = Session.versionApps;

				RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;
				requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP (Urls.getUrlObtenerTarjetasAfiliadasPGP (),
					() => {
						rootTarjetasAfiliadasPGP = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetas.rootObject;
						List<DropDownOption> tarjetasRegistradasDropDown = new List<DropDownOption> ();
						List<TarjetaTokenizadaModel> tarjetasModel = new List<TarjetaTokenizadaModel> ();
						if (rootTarjetasAfiliadasPGP.tarjetaRegistrada != null && rootTarjetasAfiliadasPGP.tarjetaRegistrada.Count > 0) {
							// Same filtering as the 507 branch; this response names its fields
							// differently, so destoken becomes the mask, emisor the card type, and
							// fecha_vence the expiry.
							foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjetaAfiliada in rootTarjetasAfiliadasPGP.tarjetaRegistrada.Where(x=>x.estado!=null)) {
								TarjetaTokenizadaModel modelTarjeta = new TarjetaTokenizadaModel () {
									estado = tarjetaAfiliada.estado,
									numeroTarjeta = tarjetaAfiliada.num_tarjeta,
									tipoTarjeta = tarjetaAfiliada.emisor,
									token = tarjetaAfiliada.token,
									mascara = tarjetaAfiliada.destoken,
									fechaVencimiento = tarjetaAfiliada.fecha_vence
								};
								tarjetasModel.Add (modelTarjeta);
								if(tarjetaAfiliada.estado.ToUpperInvariant().Equals("ACTIVA"))
									tarjetasRegistradasDropDown.Add (new DropDownOption (tarjetaAfiliada.token, tarjetaAfiliada.destoken,modelTarjeta));
							}
						}
						// Replaces the stored list, so a later tap on the payment-methods button
						// sees the refreshed cards.
						this.tarjetasTokenizadas = tarjetasModel;
						tarjetaRight.setOptions (tarjetasRegistradasDropDown, tarjetasRegistradasDropDown.Count > 0 ? tarjetasRegistradasDropDown [0].key : string.Empty, null, ButtonConfiguration.RegularWhite);
						tarjetaRight.setKey (tarjetasRegistradasDropDown.Count > 0 ? tarjetasRegistradasDropDown [0].key : string.Empty);
					}, LitJson.JsonMapper.ToJson(postr), pantalla.getEtiqueta ("cargandoTarjetas").valor);
			}
		}
		/// <summary>
		/// Restores the icon when this page is left by going back.
		/// </summary>
		public override void navigatedBackFromPage(bool destroy){
			base.navigatedBackFromPage (destroy);
			if (!Session.logueado)
				TopBar.icono.gameObject.SetActive (true);
		}

		/// <summary>
		/// Restores the icon when navigating forward away from this page.
		/// </summary>
		public override void navigatedFromPage(){
			base.navigatedFromPage ();
			if (!Session.logueado)
				TopBar.icono.gameObject.SetActive (true);
		}

		/// <summary>
		/// Entry used with the gateway card list; it is the only overload that creates the
		/// MyWebView child that irAPagoKitConPgp loads the payment page into.
		/// </summary>
		public void create(RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasAfiliadasRootObject, double monto, bool val){
			GameObject webViewObject = new GameObject ("MyWebView");
			webViewObject.transform.parent = this.transform;
			webView = webViewObject.AddComponent<MyWebView> ();
			this.monto = monto;
			this.rootTarjetasAfiliadasPGP = tarjetasAfiliadasRootObject;
			List<TarjetaTokenizadaModel> tarjetaTokenizadasList = new List<TarjetaTokenizadaModel> ();
			// Copies every card whatever its estado; the active-only filter is applied later, when
			// the right drop-down is built.
			if(tarjetasAfiliadasRootObject!=null && tarjetasAfiliadasRootObject.tarjetaRegistrada!=null && tarjetasAfiliadasRootObject.tarjetaRegistrada.Count>0){
				foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in tarjetasAfiliadasRootObject.tarjetaRegistrada) {
					TarjetaTokenizadaModel model = new TarjetaTokenizadaModel () {
						estado = tarjeta.estado,
						mascara = tarjeta.destoken,
						numeroTarjeta = tarjeta.num_tarjeta,
						tipoTarjeta = tarjeta.emisor,
						token = tarjeta.token,
						fechaVencimiento = tarjeta.fecha_vence,
					};
					tarjetaTokenizadasList.Add (model);
				}
			}
			// Shared layout step, run after monto and the root object are stored.
			create (tarjetaTokenizadasList);
		}

		/// <summary>
		/// Entry used with the other card service's response; unlike the gateway overload it maps
		/// the holder name and leaves the expiry unset.
		/// </summary>
		public void create(RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject,double monto){
			this.monto = monto;
			this.rootTarjetasAfiliadas = tarjetasAfiliadasRootObject;
			List<TarjetaTokenizadaModel> tarjetaTokenizadasList = new List<TarjetaTokenizadaModel> ();
			if(tarjetasAfiliadasRootObject!=null && tarjetasAfiliadasRootObject.tarjetas!=null && tarjetasAfiliadasRootObject.tarjetas.Count>0){
				foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in tarjetasAfiliadasRootObject.tarjetas) {
					TarjetaTokenizadaModel model = new TarjetaTokenizadaModel () {
						estado = tarjeta.estado,
						mascara = tarjeta.mascaraTarjeta,
						nombreTitular = tarjeta.nombreTitular,
						numeroTarjeta = tarjeta.numeroTarjeta,
						tipoTarjeta = tarjeta.tipoTarjeta,
						token = tarjeta.tokenTarjeta,
					};
					tarjetaTokenizadasList.Add (model);
				}
			}
			create (tarjetaTokenizadasList);
		}

		/// <summary>
		/// Lays out the page: step counter, titles, tab bar, amount line and the two card panels
		/// inside one wrapper, then centers everything.
		/// </summary>
		void create(List<TarjetaTokenizadaModel> tarjetasTokenizadas){
			// The label model is created before init so that the page title and every later
			// getEtiqueta call resolve against the contract screen's labels.
			pantalla = new PantallaModel (CodPantalla.contratacionDTH);
			init (pantalla.getEtiqueta ("tituloPagina").valor.Trim());
			// Stored before the right drop-down is built, because that drop-down reads this field.
			this.tarjetasTokenizadas = tarjetasTokenizadas;

			Menu menu = MyGameObject.Instantiate<Menu> ();
			menu.ActualDimentions = ActualDimentions;
			// Shared spacing and font size; both panels use the same values so that they line up
			// when the tabs switch.
			float marginLeftRightSpaces = 0.07f, btnFontSize = 0.07f;
			EmptySpace spaceContador = MyGameObject.Instantiate<EmptySpace> ();
			spaceContador.ActualDimentions = new Vector3 (menu.ActualDimentions.x, 0.4f);
			menu.Add (spaceContador);
			CircleNavigationControl circleNavCont = MyGameObject.Instantiate<CircleNavigationControl>();
			circleNavCont.create (5,5); //paso 5 de 5
			circleNavCont.transform.localScale = Vector3.one * 0.75f;
			spaceContador.AddChildren (circleNavCont);
			CybenoBoldWhiteTextBox tituloPago = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			tituloPago.create (pantalla.getEtiqueta ("tituloCreditoMensualidad").valor, ActualDimentions.x * 0.90f, 0.0f, 0.0f);
			tituloPago.AligmentMode = CCText.AlignmentMode.Left;
			tituloPago.FontColor = MyColors.barGray;
			menu.Add (tituloPago);

			CybenoWhiteTextBox tituloDescripcion = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			tituloDescripcion.create (pantalla.getEtiqueta ("infoCreditoMensualidad").valor, ActualDimentions.x*0.90f, 0.0f, 0.0f);
			tituloDescripcion.FontColor = MyColors.barGray;
			tituloDescripcion.MarginProperty.Bottom = 0.01f;
			menu.Add (tituloDescripcion);





			//UserTabs
			HorizontalStack tableWrapper = null;
			// Holds both panels side by side; only the visible one matters, and the wrapper is
			// re-centered whenever the tab changes.
			tableWrapper = MyGameObject.Instantiate<HorizontalStack> ();
			tableWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
			tableWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			tableWrapper.MarginProperty.Top = marginLeftRightSpaces;

			tabbedController = MyGameObject.Instantiate<TabbedController> ();
			tabbedController.MarginProperty.Top = marginLeftRightSpaces;
			// Guests start on the left (new card) tab and logged-in users on the right (saved
			// cards) tab. The callback sets both Hidden and SetActive on each panel, so a hidden
			// panel also stops being an active game object.
			tabbedController.create (pantalla.getEtiqueta ("etiquetaTarjetasSinRegistro").valor,
				pantalla.getEtiqueta ("etiquetaTarjetasRegistradas").valor,
				menu.ActualDimentions.x*0.485f, !Session.logueado ? TabbedController.ActiveTab.Left : TabbedController.ActiveTab.Right,
				(activeTab) => {
					if (activeTab == TabbedController.ActiveTab.Left) {
						vsLeft.Hidden = false;
						vsLeft.gameObject.SetActive(true);
						vsRight.Hidden = true;
						vsRight.gameObject.SetActive(false);
					}else {
						vsLeft.Hidden = true;
						vsLeft.gameObject.SetActive(false);
						vsRight.Hidden = false;
						vsRight.gameObject.SetActive(true);
					}
					// The visible content has changed, so the wrapper is centered again.
					tableWrapper.correctCenter(false);
				});
			menu.Add (tabbedController);
			// Guests get no tab bar, and its margin is zeroed so it leaves no gap; the controller
			// stays on Left, so their pay taps take the new-card branch.
			if (!Session.logueado) {
				tabbedController.Hidden = true;
				tabbedController.MarginProperty = new MyGameObject.Margin (0.0f);
			}
			// Currency symbol from the selected package, empty when the package or its currency is
			// missing. With "$" and monto 25, the amount line replaces "@valor" with " $25.00",
			// and the decimal separator follows the device's current culture.
			string simboloTexto = FormsDataRegistroDTH.getInstance ().paqueteRootObject != null && FormsDataRegistroDTH.getInstance ().paqueteRootObject.moneda != null ? FormsDataRegistroDTH.getInstance ().paqueteRootObject.moneda : string.Empty;
			simboloTexto += monto.ToString ("0.00");
			tituloDescripcion = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			tituloDescripcion.create (pantalla.getEtiqueta ("montoADebitar").valor.Replace("@valor", " "+simboloTexto), menu.ActualDimentions.x * 0.90f, 0.0f, 0.0f);
			tituloDescripcion.FontColor = MyColors.barGray;
			tituloDescripcion.MarginProperty.Top = 0.08f;
			tituloDescripcion.FontSize = btnFontSize;
			menu.Add (tituloDescripcion);
			// Left panel: pick a card type, then pay on the gateway page.
			vsLeft = MyGameObject.Instantiate<VerticalStack> ();
			vsLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			HorizontalStack rowTarjeta = MyGameObject.Instantiate<HorizontalStack> ();
			CybenoBlackTextBox etiquetaTarjeta = MyGameObject.Instantiate<CybenoBlackTextBox>();
			etiquetaTarjeta.create (pantalla.getEtiqueta ("etiquetaTarjeta").valor, ActualDimentions.x * 0.9f*0.3f, 0.0f, 0.0f);
			etiquetaTarjeta.FontColor = MyColors.barGray;
			etiquetaTarjeta.FontSize = btnFontSize;
			rowTarjeta.AddChildren (etiquetaTarjeta);
			List<DropDownOption> t = new List<DropDownOption> ();
			// Card types depend on the session country; each option uses the type name as both key
			// and label, and that key is later put into the gateway URL.
			List<TarjetasModel> tarjetas = TarjetasModel.getTarjetas (Session.codPais);
			foreach (TarjetasModel tarjeta in tarjetas) {
				t.Add (new DropDownOption (tarjeta.nombre, tarjeta.nombre));
			}
			// Defaults to the first card type, or to an empty key when the country has none, which
			// the pay handler reports as an error.
			tarjetaLeft = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (t, tarjetas.Count > 0 ? tarjetas [0].nombre : string.Empty, null, ButtonConfiguration.MediumWhite);
			tarjetaLeft.setKey (tarjetas.Count > 0 ? tarjetas [0].nombre : string.Empty);
			tarjetaLeft.labelColor = MyColors.blueInput;
			tarjetaLeft.textAlignment = CCText.AlignmentMode.Left;
			rowTarjeta.AddChildren (tarjetaLeft);
			vsLeft.AddChildren (rowTarjeta);
			rowTarjeta.MarginProperty.Top = 0.040f;

			rowTarjeta = MyGameObject.Instantiate<HorizontalStack> ();
			// Lock icon beside the pay button.
			EmptySpace icCandado = MyGameObject.Instantiate<EmptySpace>();
			icCandado.ActualDimentions = new Vector3 (0.12f, 0.12f);
			icCandado.setBackground ("Textures/ElrevanTextures/Icons/iconCandado", true);
			icCandado.MarginProperty.Right = 0.02f;
			rowTarjeta.AddChildren (icCandado);
			MyColorButton pagarNow = MyGameObject.Instantiate<MyColorButton> ();
			pagarNow.create (pantalla.getEtiqueta ("botonPagarContado").valor, MyColorButton.ButtonColor.Green,0.54f);
			pagarNow.setFontSize (0.065f);
			// Both pay buttons use the same handler, which branches on the active tab rather than
			// on the button.
			pagarNow.TapEvent += ButtonPagarTapEvent;
			rowTarjeta.AddChildren (pagarNow);
			rowTarjeta.MarginProperty.Top = marginLeftRightSpaces;
			vsLeft.AddChildren (rowTarjeta);
			vsLeft.ActualDimentions = new Vector3 (ActualDimentions.x * 0.90f,vsLeft.ActualDimentions.y,vsLeft.ActualDimentions.z);


			//Vertical Right
			vsRight = MyGameObject.Instantiate<VerticalStack> ();
			// Right panel: pick a saved card, pay with it, or open the payment-methods page.
			vsRight.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			rowTarjeta = MyGameObject.Instantiate<HorizontalStack> ();
			etiquetaTarjeta = MyGameObject.Instantiate<CybenoBlackTextBox>();
			etiquetaTarjeta.create (pantalla.getEtiqueta ("etiquetaTarjetaAfiliada").valor, ActualDimentions.x * 0.9f*0.3f, 0.0f, 0.0f);
			etiquetaTarjeta.FontColor = MyColors.barGray;
			etiquetaTarjeta.FontSize = btnFontSize;
			rowTarjeta.AddChildren (etiquetaTarjeta);
			t = new List<DropDownOption> ();
			// Only cards with a non-null estado equal to "ACTIVA", ignoring case, are offered.
			if (this.tarjetasTokenizadas != null && this.tarjetasTokenizadas.Count > 0) {
				foreach (TarjetaTokenizadaModel tarjetaTokenizada in this.tarjetasTokenizadas.Where(x=>x.estado!=null && x.estado.ToUpperInvariant().Equals("ACTIVA"))) {
					// The token is the key and the mask is the label; the model rides along as the
					// chosen object used when paying.
					t.Add (new DropDownOption (tarjetaTokenizada.token, tarjetaTokenizada.mascara,tarjetaTokenizada));
				}
			}
			// Defaults to the first active card, or to an empty key when there is none.
			tarjetaRight = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (t, t.Count > 0 ? t [0].key : string.Empty, null, ButtonConfiguration.MediumWhite);
			tarjetaRight.setKey (t.Count > 0 ? t [0].key : string.Empty);
			tarjetaRight.labelColor = MyColors.blueInput;
			tarjetaRight.textAlignment = CCText.AlignmentMode.Left;
			rowTarjeta.AddChildren (tarjetaRight);
			vsRight.AddChildren (rowTarjeta);
			rowTarjeta.MarginProperty.Top = 0.040f;

			rowTarjeta = MyGameObject.Instantiate<HorizontalStack> ();
			icCandado = MyGameObject.Instantiate<EmptySpace>();
			icCandado.ActualDimentions = new Vector3 (0.12f, 0.12f);
			icCandado.setBackground ("Textures/ElrevanTextures/Icons/iconCandado", true);
			icCandado.MarginProperty.Right = 0.02f;
			rowTarjeta.AddChildren (icCandado);
			pagarNow = MyGameObject.Instantiate<MyColorButton> ();
			pagarNow.create (pantalla.getEtiqueta ("botonPagarContado").valor, MyColorButton.ButtonColor.Green,0.52f);
			pagarNow.setFontSize (0.065f);
			pagarNow.TapEvent += ButtonPagarTapEvent;
			rowTarjeta.AddChildren (pagarNow);
			MyColorButton misFormasPago = MyGameObject.Instantiate<MyColorButton> ();
			misFormasPago.create (new EtiquetasModel(CodPantalla.subMenuPage, "misFormasPago").valor ,MyColorButton.ButtonColor.Green,0.52f);
			misFormasPago.setFontSize (0.065f);
			// Three outcomes: offer account creation, load automatic-debit data first, or go
			// straight to the payment-methods page with the current card list.
			misFormasPago.TapEvent += (MyGameObject sender, EventArgs e) => {
				// A session without its own account, but with SesionConMC set, is asked to create
				// one; a yes opens the registration page prefilled with the session phone.
				if(!Session.tieneCuentaEnELREVAN && Session.SesionConMC){
					MyMessageBox alertCreateAcount = MyMessageBox.Question(new EtiquetasModel (CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
					alertCreateAcount.Callback += (bool response) => {
						if(response){
							RegistroUsuario registroUsuarioPage = MyGameObject.Instantiate<RegistroUsuario> ();
							registroUsuarioPage.create (Session.telefono,false,string.Empty,string.Empty,string.Empty,true);
							Navigation.navigateForwardTo (registroUsuarioPage);
						}
					};
				}else{
					// A prepaid client logged in through the DTH login first has its
					// automatic-debit data fetched, and the page gets that data along with the
					// cards.
					if(Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH)){
						RequestConsultaDebitoAutomaticoDTH requestDA = null;
						requestDA = new RequestConsultaDebitoAutomaticoDTH (Urls.getUrlObtenerDebitoAutomaticoDTH (),
							()=>{
								RequestConsultaDebitoAutomaticoDTH.RootObject rootDA = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
								// Navigation happens inside the loading box's callback, once the
								// box has been shown.
								MyMessageBox.Loading (new EtiquetasModel (CodPantalla.editarFormasPago, "mensajeCargando").valor, (Type tipo)=>{
									MisFormasPagoPage misFormasPagoPage = MyGameObject.Instantiate<MisFormasPagoPage> ();
									misFormasPagoPage.create(this.tarjetasTokenizadas,rootDA);
									Navigation.navigateForwardTo (misFormasPagoPage);
								}, null, "Cybeno", false);
							},RequestConsultaDebitoAutomaticoDTH.getPostRootString(),new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoDebitoAutomatico").valor);
					}else{
						// Every other case opens the page with no automatic-debit data.
						MyMessageBox.Loading (new EtiquetasModel (CodPantalla.editarFormasPago, "mensajeCargando").valor, (Type tipo) =>{
							MisFormasPagoPage misFormasPagoPage = MyGameObject.Instantiate<MisFormasPagoPage> ();
							misFormasPagoPage.create(this.tarjetasTokenizadas,null);
							Navigation.navigateForwardTo (misFormasPagoPage);
						}, null, "Cybeno", false);
					}
				}
			};
			// Inner margins on the two buttons keep a gap between them.
			pagarNow.MarginProperty.Right = 0.03f;
			misFormasPago.MarginProperty.Left = 0.03f;
			rowTarjeta.AddChildren (misFormasPago);
			rowTarjeta.MarginProperty.Top = marginLeftRightSpaces;
			vsRight.AddChildren (rowTarjeta);
			vsRight.ActualDimentions = new Vector3 (ActualDimentions.x * 0.90f,vsRight.ActualDimentions.y,vsRight.ActualDimentions.z);




			tableWrapper.AddChildren (vsLeft);
			tableWrapper.AddChildren (vsRight);

			// Sized to the larger of the two panels on each axis, so either panel fits when the
			// tabs switch.
			tableWrapper.ActualDimentions = new Vector3 (Mathf.Max (vsLeft.ActualDimentions.x,vsRight.ActualDimentions.x), Mathf.Max (vsLeft.ActualDimentions.y,vsRight.ActualDimentions.y), 1.0f);

			// Starting visibility matches the starting tab chosen above; only Hidden is set here,
			// while the tab callback also toggles SetActive.
			if (Session.logueado) {
				vsLeft.Hidden = true;
				vsRight.Hidden = false;
			} else {
				vsRight.Hidden = true;
			}
			menu.Add (tableWrapper);

			// The menu becomes this page's content, and the page is then centered.
			this.AddChildren (menu);
			this.correctCenter (false);
		}

		/// <summary>
		/// Charges the fee to the saved card chosen on the right. It runs only when the country
		/// code is not 507, and does nothing if no card model is selected.
		/// </summary>
		void irAPagoKitSinPgp(){
			//Aqui si ingreso con tarjeta pre afiliada
			FormsDataRegistroDTH formularioVenta = FormsDataRegistroDTH.getInstance ();
			if (Session.codPais != 507) {
				// ChosenObject is the TarjetaTokenizadaModel attached to the option when the right
				// drop-down was filled.
				TarjetaTokenizadaModel pagarCon = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;
				if (pagarCon != null) {
					RequestPagoTarjetaAfiliadaDTH request = null;
					// The amount is formatted with the invariant culture, so 25 is always sent as
					// "25.00" whatever the device locale; the email comes from the session, or
					// from the form for guests.
					request = new RequestPagoTarjetaAfiliadaDTH(Urls.getUrlPagoTarjetaRegistradaDTH(monto.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),Session.logueado?Session.email:formularioVenta.cuentaCorreo,pagarCon.token),()=>{
						// The request runs this after its notice for a refused charge too (cod_error
						// other than "0" or "-3"); then the fee is not marked paid.
						RequestPagoTarjetaAfiliadaDTH.RootObject respuestaPago = request.rootObject as RequestPagoTarjetaAfiliadaDTH.RootObject;
						// Only a present cod_error other than "0" and "-3" stops the flow; a null
						// response or a null code carries on as a success.
						if (respuestaPago != null && respuestaPago.respAcreditacion != null && respuestaPago.respAcreditacion.cod_error != null && !respuestaPago.respAcreditacion.cod_error.Equals("0") && !respuestaPago.respAcreditacion.cod_error.Equals("-3")) {
							return;
						}
						// The paid flag and the card details are stored on the shared form so that
						// later steps of the flow can read them.
						formularioVenta.mensualidadPagada = true;
						formularioVenta.registrarTarjeta(pagarCon.mascara,pagarCon.fechaVencimiento,pagarCon.tipoTarjeta,pagarCon.numeroTarjeta,pagarCon.token);
						RequestObtenerPeriodosFinanciamiento planesRequest = null;
						// Financing periods are loaded before the equipment page, which is created
						// with them.
						planesRequest = new RequestObtenerPeriodosFinanciamiento (Urls.getUrlPeriodosFinanciamiento(true), ()=>{
							RequestObtenerPeriodosFinanciamiento.RootObject r = planesRequest.rootObject as RequestObtenerPeriodosFinanciamiento.RootObject;
							// Goes back first, when possible, so that the equipment page is pushed
							// in place of this one.
							if(Navigation.CanNavigateBack)
								Navigation.navigateBackward(Navigation.Effect.HorizontalSlide,true,true);
							// The equipment page is built with the equipment total from the form
							// and the periods just loaded.
							CybenoTvPagoKitFinanciado pagoKitFinanciado = MyGameObject.Instantiate<CybenoTvPagoKitFinanciado>().create(formularioVenta.getTotalEquipo(),r);;
							Navigation.navigateForwardTo(pagoKitFinanciado);
						}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoPeriodos").valor);
					}, pantalla.getEtiqueta ("etiquetaRealizandoCobro").valor);
				}
			}
		}

		/// <summary>
		/// Pays with a new card on the gateway web page. It runs only when the country code is not
		/// 507, and it relies on webView, which only the gateway create overload sets.
		/// </summary>
		void irAPagoKitConPgp(){
			//Aqui si ingreso una tarjeta nueva
			FormsDataRegistroDTH formularioVenta = FormsDataRegistroDTH.getInstance ();
			if (Session.codPais != 507) {
				RequestPagoPasarelaDTH requestPGP = null;
				// Asks the server for gateway session parameters, passing the chosen card type,
				// the plan total in invariant format, the email and a fixed "1".
				requestPGP = new RequestPagoPasarelaDTH(Urls.getUrlPagoTecnocomDTH (tarjetaLeft.ChosenKey.ToString(), formularioVenta.getTotalPlan().ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Session.logueado ?Session.email:formularioVenta.cuentaCorreo,"1"),()=>{
					RequestPagoPasarelaDTH.RootObject requestPGPRootObject = (RequestPagoPasarelaDTH.RootObject)requestPGP.rootObject;
					// Builds a form-encoded POST body from the returned parameters; AppendFormat
					// inserts each value as received, with no URL escaping.
					StringBuilder postParameters = new StringBuilder ();
					postParameters.AppendFormat ("IDVERSION={0}&", requestPGPRootObject.parametros.idVersion);
					postParameters.AppendFormat ("IDENTIDAD={0}&", requestPGPRootObject.parametros.idEntidad);
					postParameters.AppendFormat ("IDCOMERCIO={0}&", requestPGPRootObject.parametros.idComercio);
					postParameters.AppendFormat ("IPORIGEN={0}&", requestPGPRootObject.parametros.ipOrigen);
					postParameters.AppendFormat ("IDTM={0}&", requestPGPRootObject.parametros.idtm);
					postParameters.AppendFormat ("IDPEDIDO={0}&", requestPGPRootObject.parametros.idPedido);
					postParameters.AppendFormat ("OPCTOKEN={0}&", requestPGPRootObject.parametros.opcToken);
					postParameters.AppendFormat ("CODPAIS={0}&", requestPGPRootObject.parametros.codPais);
					postParameters.AppendFormat ("IMPTRANS={0}&", requestPGPRootObject.parametros.impTrans);
					postParameters.AppendFormat ("CODMON={0}&", requestPGPRootObject.parametros.codMon);
					postParameters.AppendFormat ("TIMETRANS={0}&", requestPGPRootObject.parametros.timeTrans);
					postParameters.AppendFormat ("IDIOMA={0}&", requestPGPRootObject.parametros.idioma);
					postParameters.AppendFormat ("URLOK={0}&", requestPGPRootObject.parametros.urlOK);
					postParameters.AppendFormat ("URLKO={0}&", requestPGPRootObject.parametros.urlKO);
					postParameters.AppendFormat ("sNombreEvento={0}&", requestPGPRootObject.parametros.sNombreEvento);
					postParameters.AppendFormat ("EMAILUSUARIO={0}&", requestPGPRootObject.parametros.emailUsuario);
					postParameters.AppendFormat ("FIRMTOKEN={0}&", requestPGPRootObject.parametros.firmToken);
					postParameters.AppendFormat ("sIdWindow={0}&", requestPGPRootObject.parametros.sIdWindow);
					// DESTOKEN is sent only when the server returned one.
					if (requestPGPRootObject.parametros.destoken != null) {
						postParameters.AppendFormat("DESTOKEN={0}&", requestPGPRootObject.parametros.destoken);
					}
					// IDUSUARIO comes last, without a trailing "&", which ends the body.
					postParameters.AppendFormat ("IDUSUARIO={0}", requestPGPRootObject.parametros.idUsuario);
					
					// The handler of an earlier opening that never reached the return address is removed
					// first; MyWebView clears it itself after a completion.
					if(webViewCompletadoHandler != null){
						webView.OnCompleted -= webViewCompletadoHandler;
					}
					// Runs when the web view completes; the event carries the URL the gateway
					// returned to, and the result codes are read from it.
					webViewCompletadoHandler = (object webViewSender, Sharer.CompletedEventArgs webViewEventArgs) =>{
						if(webViewEventArgs != null && webViewEventArgs.Object != null){
							string urlCallBacked = (string)webViewEventArgs.Object;
							string codResultado = MyHelpers.getCodResultadoPGP(urlCallBacked);
							// Result "0" means the charge was approved; any other value is treated
							// as a failure.
							if(codResultado.Equals("0")){
								//PGP APROBADA
								RequestConsultarTarjetasAfiliadas.PostRootObject postr = new RequestConsultarTarjetasAfiliadas.PostRootObject ();
								postr.canal = "ELREVAN";
								postr.codArea = Session.codPais + "";
								postr.correoElectronico = Session.logueado ? Session.email : formularioVenta.cuentaCorreo;
								postr.numTelefono = Session.logueado ? Session.telefono : formularioVenta.cuentaNumeroContacto;
								if (Session.logueado)
									postr.token = Session.token;
								postr.version = Session.versionApps;
								RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;
								requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP (Urls.getUrlObtenerTarjetasAfiliadasPGP (),
									() => {
										RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetas = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetas.rootObject;
										if(tarjetas != null && tarjetas.tarjetaRegistrada != null && tarjetas.tarjetaRegistrada.Count>0){
											// The card id from the return URL is matched against
											// tcppusuariotokenid to pick the new card out of the
											// list.
											int tarjetaRegistradaId = MyHelpers.getIdTarjetaPGP(urlCallBacked);
											RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjetaRegistrada = tarjetas.tarjetaRegistrada.FirstOrDefault(x=>x.tcppusuariotokenid.Equals(tarjetaRegistradaId));
											if(tarjetaRegistrada!=null){
												// Same success steps as the saved-card path: mark
												// the fee paid, record the card, load the periods,
												// then replace this page with the equipment page.
												formularioVenta.mensualidadPagada = true;
												formularioVenta.registrarTarjeta(tarjetaRegistrada.destoken,tarjetaRegistrada.fecha_vence,tarjetaRegistrada.emisor,tarjetaRegistrada.num_tarjeta,tarjetaRegistrada.token);
												RequestObtenerPeriodosFinanciamiento planesRequest = null;
												planesRequest = new RequestObtenerPeriodosFinanciamiento (Urls.getUrlPeriodosFinanciamiento(true), ()=>{
													RequestObtenerPeriodosFinanciamiento.RootObject r = planesRequest.rootObject as RequestObtenerPeriodosFinanciamiento.RootObject;
													if(Navigation.CanNavigateBack)
														Navigation.navigateBackward(Navigation.Effect.HorizontalSlide,true,true);
													CybenoTvPagoKitFinanciado pagoKitFinanciado = MyGameObject.Instantiate<CybenoTvPagoKitFinanciado>().create(formularioVenta.getTotalEquipo(),r);;
													Navigation.navigateForwardTo(pagoKitFinanciado);
												}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoPeriodos").valor);
											}else{
												// Shown when the approved card is not in the list.
												MyMessageBox.Notification(pantalla.getEtiqueta("errorTarjetaEstadoIncorrecto").valor, "Aceptar", "Cybeno");
											}
										}else{
											// Shown when the card list comes back empty or
											// missing.
											MyMessageBox.Notification(pantalla.getEtiqueta("errorTarjetaEstadoIncorrecto").valor, "Aceptar", "Cybeno");
										}
									}, LitJson.JsonMapper.ToJson(postr), pantalla.getEtiqueta ("cargandoTarjetas").valor);

							}else{
								// On failure, a log id other than null or "-1" lets the app ask
								// the server why the charge failed.
								string logId = MyHelpers.getLogId(urlCallBacked);
								if(logId != null && !logId.Equals("-1")){
									RequestInfoPagoPGP requestInfoPago = null;
									// Guests send "0" as the phone and the form email as the
									// email.
									requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(logId, Session.codPais, Session.logueado ? Session.telefono : "0", Session.logueado ? Session.email : formularioVenta.cuentaCorreo),()=>{
										RequestInfoPagoPGP.RootObject infoPagoRootObject = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
										if(infoPagoRootObject != null && infoPagoRootObject.respuestaCobroPGP != null){
											// The message is the server's error text, or the local
											// "errorCobro" label when there is none, followed by "
											// MSJ: " and the resolution code.
											string message = string.Format("{0} MSJ: {1}",infoPagoRootObject.respuestaCobroPGP.mensaje_error != null ? infoPagoRootObject.respuestaCobroPGP.mensaje_error : pantalla.getEtiqueta ("errorCobro").valor,infoPagoRootObject.respuestaCobroPGP.codResolucion);
											MyMessageBox.Notification(message, "Aceptar", "Cybeno");
										}else{
											// Used when the failure-detail lookup returns nothing
											// usable; it shows the default result code.
											MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores,"errorResp").valor + " MSJ: "+MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
										}
									}, pantalla.getEtiqueta("etiquetaRealizandoCobro").valor);
								}else{
									//Error
									MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores,"errorResp").valor + " MSJ: "+codResultado, "Aceptar", "Cybeno");
								}
							}
						}else{
							// The completion carried no URL, so the default result code is shown.
							MyMessageBox.Notification("Error MSJ: "+MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
						}
					};
					// The new handler is attached before Init loads the gateway URL with the POST
					// body.
					webView.OnCompleted += webViewCompletadoHandler;
					webView.Init (webView.gameObject.name, requestPGPRootObject.parametros.urlpgp, postParameters.ToString());
				}, pantalla.getEtiqueta ("etiquetaRealizandoCobro").valor);
			}
		}
		/// <summary>
		/// Handles both pay buttons. After the user confirms the amount, a guest who is neither
		/// already created nor re-entering gets an account made first, and then the path for the
		/// active tab runs.
		/// </summary>
		void ButtonPagarTapEvent (MyGameObject sender, EventArgs e)
		{
			// The right tab means the saved-card charge; the left tab means the gateway page.
			if (tabbedController.getActiveTab == TabbedController.ActiveTab.Right) {
				//ESTE ES EL CASO DE TARJETAS AFILIADAS
				if (string.IsNullOrEmpty (tarjetaRight.ChosenKey)) {
					// No active saved card is selected, so the user is told and nothing is
					// charged.
					MyMessageBox.Notification (pantalla.getEtiqueta ("errorNombreTarjeta").valor, "Aceptar", "Cybeno");
					return;
				}
				// The confirmation uses the decoder's currency, not the package currency used on
				// the amount line, and puts no space before the amount, giving for example
				// "$25.00".
				string simboloTexto = string.Empty;
				if (FormsDataRegistroDTH.getInstance ().decodificador != null && FormsDataRegistroDTH.getInstance ().decodificador.moneda != null) {
					simboloTexto = FormsDataRegistroDTH.getInstance ().decodificador.moneda;
				} 
				string texto = pantalla.getEtiqueta ("confirmarVenta").valor.Replace ("@valor", simboloTexto + monto.ToString ("0.00"));
				// Nothing happens unless the user answers yes.
				MyMessageBox mensaje = MyMessageBox.Question (texto);
				mensaje.Callback += (bool response) => {
					if(response){
						//ACA DEBO PREGUNTAR SI EL USUARIO INGRESO CON PRE AFILIACION O NO
						if(!Session.logueado){
							//SI INGRESO SIN CORREO LO QUE INDICA QUE INGRESO CON PRE AFILIACION PROCEDO A MOSTRARLE LA PAGINA DE EQUIPOS Y ENVIAR LAS PREFERENCIAS
							FormsDataRegistroDTH formularioVenta = FormsDataRegistroDTH.getInstance();
							// A guest whose account already exists, or who is re-entering, skips
							// account creation.
							if(formularioVenta.usuarioCreado || formularioVenta.esReingreso){
								irAPagoKitSinPgp();
							}else{
								// Registers the guest from the form data; the charge starts only
								// when cod_error is 0, and any other reply ends the flow here with
								// usuarioCreado still false.
								requestUsuario = new RequestCrearUsuario(Urls.getUrlRegistroUsuario(formularioVenta.cuentaCorreo,formularioVenta.cuentaNombre,formularioVenta.cuentaApellido,formularioVenta.cuentaPass,"%20",Session.codPais+"","DTH"),()=>{
									RequestCrearUsuario.RootObject requestCrearUsuarioRoot = requestUsuario.rootObject as RequestCrearUsuario.RootObject;
									if(requestCrearUsuarioRoot != null && requestCrearUsuarioRoot.cod_error == 0){
										formularioVenta.usuarioCreado = true;
										irAPagoKitSinPgp();
									}
								}, pantalla.getEtiqueta("cargandoRegistrarUsuario").valor, false);
							}
						}else{
							//SI LO TIENE QUIERE DECIR QUE YA POSEE UNA CUENTA PROCEDO A CARGARLE LA TARJETA QUE SELECCIONO
							irAPagoKitSinPgp();
						}
					}
				};
			} else {
				//ESTE ES EL CASO PARA TARJETAS NUEVAS
				if (string.IsNullOrEmpty (tarjetaLeft.ChosenKey)) {
					// No card type is selected, so the user is told and the gateway is not opened.
					MyMessageBox.Notification (pantalla.getEtiqueta ("errorTipoTarjeta").valor, "Aceptar", "Cybeno");
					return;
				}
				// Same currency and amount text as in the saved-card branch.
				string simboloTexto = string.Empty;
				if (FormsDataRegistroDTH.getInstance ().decodificador != null && FormsDataRegistroDTH.getInstance ().decodificador.moneda != null) {
					simboloTexto = FormsDataRegistroDTH.getInstance ().decodificador.moneda;
				} 
				string texto = pantalla.getEtiqueta ("confirmarVenta").valor.Replace ("@valor", simboloTexto + monto.ToString ("0.00"));
				MyMessageBox mensaje = MyMessageBox.Question (texto);
				mensaje.Callback += (bool response) => {
					if(response){
						//ACA DEBO PREGUNTAR SI EL USUARIO INGRESO CON PRE AFILIACION O NO
						if(!Session.logueado){
							//SI INGRESO SIN CORREO LO QUE INDICA QUE INGRESO CON PRE AFILIACION PROCEDO A MOSTRARLE LA PAGINA DE EQUIPOS Y ENVIAR LAS PREFERENCIAS
							FormsDataRegistroDTH formularioVenta = FormsDataRegistroDTH.getInstance();
							// Same account check as the saved-card branch, but it continues to the
							// gateway path.
							if(formularioVenta.usuarioCreado || formularioVenta.esReingreso){
								irAPagoKitConPgp();
							}else{
								// On a successful registration usuarioCreado is set, so a later
								// tap skips this step.
								requestUsuario = new RequestCrearUsuario(Urls.getUrlRegistroUsuario(formularioVenta.cuentaCorreo,formularioVenta.cuentaNombre,formularioVenta.cuentaApellido,formularioVenta.cuentaPass,"%20",Session.codPais+"","DTH"),()=>{
									RequestCrearUsuario.RootObject requestCrearUsuarioRoot = requestUsuario.rootObject as RequestCrearUsuario.RootObject;
									if(requestCrearUsuarioRoot != null && requestCrearUsuarioRoot.cod_error == 0){
										formularioVenta.usuarioCreado = true;
										irAPagoKitConPgp();
									}
								}, pantalla.getEtiqueta("cargandoRegistrarUsuario").valor, false);
							}
						}else{
							//SI LO TIENE QUIERE DECIR QUE YA POSEE UNA CUENTA PROCEDO A CARGARLE LA TARJETA QUE SELECCIONO
							irAPagoKitConPgp();
						}
					}
				};
			}
		}
	}
}
