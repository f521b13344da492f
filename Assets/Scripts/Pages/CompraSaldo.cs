/*
 * Builds and drives a screen for buying phone credit, either with a card typed in on the left tab
 * or with a saved, tokenized card on the right tab. A create overload maps a server card list into
 * TarjetaTokenizadaModel items, then the private create builds both forms, their validators and
 * the buttons. Both buy buttons share ButtonComprarTapEvent. That handler first fetches a
 * wait-time parameter and compares it with Session.tiempoBloqueado. It then validates the active
 * tab's form, asks for confirmation and sends the purchase request that fits Session.codPais.
 * Replies come back through inline callbacks, through verificarCompraSaldo, or through a MyWebView
 * page whose completion URL is used to look up the payment result.
 */
using UnityEngine;
using System.Collections.Generic;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.MyLibs;
using Scripts.JsonModels.Operacion;
using LitJson;
using System;
using System.Linq;
using System.Text;

namespace Scripts.Pages
{
	public class CompraSaldo:MyPage
	{
		/// <summary>
		/// Labels for this screen; create also adds two confirmation labels from the recargas
		/// screen, and the purchase handlers read every user-facing text from it.
		/// </summary>
		private PantallaModel p;
		private MyWebView webView;
		/// <summary>
		/// Width given to each field label in the form grids; the CVV hint line uses the grid width
		/// instead.
		/// </summary>
		private readonly float labelWidth = 0.46f;
		private readonly float fontSize = 0.08f;
		private MyCybenoTextInput telefonoLeft;
		/// <summary>
		/// numeroTarjeta, nombreTitular, cvv, expiraMes and expiraAnio are created only when
		/// Session.codPais is 507; in other countries they stay null, and the left-tab purchase
		/// there reads only telefonoLeft, importeLeft and tarjetaLeft.
		/// </summary>
		private MyCybenoTextInput numeroTarjeta;
		private MyCybenoTextInput nombreTitular;
		private MyCybenoTextInput cvv;

		/// <summary>
		/// Right-tab destination phone, checked by formularioRight with the same exact-length rule
		/// as telefonoLeft.
		/// </summary>
		private MyCybenoTextInput telefonoRight;
		private SingleSpriteDropDown importeLeft, tarjetaLeft;
		private SingleSpriteDropDown tarjetaRight, importeRight;
		private SingleSpriteDropDown expiraMes;
		private SingleSpriteDropDown expiraAnio;
		private Form formularioLeft, formularioRight;
		/// <summary>
		/// Card types for the session's country; the card-number and CVV validators look up the
		/// chosen type here to get maxNumero and maxCVV.
		/// </summary>
		private List<TarjetasModel> tarjetas;
		private TabbedController tabbedController;
		private VerticalStack vsLeft;
		private VerticalStack vsRight;
		/// <summary>
		/// Allows a single -4006 retry inside verificarCompraSaldo. It is cleared before the
		/// question is shown and set back to true when the page is reopened or a new right-tab
		/// purchase starts in country 507.
		/// </summary>
		private bool revalidar = true;
		/// <summary>
		/// Holds the last tokenized-card purchase request so verificarCompraSaldo can read its
		/// rootObject after the reply arrives.
		/// </summary>
		private RequestRecargaConTarjetaAfiliada requestAfiliada;
		/// <summary>
		/// Left-tab request read by verificarCompraSaldo; in this file it is assigned only by that
		/// method's own -4006 retry.
		/// </summary>
		private RequestCompraSaldo request;
		/// <summary>
		/// Every registered card, active or not, as last loaded; it is passed unchanged to
		/// MisFormasPagoPage.
		/// </summary>
		private List<TarjetaTokenizadaModel> tarjetasTokenizadas;
		/// <summary>
		/// Counts web-view payment attempts. Each OnCompleted handler captures the value it was
		/// given and ignores completions once a newer attempt has raised the counter.
		/// </summary>
		private int intentoPagoPGP = 0;

		public CompraSaldo():
			base()
		{
		}

		/// <summary>
		/// Reloads the registered cards whenever the user comes back to this page and refills
		/// tarjetaRight. Country 507 uses one endpoint and JSON field names, every other country
		/// uses the PGP endpoint.
		/// </summary>
		override public void navigatedBackToPage()
		{
			base.navigatedBackToPage ();
			RequestConsultarTarjetasAfiliadas.PostRootObject postRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject ();
			// The same serialized body, holding the channel, area code, email, phone, token and
			// app version from Session, is posted to whichever endpoint the country selects.
			postRootObject.canal = "ELREVAN";
			postRootObject.codArea = Session.codPais.ToString();
			postRootObject.correoElectronico = Session.email;
			postRootObject.numTelefono = Session.telefono;
			postRootObject.token = Session.token;
			postRootObject.version = Session.versionApps;
			string postContent = JsonMapper.ToJson (postRootObject);
			// Each reply callback fills this list, and it is assigned to tarjetasTokenizadas at
			// the end of the method.
			List<TarjetaTokenizadaModel> tarjetasNuevas = new List<TarjetaTokenizadaModel> ();
			if (Session.codPais == 507) {
				// A fresh reload re-arms the one-time -4006 retry used by verificarCompraSaldo.
				revalidar = true;
				RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
				// The request variable is first declared null so the callback can capture it. The
				// callback runs after construction and reads the reply through
				// tarjetasRegistradasRequest.rootObject.
				tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), delegate () {
					
					RequestConsultarTarjetasAfiliadas.RootObject rootObject = (RequestConsultarTarjetasAfiliadas.RootObject) tarjetasRegistradasRequest.rootObject;
					List<BaseDropDown.DropDownOption> optionsTarjetasLeft = new List<BaseDropDown.DropDownOption> ();
					// A null or empty card list leaves the options empty, so tarjetaRight ends up
					// with no options and an empty key.
					if (rootObject.tarjetas != null && rootObject.tarjetas.Count > 0) {
						foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in rootObject.tarjetas) {
							TarjetaTokenizadaModel tarjetaTokenizada = new TarjetaTokenizadaModel () {
								estado = tarjeta.estado,
								mascara = tarjeta.mascaraTarjeta,
								nombreTitular = tarjeta.nombreTitular,
								numeroTarjeta = tarjeta.numeroTarjeta,
								tipoTarjeta = tarjeta.tipoTarjeta,
								token = tarjeta.tokenTarjeta
							};
							tarjetasNuevas.Add (tarjetaTokenizada);
							// Every card goes into tarjetasNuevas, but only those whose estado is
							// ACTIVA in any letter case become dropdown options. The option key is
							// the card token, the label is the mask, and the model itself is
							// attached for ChosenObject.
							if (tarjetaTokenizada.estado.ToUpperInvariant ().Equals ("ACTIVA")) {
								optionsTarjetasLeft.Add (new BaseDropDown.DropDownOption (tarjeta.tokenTarjeta, tarjeta.mascaraTarjeta, tarjetaTokenizada));
							}
						}
					} 
					// The first active card becomes the default; with none, an empty key is passed
					// to both setOptions and setKey.
					tarjetaRight.setOptions (optionsTarjetasLeft, optionsTarjetasLeft.Count > 0 ? optionsTarjetasLeft [0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
					tarjetaRight.setKey(optionsTarjetasLeft.Count > 0 ? optionsTarjetasLeft [0].key : string.Empty);

				}, postContent, new EtiquetasModel (CodPantalla.editarFormasPago, "mensajeCargando").valor);
			} else {
				// Non-507 branch: the PGP reply uses other field names. destoken becomes the mask,
				// emisor the card type and num_tarjeta the number, and tcppusuariotokenid is kept
				// as well.
				RequestConsultarTarjetasAfiliadasPGP requestPGP = null;
				requestPGP = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate () {
					RequestConsultarTarjetasAfiliadasPGP.RootObject rootObject =  (RequestConsultarTarjetasAfiliadasPGP.RootObject) requestPGP.rootObject;

					List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption> ();
					if (rootObject.tarjetaRegistrada != null && rootObject.tarjetaRegistrada.Count > 0) {
						foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in rootObject.tarjetaRegistrada) {
							TarjetaTokenizadaModel tarjetaTokenizada = new TarjetaTokenizadaModel () {
								tcppusuariotokenid = tarjeta.tcppusuariotokenid,
								estado = tarjeta.estado,
								mascara = tarjeta.destoken,
								numeroTarjeta = tarjeta.num_tarjeta,
								tipoTarjeta = tarjeta.emisor,
								token = tarjeta.token
							};
							tarjetasNuevas.Add (tarjetaTokenizada);

							// The same ACTIVA filter as the 507 branch, with the token as key and
							// destoken as the shown label.
							if (tarjetaTokenizada.estado.ToUpperInvariant ().Equals ("ACTIVA")) {
								options.Add (new BaseDropDown.DropDownOption (tarjeta.token, tarjeta.destoken, tarjetaTokenizada));
							}
						}
					}

					tarjetaRight.setOptions (options, options.Count > 0 ? options [0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
					tarjetaRight.setKey(options.Count > 0 ? options [0].key : string.Empty);
				}, postContent, new EtiquetasModel (CodPantalla.editarFormasPago, "mensajeCargando").valor);
			}
			// The field is given the same list object the callbacks append to, so cards added once
			// a reply arrives are visible through tarjetasTokenizadas as well.
			tarjetasTokenizadas = tarjetasNuevas;
		}

		/// <summary>
		/// Entry point for PGP card lists. Only this overload adds the MyWebView child, which the
		/// non-507 left-tab payment later loads. The reply is mapped to TarjetaTokenizadaModel
		/// items before the shared builder runs.
		/// </summary>
		public void create(RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasAfiliadasRootObject = null) 
		{
			GameObject webViewObject = new GameObject("MyWebView");
			webViewObject.transform.parent = transform;
			webView = webViewObject.AddComponent<MyWebView>();

			List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel> ();
			// A null root object, null list or empty list all yield an empty card list, and the
			// right-tab dropdown then starts with no options.
			if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetaRegistrada != null && tarjetasAfiliadasRootObject.tarjetaRegistrada.Count > 0) {
				foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in tarjetasAfiliadasRootObject.tarjetaRegistrada) {
					TarjetaTokenizadaModel tarjetaTokenizada = new TarjetaTokenizadaModel () {
						tcppusuariotokenid = tarjeta.tcppusuariotokenid,
						estado = tarjeta.estado,
						mascara = tarjeta.destoken,
						numeroTarjeta = tarjeta.num_tarjeta,
						tipoTarjeta = tarjeta.emisor,
						token = tarjeta.token
					};
					tarjetasTokenizadas.Add (tarjetaTokenizada);
					
				}
			}
			// Hands the mapped cards to the private builder, which stores them in
			// tarjetasTokenizadas and fills the right-tab dropdown.
			this.create(tarjetasTokenizadas);
		}

		/// <summary>
		/// Entry point for the 507-style card list. It maps mascaraTarjeta, nombreTitular and
		/// tokenTarjeta, and unlike the PGP overload it does not create a web view.
		/// </summary>
		public void create(RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject = null) 
		{
			List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel> ();
			if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null && tarjetasAfiliadasRootObject.tarjetas.Count > 0) {
				foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in tarjetasAfiliadasRootObject.tarjetas) {
					TarjetaTokenizadaModel tarjetaTokenizada = new TarjetaTokenizadaModel () {
						estado = tarjeta.estado,
						mascara = tarjeta.mascaraTarjeta,
						nombreTitular = tarjeta.nombreTitular,
						numeroTarjeta = tarjeta.numeroTarjeta,
						tipoTarjeta = tarjeta.tipoTarjeta,
						token = tarjeta.tokenTarjeta
					};
					tarjetasTokenizadas.Add (tarjetaTokenizada);
					
				}
			}
			this.create(tarjetasTokenizadas);
		}

		/// <summary>
		/// Builds the full layout: a title and menu, the tab bar, the left form (country
		/// dependent), the right form with registered cards, and the two button rows. It then picks
		/// which side is visible from the tarjetasSinRegistro label and the session flags.
		/// </summary>
		private void create(List<TarjetaTokenizadaModel> tarjetasTokenizadas)
		{

			// Country table whose maxNumero sets the exact phone length for both forms.
			PaisesModel tablePais = new PaisesModel(Session.codPais);
			p = new PantallaModel(CodPantalla.compraSaldo);
			// The confirmation header and footer belong to another screen, so they are added to p
			// here; ButtonComprarTapEvent reads them through p.getEtiqueta.
			p.etiquetas.Add(new EtiquetasModel(CodPantalla.recargas,"confirmacionHeader"));
			p.etiquetas.Add(new EtiquetasModel(CodPantalla.recargas,"confirmacionFooter"));
			// Sets the page title from the compraSaldo label of the recargas screen.
			init(new EtiquetasModel(CodPantalla.recargas,"compraSaldo").valor);

			Menu menu = MyGameObject.Instantiate<Menu>();
			menu.ActualDimentions = ActualDimentions;
			// Keeps the list for the payment-methods button, which passes this field on and not a
			// copy.
			this.tarjetasTokenizadas = tarjetasTokenizadas;

			EmptySpace dbs = MyGameObject.Instantiate<EmptySpace>();
			dbs.ActualDimentions = new Vector3 (ActualDimentions.x, 0f, 0f);
			dbs.MarginProperty.Top = 0.08f;
			menu.Add (dbs);

			// Holds vsLeft and vsRight side by side, top-left aligned; the tab callback recenters
			// it after each switch.
			HorizontalStack tableWrapper = null;
			tableWrapper = MyGameObject.Instantiate<HorizontalStack> ();
			tableWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
			tableWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
				
			tabbedController = MyGameObject.Instantiate<TabbedController>();
			tabbedController.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;
			// Each tab is 0.485 of the menu width. The left tab starts active when the
			// tarjetasSinRegistro label has text after trimming, and the right tab starts active
			// otherwise.
			tabbedController.create (p.getEtiqueta ("tarjetasSinRegistro").valor, p.getEtiqueta ("misTarjetasRegistradas").valor, 0.485f * menu.ActualDimentions.x, p.getEtiqueta ("tarjetasSinRegistro").valor.Trim ().Length > 0 ? TabbedController.ActiveTab.Left : TabbedController.ActiveTab.Right, delegate (TabbedController.ActiveTab activeTab) {
				// Both Hidden and GameObject.SetActive are toggled so the inactive stack is
				// neither laid out nor running. The wrapper is then recentered for the new height.
				if (activeTab == TabbedController.ActiveTab.Left) {
					vsLeft.Hidden = false;
					vsLeft.gameObject.SetActive(true);

					vsRight.Hidden = true;
					vsRight.gameObject.SetActive(false);
				} else {
					vsLeft.Hidden = true;
					vsLeft.gameObject.SetActive(false);

					vsRight.Hidden = false;
					vsRight.gameObject.SetActive(true);
				}
				tableWrapper.correctCenter(false);
			});

			// For a SesionConMC session with no account, the right tab's normal tap handling is
			// cleared, so it never switches tabs. A tap instead asks whether to register and, on
			// yes, opens RegistroUsuario with the session phone.
			if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC) {
				tabbedController.right.clearTapEvents ();
				tabbedController.right.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
					MyMessageBox msg = MyMessageBox.Question (new EtiquetasModel(CodPantalla.barraNavegacion,"necesitaCrearCuenta").valor);
					msg.Callback += delegate(bool response) {
						if (response) {
							RegistroUsuario registroUsuarioPage = MyGameObject.Instantiate<RegistroUsuario> ();
							registroUsuarioPage.create (Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
							Navigation.navigateForwardTo (registroUsuarioPage, Navigation.Effect.HorizontalSlide);
						}
					};
				};
			}
			menu.Add (tabbedController);
			// A blank tarjetasSinRegistro label hides the tab bar and zeroes its margins, leaving
			// only the registered-card form.
			if (p.getEtiqueta ("tarjetasSinRegistro").valor.Trim ().Length == 0) {
				tabbedController.Hidden = true;
				tabbedController.MarginProperty = new MyGameObject.Margin (0f);
			} 
			// left

			vsLeft = MyGameObject.Instantiate<VerticalStack>();
			// Left stack: the typed-card form, an optional promo bubble and the buy button row.
			vsLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;


			// Validators are registered per field; isValid and getFirstErrorMessage are used later
			// by ButtonComprarTapEvent.
			formularioLeft = new Form ();
			// Cell settings reused across both grids: right alignment for most labels, left for
			// the cardholder-name label.
			StaticGrid.ChildrenSetting right = new StaticGrid.ChildrenSetting ();
			right.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Right;
			StaticGrid.ChildrenSetting left = new StaticGrid.ChildrenSetting ();
			left.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;
			StaticGrid grid;
			#region left content

			grid = MyGameObject.Instantiate<StaticGrid> ();
			// Two columns (label, input) by seven rows. Outside country 507 only rows 0 to 2
			// (phone, amount and card type) are filled.
			grid.create (2, 7);
			CybenoBlackTextBox textBox;
			textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textBox.create (p.getEtiqueta("telefono").valor, labelWidth);
			textBox.FontSize = fontSize;
			textBox.AligmentMode = CCText.AlignmentMode.Right;
			textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
			grid.addChildren (0, 0, textBox);
			grid.addChildrenSetting (0, 0, right);

			telefonoLeft = MyGameObject.Instantiate<MyCybenoTextInput> ();
			telefonoLeft.create (MyCybenoTextInput.BackgroundColor.Gray);
			telefonoLeft.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
			telefonoLeft.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			// The negative left margin pulls each input toward its label; every input in both
			// forms uses the same -0.18.
			telefonoLeft.MarginProperty.Left = -0.18f ;
			telefonoLeft.FontColor = MyLibs.MyStyle.MyColors.blueInput;
			grid.addChildren (1, 0, telefonoLeft);
			grid.addChildrenSetting (1, 0, right);

			// The field must be non-empty and exactly maxNumero long, since the LengthValidator
			// gets maxNumero as both minimum and maximum; for example, with maxNumero 8 only an
			// eight-digit number passes.
			formularioLeft.addValidator (telefonoLeft, new RequiredValidator (p.getEtiqueta("telefonoErrorVacio").valor));
			formularioLeft.addValidator (telefonoLeft, new LengthValidator (tablePais.maxNumero, tablePais.maxNumero, p.getEtiqueta("telefonoError").valor));

			textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textBox.create (p.getEtiqueta("importe").valor, labelWidth);
			textBox.FontSize = fontSize;
			textBox.AligmentMode = CCText.AlignmentMode.Right;
			textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
			grid.addChildren (0, 1, textBox );
			grid.addChildrenSetting (0, 1, right);

			List<BaseDropDown.DropDownOption> optionsImportesLeft = new List<BaseDropDown.DropDownOption> ();
			// The amount catalog for the country is read once and reused for the right tab. Each
			// option's key is codMonto as a string and its label is monto, so chosenKey is sent to
			// the server and ChosenValue is shown and tracked.
			List<RecargasModel> recargas = RecargasModel.getRecargas (Session.codPais);
			foreach (RecargasModel recarga in recargas) {
				optionsImportesLeft.Add (new BaseDropDown.DropDownOption (recarga.codMonto+string.Empty, recarga.monto));
			}

			// The first amount is preselected; an empty catalog gives an empty key.
			importeLeft = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (optionsImportesLeft,  recargas.Count > 0 ?  recargas[0].codMonto+string.Empty : string.Empty, null,BaseDropDown.ButtonConfiguration.RegularWhite);
			importeLeft.setKey(recargas.Count > 0 ? recargas [0].codMonto+string.Empty : string.Empty);
			importeLeft.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			importeLeft.labelColor = MyLibs.MyStyle.MyColors.blueInput;
			importeLeft.MarginProperty.Left = -0.18f ;

			grid.addChildren (1, 1, importeLeft);

			textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textBox.create (p.getEtiqueta("tarjeta").valor, labelWidth);
			textBox.FontSize = fontSize;
			textBox.AligmentMode = CCText.AlignmentMode.Right;
			textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
			grid.addChildren (0, 2, textBox);
			grid.addChildrenSetting (0, 2, right);



			List<BaseDropDown.DropDownOption> optionsTarjetasLeft = new List<BaseDropDown.DropDownOption> ();
			// Card types for the country, keyed and labelled by nombre; the validators below look
			// them up again by tarjetaLeft.chosenKey.
			tarjetas = TarjetasModel.getTarjetas (Session.codPais);
			foreach (TarjetasModel tarjeta in tarjetas) {
				optionsTarjetasLeft.Add (new BaseDropDown.DropDownOption (tarjeta.nombre, tarjeta.nombre));
			}

			tarjetaLeft = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (optionsTarjetasLeft, tarjetas.Count > 0 ? tarjetas [0].nombre : string.Empty, null,BaseDropDown.ButtonConfiguration.RegularWhite);
			tarjetaLeft.setKey(tarjetas.Count > 0 ? tarjetas [0].nombre : string.Empty);
			tarjetaLeft.labelColor = MyLibs.MyStyle.MyColors.blueInput;
			tarjetaLeft.MarginProperty.Left = -0.18f ;
			tarjetaLeft.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			grid.addChildren (1, 2, tarjetaLeft);



			// Country 507 collects the full card on the left tab: number, cardholder, expiry and
			// CVV in rows 3 to 6, then a CVV hint under the grid.
			if (Session.codPais == 507) {
				textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				textBox.create (p.getEtiqueta("numeroTarjeta").valor, labelWidth);
				textBox.FontSize = fontSize;
				textBox.AligmentMode = CCText.AlignmentMode.Right;
				textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
				grid.addChildren (0, 3, textBox );
				grid.addChildrenSetting (0, 3, right);

				numeroTarjeta = MyGameObject.Instantiate<MyCybenoTextInput> ();
				numeroTarjeta.create (MyCybenoTextInput.BackgroundColor.Gray);
				numeroTarjeta.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
				numeroTarjeta.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				numeroTarjeta.FontColor = MyLibs.MyStyle.MyColors.blueInput;
				numeroTarjeta.MarginProperty.Left = -0.18f ;
				grid.addChildren (1, 3, numeroTarjeta);
				formularioLeft.addValidator (numeroTarjeta, new RequiredValidator (p.getEtiqueta("numeroTarjetaErrorVacio").valor));

				// The number must be exactly the chosen type's maxNumero digits; for example, with
				// maxNumero 16 a 15-digit entry fails. The type is read when validation runs, so
				// switching the type changes the rule.
				formularioLeft.addValidator (numeroTarjeta, new CustomValidator (delegate() {
					TarjetasModel tarjetaModelo = TarjetasModel.getTarjeta(tarjetas, tarjetaLeft.chosenKey);
					return tarjetaModelo.maxNumero == numeroTarjeta.Text.Length;
				}, p.getEtiqueta("numeroTarjetaError").valor));

				textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				textBox.create (p.getEtiqueta("etiquetaNombreTitular").valor, labelWidth);
				textBox.FontSize = fontSize;
				// This label alone is left aligned and narrowed to 0.2 width after creation,
				// unlike the other labels.
				textBox.AligmentMode = CCText.AlignmentMode.Left;
				textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
				grid.addChildren (0, 4, textBox);
				grid.addChildrenSetting (0, 4, left);

				nombreTitular = MyGameObject.Instantiate<MyCybenoTextInput> ();
				nombreTitular.create (MyCybenoTextInput.BackgroundColor.Gray);
				nombreTitular.InputTypeProperty = Gui3D.Base.TextInput.InputType.AlphaNumeric;
				nombreTitular.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				nombreTitular.FontColor = MyLibs.MyStyle.MyColors.blueInput;
				textBox.ActualDimentions = new Vector3 (0.2f, textBox.ActualDimentions.y, textBox.ActualDimentions.z);
				nombreTitular.MarginProperty.Left = -0.18f ;
				grid.addChildren (1, 4, nombreTitular);

				formularioLeft.addValidator (nombreTitular, new RequiredValidator (p.getEtiqueta("requiereNombreTitular").valor));

				// Three-cell row holding the month dropdown, a " / " separator and the year
				// dropdown, placed in row 5 of the main grid.
				StaticGrid gridFechaVencimientoContainer = MyGameObject.Instantiate<StaticGrid> ();
				gridFechaVencimientoContainer.create (3, 1);
				textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				textBox.create (p.getEtiqueta("expiraTarjeta").valor, labelWidth);
				textBox.FontSize = fontSize;
				textBox.AligmentMode = CCText.AlignmentMode.Right;
				textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
				textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				grid.addChildren (0, 5, textBox );
				grid.addChildrenSetting (0, 5, right);

				List<BaseDropDown.DropDownOption> optionsMeses = new List<BaseDropDown.DropDownOption> ();
				// Months 1 to 9 get a leading zero, so keys and labels run "01" to "12" and
				// int.Parse in the expiry check reads them back as 1 to 12.
				for (int i = 1; i <= 12; i++) {
					if (i <= 9) {
						optionsMeses.Add (new BaseDropDown.DropDownOption ("0" + i, "0" + i));
					} else {
						optionsMeses.Add (new BaseDropDown.DropDownOption (string.Empty + i, string.Empty + i));
					}
				}

				// Created with key "1" and then set to a single space, which matches none of the
				// month keys, so no month is taken as chosen at first.
				expiraMes = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (optionsMeses, "1", null, BaseDropDown.ButtonConfiguration.SmallWhite);
				expiraMes.setKey(" ");
				expiraMes.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				expiraMes.MarginProperty.Left = -0.18f ;
				expiraMes.labelColor = MyLibs.MyStyle.MyColors.blueInput;
				gridFechaVencimientoContainer.addChildren (0, 0, expiraMes);
				formularioLeft.addValidator (expiraMes, new RequiredValidator (p.getEtiqueta("expiraMesErrorVacio").valor));

				CybenoBlackTextBox espacio = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				espacio.create (" / ", 0.08f);
				espacio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				espacio.MarginProperty.Left =Margins.SEPARACION_CAMPOS_FORMULARIOS*5;
				espacio.MarginProperty.Right = Margins.SEPARACION_CAMPOS_FORMULARIOS*5;
				espacio.AligmentMode = CCText.AlignmentMode.Right;
				espacio.FontColor = MyLibs.MyStyle.MyColors.grayText;
				gridFechaVencimientoContainer.addChildren (1, 0, espacio);

				// The clock is read once while the page is built, and both expiry validators and
				// their messages use this value, not the time of the tap.
				DateTime theTime = DateTime.Now;
				int currentYear = theTime.Year;
				List<BaseDropDown.DropDownOption> optionsAnios = new List<BaseDropDown.DropDownOption> ();
				// Eleven years, from the current year to ten years on, keyed by their last two
				// digits via Substring(2). For example, a year ending in 27 gets key "27", and the
				// check later rebuilds it as "20" + key.
				for (int j = currentYear; j <= currentYear + 10; j++) {
					optionsAnios.Add (new BaseDropDown.DropDownOption (j.ToString ().Substring (2), j.ToString ().Substring (2)));
				}
				expiraAnio = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (optionsAnios, "1", null, BaseDropDown.ButtonConfiguration.SmallWhite);
				expiraAnio.setKey(" ");
				expiraAnio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				expiraAnio.MarginProperty.Left = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				expiraAnio.labelColor = MyLibs.MyStyle.MyColors.blueInput;
				gridFechaVencimientoContainer.addChildren (2, 0, expiraAnio);
				formularioLeft.addValidator (expiraAnio, new RequiredValidator (p.getEtiqueta("expiraAñoErrorVacio").valor));

				// The year field fails whenever the month field fails, so an expired month is
				// reported on both fields.
				formularioLeft.addValidator (expiraAnio, new CustomValidator (delegate() {
					return formularioLeft.validateFormElement (expiraMes);
				}, p.getEtiqueta("expiraMesError").valor.Replace("@valor", string.Empty+(theTime.Month+1))));

				formularioLeft.addValidator (expiraMes, new CustomValidator (delegate() {
					// Rejects only a month at or before the current one in the current year. For
					// example, in month 6 of the current year, "06" fails and "07" passes, and any
					// later year passes.
					return !(theTime.Year == int.Parse ("20" + expiraAnio.chosenKey) && int.Parse (expiraMes.chosenKey) <= theTime.Month); 

				}, p.getEtiqueta("expiraMesError").valor.Replace("@valor", string.Empty+(theTime.Month+1))));
				grid.addChildren (1, 5, gridFechaVencimientoContainer); 

				textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				textBox.create (p.getEtiqueta("cvvTarjeta").valor, labelWidth);
				textBox.FontSize = fontSize;
				textBox.AligmentMode = CCText.AlignmentMode.Right;
				textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
				grid.addChildren (0, 6, textBox );
				grid.addChildrenSetting (0, 6, right);

				cvv = MyGameObject.Instantiate<MyCybenoTextInput> ();
				cvv.create (MyCybenoTextInput.BackgroundColor.Gray);
				cvv.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
				cvv.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				cvv.MarginProperty.Left = -0.18f ;
				cvv.FontColor = MyLibs.MyStyle.MyColors.blueInput;
				// The CVV has only this length rule, which must equal the chosen type's maxCVV;
				// for example, with maxCVV 3, both an empty field and four digits fail.
				formularioLeft.addValidator (cvv, new CustomValidator (delegate() {
					TarjetasModel tarjetaModelo = TarjetasModel.getTarjeta(tarjetas, tarjetaLeft.chosenKey);
					return tarjetaModelo.maxCVV == cvv.Text.Length;

				}, p.getEtiqueta("cvvTarjetaError").valor));
				grid.addChildren (1, 6, cvv);


				vsLeft.AddChildren (grid);

				espacio = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				// The hint spans the full grid width in a smaller font, below the CVV row.
				espacio.create (p.getEtiqueta("cvvTarjetaDesc").valor.Trim (), grid.ActualDimentions.x);
				espacio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
				espacio.AligmentMode = CCText.AlignmentMode.Center;
				espacio.FontColor = MyLibs.MyStyle.MyColors.grayText;
				espacio.FontSize = 0.056f;
				vsLeft.AddChildren (espacio);
			
			} else {
				// Outside country 507 the grid goes in with only phone, amount and card type.
				vsLeft.AddChildren (grid);
			}


			// A label of exactly one space means no promo; any other value is shown in a bubble
			// with the cybenomensaje background on this tab and again on the right tab.
			string identificativoPromo =  p.getEtiqueta("identificativoPromo").valor;

			if (identificativoPromo.Equals (" ") || identificativoPromo.Equals (null)) {
			} else {
				StaticGrid gridMensaje = MyGameObject.Instantiate<StaticGrid> ();
				gridMensaje.create (1, 1);
				StaticGrid containerGridMensaje = MyGameObject.Instantiate<StaticGrid> ();
				containerGridMensaje.create (1, 1);

				EmptySpace mensaje = MyGameObject.Instantiate<EmptySpace> ();
				mensaje.ActualDimentions = new Vector2 (1.17f, 0.4f);
				mensaje.setBackground ("Textures/ElrevanTextures/Icons/cybenomensaje");
				// Compares the country code as text; for 507 the bubble sits slightly higher
				// because the longer card form is above it.
				if (Session.codPais.ToString ().Equals ("507")) {
					mensaje.MarginProperty.Top = -0.02f;
				}else{
					mensaje.MarginProperty.Top = 0.08f;
				}
				mensaje.MarginProperty.Left = 0.01f;
				gridMensaje.addChildren (0, 0,mensaje);
				gridMensaje.addChildrenSetting (0, 0, right);

				mensaje.AddChildren (containerGridMensaje);
				CybenoBlackTextBox containerMensaje = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				containerMensaje.Text = identificativoPromo;
				containerMensaje.FontSize = 0.05f;
				// The text area is 0.8 by 0.08 scaled by 1.12, giving about 0.896 by 0.0896 inside
				// the 1.17 by 0.4 bubble.
				containerMensaje.ActualDimentions = new Vector3 (0.8f, 0.08f) * 1.12f;
				containerMensaje.AligmentMode = CCText.AlignmentMode.Right;

				containerMensaje.MarginProperty.Left = 0.06f;
				containerMensaje.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.02f;
				containerMensaje.FontColor = MyLibs.MyStyle.MyColors.grayText;
				containerGridMensaje.addChildren (0, 0, containerMensaje);
				vsLeft.AddChildren (gridMensaje);
			}



			// Button row: a 0.12-wide column with a lock icon, then the buy button in the rest of
			// the menu width.
			MyColorButton buttonComprar = MyGameObject.Instantiate<MyColorButton>();
			buttonComprar.create(p.getEtiqueta("botonComprar").valor, MyColorButton.ButtonColor.Green, 0.54f);
			StaticGrid gridButton = MyGameObject.Instantiate<StaticGrid>();
			gridButton.create(2, 1);

			VerticalStack vs1	= MyGameObject.Instantiate<VerticalStack>();
			vs1.ActualDimentions = new Vector3(0.12f, buttonComprar.ActualDimentions.y + 0.02f);
			vs1.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

			EmptySpace spaceButtonLeftImage = MyGameObject.Instantiate<EmptySpace>();
			spaceButtonLeftImage.ActualDimentions = new Vector3(0.12f, 0.12f);
			spaceButtonLeftImage.setBackground("Textures/ElrevanTextures/Icons/iconCandado");
			spaceButtonLeftImage.MarginProperty.Left = 0.18f;
			spaceButtonLeftImage.MarginProperty.Top = 0.11f;

			vs1.AddChildren(spaceButtonLeftImage);
			gridButton.addChildren(0, 0, vs1);
			gridButton.addChildrenSetting(0, 0, right);

			VerticalStack vsButtonComprar = MyGameObject.Instantiate<VerticalStack>();
			// The button column's width is the menu width minus the 0.12 icon column, so the row
			// fills the menu exactly.
			vsButtonComprar.ActualDimentions = new Vector3(menu.ActualDimentions.x - vs1.ActualDimentions.x, buttonComprar.ActualDimentions.y);
			buttonComprar.MarginProperty.Left = -0.18f;
			buttonComprar.MarginProperty.Top = 0.1f;
			vsButtonComprar.AddChildren(buttonComprar);
			gridButton.addChildren(1, 0, vsButtonComprar);
			gridButton.ActualDimentions = new Vector3(menu.ActualDimentions.x, buttonComprar.ActualDimentions.y);
			StaticGrid.ChildrenSetting rightAligned = new StaticGrid.ChildrenSetting ();
			rightAligned.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Right;
			gridButton.addChildrenSetting(1, 0, right);

			// Both buy buttons use this one handler, and it picks the form by tabbedController's
			// active tab, not by sender.
			buttonComprar.TapEvent += ButtonComprarTapEvent;

			gridButton.MarginProperty.Bottom = 0.08f;
			vsLeft.AddChildren (gridButton);

			#endregion

			// right				
			formularioRight = new Form();

			vsRight = MyGameObject.Instantiate<VerticalStack>();
			vsRight.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			grid = MyGameObject.Instantiate<StaticGrid> ();
			// Two columns by three rows, the same field order as the first three rows on the left.
			grid.create (2, 3);
			textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textBox.create (p.getEtiqueta("telefono").valor, labelWidth);
			textBox.FontSize = fontSize;
			textBox.AligmentMode = CCText.AlignmentMode.Right;
			textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
			grid.addChildren (0, 0, textBox);
			grid.addChildrenSetting (0, 0, right);

			telefonoRight = MyGameObject.Instantiate<MyCybenoTextInput> ();
			telefonoRight.create (MyCybenoTextInput.BackgroundColor.Gray);
			telefonoRight.InputTypeProperty = Gui3D.Base.TextInput.InputType.Numeric;
			telefonoRight.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			telefonoRight.MarginProperty.Left = -0.18f ;
			telefonoRight.FontColor = MyLibs.MyStyle.MyColors.blueInput;
			grid.addChildren (1, 0, telefonoRight);

			formularioRight.addValidator (telefonoRight, new RequiredValidator (p.getEtiqueta("telefonoErrorVacio").valor));
			formularioRight.addValidator (telefonoRight, new LengthValidator (tablePais.maxNumero, tablePais.maxNumero, p.getEtiqueta("telefonoError").valor));

			textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textBox.create (p.getEtiqueta("importe").valor, labelWidth);
			textBox.FontSize = fontSize;
			textBox.AligmentMode = CCText.AlignmentMode.Right;
			textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
			grid.addChildren (0, 1, textBox);
			grid.addChildrenSetting (0, 1, rightAligned);

			// Same amount catalog as the left tab, so both dropdowns offer identical keys.
			List<BaseDropDown.DropDownOption> optionsImportesRight = new List<BaseDropDown.DropDownOption> ();
			foreach (RecargasModel recarga in recargas) {
				optionsImportesRight.Add (new BaseDropDown.DropDownOption (recarga.codMonto+string.Empty, recarga.monto));
			}

			importeRight = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (optionsImportesRight, recargas.Count > 0 ? recargas [0].codMonto+string.Empty : string.Empty, null,BaseDropDown.ButtonConfiguration.RegularWhite);
			importeRight.setKey(recargas.Count > 0 ? recargas [0].codMonto+string.Empty : string.Empty);
			importeRight.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			importeRight.MarginProperty.Left = -0.18f ;
			importeRight.labelColor = MyLibs.MyStyle.MyColors.blueInput;
			grid.addChildren (1, 1, importeRight);

			textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			textBox.create (p.getEtiqueta("tarjeta").valor, labelWidth);
			textBox.FontSize = fontSize;
			textBox.AligmentMode = CCText.AlignmentMode.Right;
			textBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			textBox.FontColor = MyLibs.MyStyle.MyColors.grayText;
			grid.addChildren (0, 2, textBox);
			grid.addChildrenSetting (0, 2, rightAligned);



			List<BaseDropDown.DropDownOption> optionsTarjetasRight = new List<BaseDropDown.DropDownOption> ();
			// Only cards with a non-null estado equal to ACTIVA in any case are offered. The
			// option carries the token as key, the mask as label and the model as the attached
			// object.
			if (tarjetasTokenizadas != null && tarjetasTokenizadas.Count > 0) {
				foreach (TarjetaTokenizadaModel tarjeta in tarjetasTokenizadas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA"))) {
					optionsTarjetasRight.Add (new BaseDropDown.DropDownOption (tarjeta.token, tarjeta.mascara, tarjeta));
				}
			}

			// The first active card is preselected; with none the key is empty, and the required
			// validator at the bottom of this form then reports numeroTarjetaErrorVacio.
			tarjetaRight = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (optionsTarjetasRight, optionsTarjetasRight.Count > 0 ? optionsTarjetasRight [0].key : string.Empty, null,BaseDropDown.ButtonConfiguration.RegularWhite);
			tarjetaRight.setKey(optionsTarjetasRight.Count > 0 ? optionsTarjetasRight [0].key : string.Empty);
			tarjetaRight.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.03f;
			tarjetaRight.MarginProperty.Left = -0.18f ;
			tarjetaRight.labelColor = MyLibs.MyStyle.MyColors.blueInput;
			grid.addChildren (1, 2, tarjetaRight);

			vsRight.AddChildren (grid);

			formularioRight.addValidator (tarjetaRight, new RequiredValidator (p.getEtiqueta("numeroTarjetaErrorVacio").valor));

			if (identificativoPromo.Equals (" ") || identificativoPromo.Equals (null)) {
			} else {
				StaticGrid gridMensaje = MyGameObject.Instantiate<StaticGrid> ();
				gridMensaje.create (1, 1);
				StaticGrid containerGridMensaje = MyGameObject.Instantiate<StaticGrid> ();
				containerGridMensaje.create (1, 1);

				EmptySpace mensaje = MyGameObject.Instantiate<EmptySpace> ();
				mensaje.ActualDimentions = new Vector2 (1.17f, 0.4f);
				mensaje.setBackground ("Textures/ElrevanTextures/Icons/cybenomensaje");
				// Unlike the left bubble, this one always uses a 0.08 top margin, whatever the
				// country.
				mensaje.MarginProperty.Top = 0.08f;
				mensaje.MarginProperty.Left = 0.01f;
				gridMensaje.addChildren (0, 0,mensaje);
				gridMensaje.addChildrenSetting (0, 0, right);

				mensaje.AddChildren (containerGridMensaje);
				CybenoBlackTextBox containerMensaje = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				containerMensaje.Text = identificativoPromo;
				containerMensaje.FontSize = 0.05f;
				containerMensaje.ActualDimentions = new Vector3 (0.8f, 0.08f) * 1.12f;
				containerMensaje.AligmentMode = CCText.AlignmentMode.Right;

				containerMensaje.MarginProperty.Left = 0.06f;
				containerMensaje.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS+0.02f;
				containerMensaje.FontColor = MyLibs.MyStyle.MyColors.grayText;
				containerGridMensaje.addChildren (0, 0, containerMensaje);
				vsRight.AddChildren (gridMensaje);
			}



			MyColorButton buttonComprar2 = MyGameObject.Instantiate<MyColorButton>();
			buttonComprar2.create(p.getEtiqueta("botonComprar").valor, MyColorButton.ButtonColor.Green, 0.54f);
			// The MyColorButton component on this button has its Unity enabled flag set to false,
			// while the tap handler is still attached below.
			buttonComprar2.GetComponent<MyColorButton>().enabled = false;

			MyColorButton myFormasPagoButton = MyGameObject.Instantiate<MyColorButton>();
			myFormasPagoButton.create(p.getEtiqueta("botonMisFormasDePago").valor, MyColorButton.ButtonColor.Green, 0.54f);
				
			// Repeats the registration prompt for a SesionConMC session without an account.
			// Otherwise it shows a loading box and, from its callback, opens MisFormasPagoPage
			// with the current card list.
			myFormasPagoButton.TapEvent += delegate(MyGameObject sender, System.EventArgs e) {
				if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC) {
					MyMessageBox msg = MyMessageBox.Question (new EtiquetasModel(CodPantalla.barraNavegacion,"necesitaCrearCuenta").valor);
					msg.Callback += delegate(bool response) {
						if (response) {
							RegistroUsuario registroUsuarioPage = MyGameObject.Instantiate<RegistroUsuario> ();
							registroUsuarioPage.create (Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
							Navigation.navigateForwardTo (registroUsuarioPage, Navigation.Effect.HorizontalSlide);
						}
					};
				}
				else{
					MyMessageBox.Loading (new EtiquetasModel (CodPantalla.editarFormasPago, "mensajeCargando").valor, delegate(System.Type t) {
						MisFormasPagoPage misFormasPagoPage =  MyGameObject.Instantiate<MisFormasPagoPage> ();
						// Passes the field, which navigatedBackToPage replaces with a reloaded
						// list when this page is shown again.
						misFormasPagoPage.create (this.tarjetasTokenizadas, null);
						Navigation.navigateForwardTo (misFormasPagoPage, Navigation.Effect.HorizontalSlide);
					}, null, "Cybeno",false);
				}
			};
			// Right-tab button row: the lock icon column, then a horizontal stack with the buy
			// button and the payment-methods button.
			StaticGrid gridButtons = MyGameObject.Instantiate<StaticGrid>();
			gridButtons.create(2, 1);

			VerticalStack vs2	= MyGameObject.Instantiate<VerticalStack>();
			vs2.ActualDimentions = new Vector3(0.12f, buttonComprar2.ActualDimentions.y + 0.02f);
			vs2.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
			EmptySpace spaceButtonRightImage = MyGameObject.Instantiate<EmptySpace>();
			spaceButtonRightImage.ActualDimentions = new Vector3(0.12f, 0.12f);
			spaceButtonRightImage.setBackground("Textures/ElrevanTextures/Icons/iconCandado");

			vs2.AddChildren(spaceButtonRightImage);

			spaceButtonRightImage.MarginProperty.Top = 0.11f;
			spaceButtonRightImage.MarginProperty.Bottom = 0.11f;

			gridButtons.addChildren(0, 0, vs2);

			Gui3D.Controls.HorizontalStack hsButtons = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack> ();
			// The two buttons share the width left after the 0.12 icon column, with 0.09 of right
			// margin after the buy button.
			hsButtons.ActualDimentions = new Vector3(menu.ActualDimentions.x - vs2.ActualDimentions.x, buttonComprar2.ActualDimentions.y);
			buttonComprar2.MarginProperty.Right = 0.09f;
			hsButtons.AddChildren (buttonComprar2);
			hsButtons.AddChildren (myFormasPagoButton);
			gridButtons.addChildren (1,0,hsButtons);
			gridButtons.ActualDimentions = new Vector3(menu.ActualDimentions.x, buttonComprar2.ActualDimentions.y);
			gridButtons.addChildrenSetting(1, 0, right);
			buttonComprar2.TapEvent += ButtonComprarTapEvent;

			gridButtons.MarginProperty.Bottom = 0.08f;
			gridButtons.MarginProperty.Top = -0.01f;
			vsRight.AddChildren (gridButtons);
			// Both stacks are added; the choice below decides which one starts visible.
			tableWrapper.AddChildren (vsLeft);
			tableWrapper.AddChildren (vsRight);

			// Three start-up cases. A blank left label shows only the right form, with a smaller
			// top margin on screens 480 pixels tall or less. A SesionConMC session with no account
			// is asked at once to register. Otherwise the left form is shown and the right is
			// hidden.
			if (p.getEtiqueta ("tarjetasSinRegistro").valor.Trim ().Length == 0) {


				vsLeft.Hidden = true;
				vsRight.Hidden = false;
				if (Screen.height <= 480) {
					// On short screens the top margin is half of MARGIN_TOP_FORMS_FIRST; otherwise
					// it is that margin plus 0.03.
					vsRight.MarginProperty.Top = ((Margins.MARGIN_TOP_FORMS_FIRST) * 0.5f);
				} else {
					vsRight.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST + 0.03f;
				}
			} else if (Session.SesionConMC && !Session.tieneCuentaEnELREVAN) {
				MyMessageBox msg = MyMessageBox.Question (new EtiquetasModel (CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
				msg.Callback += delegate(bool response) {
					if (response) {
						RegistroUsuario registroUsuarioPage = MyGameObject.Instantiate<RegistroUsuario> ();
						registroUsuarioPage.create (Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
						Navigation.navigateForwardTo (registroUsuarioPage, Navigation.Effect.HorizontalSlide);
					}
				};
			} else {
				// The wrapper is sized to the larger width and height of the two stacks, so
				// switching tabs does not change its bounds.
				tableWrapper.ActualDimentions = new Vector3 (Mathf.Max (vsLeft.ActualDimentions.x, vsRight.ActualDimentions.x), Mathf.Max (vsLeft.ActualDimentions.y, vsRight.ActualDimentions.y), 1f);
				vsRight.Hidden = true;
			}
			menu.Add(tableWrapper);
			this.AddChildren (menu);
			// Centers the page after the menu has been added with its final size.
			this.correctCenter (false);
		}

		/// <summary>
		/// Each tap first fetches the parameter that sets the wait after a purchase, and all later
		/// steps run in that request's callback. The handler then checks the wait, validates the
		/// active tab's form, confirms with the user and starts the right purchase flow for the
		/// country.
		/// </summary>
		private void ButtonComprarTapEvent(MyGameObject sender, System.EventArgs e)
		{
			Scripts.JsonModels.Operacion.RequestParametro requestParametro = null;
			requestParametro = new  Scripts.JsonModels.Operacion.RequestParametro (Urls.getUrlParametro ("CONTROL_COMPONENTES_MMO_ELREVAN_MOBILE", "DESABILITAR_BOTON_PAGO"), delegate() {
				Scripts.JsonModels.Operacion.RequestParametro.RootObject rootObject =  (Scripts.JsonModels.Operacion.RequestParametro.RootObject) requestParametro.rootObject;
				if (rootObject != null) {
					// The trimmed value is stored in Session; when the reply has no root object,
					// the previous stored value is used.
					Scripts.DataModels.Session.t_parametroDeshabilitarBoton = rootObject.value.Trim ();
				}

				int resultadoDiferencia = 0;
				int descarga = 0;
				// "N" in tiempoBloqueado means no purchase time is recorded. Otherwise the stored
				// time and the current time, both in "h:mm:ss tt" form, are parsed as times of the
				// current day and subtracted. For example, 3:00:00 PM then 3:02:30 PM gives 150
				// seconds.
				if(Session.tiempoBloqueado.Equals("N") == false){
					System.DateTime dateTime = System.DateTime.Now;
					string nuevaHora = dateTime.ToString("h:mm:ss tt");
					System.TimeSpan ts = System.DateTime.Parse(nuevaHora).Subtract(System.DateTime.Parse(Scripts.DataModels.Session.tiempoBloqueado));
					Debug.Log("valor de parametro " + Session.t_parametroDeshabilitarBoton);
					resultadoDiferencia = (int)ts.TotalSeconds;
					// The parameter is the wait in whole seconds; with a value of 300 and 150
					// seconds elapsed, the checks below treat the purchase as blocked.
					descarga = int.Parse (Session.t_parametroDeshabilitarBoton);
				}

				// This first comparison only writes to the log; the same test is repeated inside
				// each tab branch to decide what happens.
				if (resultadoDiferencia >= descarga || Session.tiempoBloqueado.Equals("N") == true) {
					// SEGUIR FLUJO NORMAL
					Debug.Log("(ELREVAN)------------------------------------REALIZAR CODIGO NORMAL");

				} else {
					// QUEDARSE BLOQUEADO
					Debug.Log("(ELREVAN)------------------------------------ESTA BLOQUEADO");
				}
				// The right tab pays with a saved card; the left tab uses the typed card (country
				// 507) or the web payment page (other countries).
				if (tabbedController.getActiveTab == TabbedController.ActiveTab.Right) {
					if (formularioRight.isValid () == true) {
						if (resultadoDiferencia >= descarga || Session.tiempoBloqueado.Equals("N") == true) {
							// The confirmation text is the header with @valor replaced by the
							// destination phone, followed by the footer with @valor replaced by
							// the shown amount.
							string mensajeConfirmacion = p.getEtiqueta ("confirmacionHeader").valor.Replace ("@valor", telefonoRight.Text);
							mensajeConfirmacion += p.getEtiqueta ("confirmacionFooter").valor.Replace ("@valor", importeRight.ChosenValue);
							MyMessageBox confirmacionMsg = MyMessageBox.Question (mensajeConfirmacion);
							confirmacionMsg.Callback += delegate(bool response) {
								if (response) {
									// Country 507 posts a JSON body with the card token and type,
									// and the reply is handled by verificarCompraSaldo.
									if (Session.codPais == 507) {
										revalidar = true;
										// ChosenObject is the TarjetaTokenizadaModel attached to
										// the chosen option when the dropdown was filled.
										TarjetaTokenizadaModel tarjetaTokenizada = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;

										RequestRecargaConTarjetaAfiliada.PostRootObject postRootObject = new RequestRecargaConTarjetaAfiliada.PostRootObject ();
										postRootObject.canal = "ELREVAN";
										postRootObject.codArea = Session.codPais.ToString();
										postRootObject.codRecarga = importeRight.chosenKey;
										postRootObject.correoElectronico	= Session.email;
										postRootObject.numTelefono = Session.telefono;
										postRootObject.numTelefonoDestino = telefonoRight.Text;
										postRootObject.tarjetaCredito = new RequestRecargaConTarjetaAfiliada.TarjetaCredito () {
											tokenTarjeta = tarjetaTokenizada.token,
											tipoTarjeta = tarjetaTokenizada.tipoTarjeta
										};
										postRootObject.token = Session.token;
										postRootObject.version = Session.versionApps;
										string postContent = JsonMapper.ToJson (postRootObject);
										// The request is kept in requestAfiliada because
										// verificarCompraSaldo reads its rootObject instead of
										// receiving the reply.
										requestAfiliada = new RequestRecargaConTarjetaAfiliada (Urls.getUrlRecargaConTarjetaAfiliada (), verificarCompraSaldo, postContent, p.getEtiqueta ("botonComprarLoading").valor);
									} else {
										// Other countries call the PGP saved-card URL with
										// verificar set to 1. A -4006 reply shows its description
										// as a question, and on yes the call is repeated with
										// verificar 0.
										RequestCompraSaldo requestCompraSaldo = null;
										int verificar = 1;
										requestCompraSaldo = new RequestCompraSaldo (Urls.getUrlCompraSaldoTarjetaAfiliadaPGPVerificar (telefonoRight.Text, importeRight.chosenKey, tarjetaRight.chosenKey,verificar), delegate() {
											RequestCompraSaldo.RootObject rootObject = (RequestCompraSaldo.RootObject)requestCompraSaldo.rootObject;
											if(rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals("-4006")){
												MyMessageBox newMsg = MyMessageBox.Question (rootObject.mensaje.descripcion);
												newMsg.Callback += delegate(bool respuesta) {
													if(respuesta){
														// The captured local is set to 0 before the repeat
														// URL is built, so the second call goes out without
														// verification.
														verificar = 0;
														RequestCompraSaldo reRequestCompraSaldo = new RequestCompraSaldo (Urls.getUrlCompraSaldoTarjetaAfiliadaPGPVerificar (telefonoRight.Text, importeRight.chosenKey, tarjetaRight.chosenKey,verificar), delegate() {
																// The repeated call's reply is not inspected; its
																// callback records the purchase events, starts a new
																// wait window, flags balances for reload, goes back
																// to the stored page index and runs the survey.
																AppEvents.registrarCompraSaldo (importeRight.ChosenValue);
																AppEvents.rastrearCompras ();
																AppEvents.rastrearIngresos (importeRight.ChosenValue, Session.codPais.ToString ());
																if (Navigation.CanNavigateBack) {
																	System.DateTime dateTime = System.DateTime.Now;
																	string hora = dateTime.ToString("h:mm:ss tt");
																	Session.tiempoBloqueado = hora;
																	Bootstrap.Script.recargarSaldos = true;
																	Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
																} 
																PaisesModel.realizarEncuesta (Session.codPais);

															}, p.getEtiqueta ("botonComprarLoading").valor);
														
													}
												};
											} else {
										// Every first reply other than -4006, including a null
										// root object, runs these completion steps directly.
										AppEvents.registrarCompraSaldo (importeRight.ChosenValue);
										AppEvents.rastrearCompras ();
										AppEvents.rastrearIngresos (importeRight.ChosenValue, Session.codPais.ToString ());
										if (Navigation.CanNavigateBack) {
											System.DateTime dateTime = System.DateTime.Now;
											string hora = dateTime.ToString("h:mm:ss tt");
											// Storing the current time starts the wait window that
											// the next tap measures against.
											Session.tiempoBloqueado = hora;
											Bootstrap.Script.recargarSaldos = true;
											Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
										} 
										PaisesModel.realizarEncuesta (Session.codPais);

										}
											}, p.getEtiqueta ("botonComprarLoading").valor);
										


									}
								}
							};
						} else {
							// A valid form inside the wait window shows the remaining time instead
							// of buying.
							mostrarBloqueado ();
						}
					} else {
						// An invalid right form shows only the first validator message.
						MyMessageBox.Notification (formularioRight.getFirstErrorMessage (), "Aceptar", "Cybeno", null);
					}
				} else {
					if (formularioLeft.isValid () == true) {
						if (resultadoDiferencia >= descarga || Session.tiempoBloqueado.Equals("N") == true) {
							string mensajeConfirmacion = p.getEtiqueta ("confirmacionHeader").valor.Replace ("@valor", telefonoLeft.Text);
							mensajeConfirmacion += p.getEtiqueta ("confirmacionFooter").valor.Replace ("@valor", importeLeft.ChosenValue);
							MyMessageBox confirmacionMsg = MyMessageBox.Question (mensajeConfirmacion);
							confirmacionMsg.Callback += delegate(bool response) {
								if (response) {
									// Other countries: fetch signed payment parameters and open
									// the payment page in the web view, using verificar 1 first
									// and then 0 after a -4006 confirmation.
									if (Session.codPais != 507) {
										RequestParametrosPGP requestPGP = null;
										int verificar = 1;
										// The logged URL is built with 0, while the request below
										// uses verificar, which is 1 at this point.
										Debug.Log("SaldoURL: " + Urls.getUrlParametrosPGPRecargas (telefonoLeft.Text, importeLeft.chosenKey, tarjetaLeft.chosenKey, 0));
										requestPGP = new RequestParametrosPGP (Urls.getUrlParametrosPGPRecargas (telefonoLeft.Text, importeLeft.chosenKey, tarjetaLeft.chosenKey, verificar), delegate () {
											RequestParametrosPGP.RootObject json = (RequestParametrosPGP.RootObject) requestPGP.rootObject;
											// A -4006 reply becomes a yes/no question; only on yes
											// is the second parameter request sent.
											if (json != null && json.mensaje != null && json.mensaje.codResultado != null && json.mensaje.codResultado == "-4006") {
												MyMessageBox newMsg = MyMessageBox.Question (json.mensaje.descripcion);
												newMsg.Callback += delegate(bool respuesta) {
													if (respuesta) {
														RequestParametrosPGP requestPGP1 = null;
														verificar = 0;
														requestPGP1 = new RequestParametrosPGP (Urls.getUrlParametrosPGPRecargas (telefonoLeft.Text, importeLeft.chosenKey, tarjetaLeft.chosenKey, verificar), delegate () {
															RequestParametrosPGP.RootObject json1 = (RequestParametrosPGP.RootObject) requestPGP1.rootObject;
															// With no parameters in the reply, only the result
															// code is shown and no page is opened.
															if (json1.parametros == null) {
																MyMessageBox.Notification ("MSJ: " + json1.mensaje.codResultado, "Aceptar", "Cybeno", null);
															} else {
																// The form body is KEY=value pairs joined by "&".
																// DESTOKEN is included only when present, and
																// IDUSUARIO comes last with no trailing "&".
																StringBuilder parametros = new StringBuilder ();
																parametros.AppendFormat ("IDVERSION={0}&", json1.parametros.idVersion);
																parametros.AppendFormat ("IDENTIDAD={0}&", json1.parametros.idEntidad);
																parametros.AppendFormat ("IDCOMERCIO={0}&", json1.parametros.idComercio);
																parametros.AppendFormat ("IPORIGEN={0}&", json1.parametros.ipOrigen);
																parametros.AppendFormat ("IDTM={0}&", json1.parametros.idtm);
																parametros.AppendFormat ("IDPEDIDO={0}&", json1.parametros.idPedido);
																parametros.AppendFormat ("OPCTOKEN={0}&", json1.parametros.opcToken);
																parametros.AppendFormat ("CODPAIS={0}&", json1.parametros.codPais);
																parametros.AppendFormat ("IMPTRANS={0}&", json1.parametros.impTrans);
																parametros.AppendFormat ("CODMON={0}&", json1.parametros.codMon);
																parametros.AppendFormat ("TIMETRANS={0}&", json1.parametros.timeTrans);
																parametros.AppendFormat ("IDIOMA={0}&", json1.parametros.idioma);
																parametros.AppendFormat ("URLOK={0}&", json1.parametros.urlOK);
																parametros.AppendFormat ("URLKO={0}&", json1.parametros.urlKO);
																parametros.AppendFormat ("sNombreEvento={0}&", json1.parametros.sNombreEvento);
																parametros.AppendFormat ("EMAILUSUARIO={0}&", json1.parametros.emailUsuario);
																parametros.AppendFormat ("FIRMTOKEN={0}&", json1.parametros.firmToken);
																parametros.AppendFormat ("sIdWindow={0}&", json1.parametros.sIdWindow);
																if (json1.parametros.destoken != null) {
																	parametros.AppendFormat ("DESTOKEN={0}&", json1.parametros.destoken);
																}
																parametros.AppendFormat ("IDUSUARIO={0}", json1.parametros.idUsuario);
																// Raising the counter invalidates handlers left on
																// OnCompleted by earlier attempts. For example, on a
																// second attempt the first handler sees 1 against 2
																// and returns, so only the new one acts.
																int intento = ++intentoPagoPGP;
																webView.OnCompleted += delegate(object webViewSender, Sharer.CompletedEventArgs webViewEventArgs) {
																	if (intento != intentoPagoPGP) {
																		return;
																	}
																	if (webViewEventArgs != null && webViewEventArgs.Object != null) {
																		string urlCallBacked = (string)webViewEventArgs.Object;
																		// getLogId reads an id from the final page URL; a
																		// null id or "-1" is reported as a response error
																		// with the default code.
																		string id = MyHelpers.getLogId (urlCallBacked);
																		if (id != null && !id.Equals ("-1")) {
																			RequestInfoPagoPGP requestInfoPago = null;
																			requestInfoPago = new RequestInfoPagoPGP (Urls.getUrlObtenerInfoPagoPGP (id), delegate () {
																				RequestInfoPagoPGP.RootObject rootObject = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
																				if (rootObject != null && rootObject.respuestaCobroPGP != null) {
																					// The result code comes from the same callback URL,
																					// while the receipt data (numAut, mensaje_error,
																					// codResolucion) comes from the info request.
																					string codResultado = MyHelpers.getCodResultadoPGP (urlCallBacked);
																					string mensajeFinalCobro = string.Empty;
																					// Codes "0" and "-3" both count as a purchase for
																					// tracking. "0" shows compraExitosa and "-3" shows
																					// errorAcreditacion, each followed by the
																					// authorization number.
																					if (codResultado.Equals ("0") || codResultado.Equals ("-3")) {
																						AppEvents.registrarCompraSaldo (importeLeft.ChosenValue);
																						AppEvents.rastrearCompras ();
																						AppEvents.rastrearIngresos (importeLeft.ChosenValue, Session.codPais.ToString ());
																						mensajeFinalCobro = string.Format ("{0} {1}", codResultado.Equals ("0") ? p.getEtiqueta ("compraExitosa").valor : p.getEtiqueta ("errorAcreditacion").valor, p.getEtiqueta ("numAutorizacion").valor.Replace ("@valor", rootObject.respuestaCobroPGP.numAut));

																					} else {
																						// Any other code shows the server's mensaje_error,
																						// or the errorCobro label when that is null,
																						// followed by codResolucion.
																						mensajeFinalCobro = string.Format ("{0} MSJ: {1}", (rootObject.respuestaCobroPGP.mensaje_error != null ? rootObject.respuestaCobroPGP.mensaje_error : p.getEtiqueta ("errorCobro").valor), rootObject.respuestaCobroPGP.codResolucion);
																					}
																					MyMessageBox msg = MyMessageBox.Notification (mensajeFinalCobro, "Aceptar", "Cybeno", null);
																					// After the user closes the box, only codes 0 and -3
																					// start the wait window, reload balances, navigate
																					// back and run the survey; the box is destroyed in
																					// every case.
																					msg.Callback += delegate (bool resp) {
																						if (Navigation.CanNavigateBack) {
																							if (codResultado.Equals ("0") || codResultado.Equals ("-3")) {
																								Session.tiempoBloqueado = System.DateTime.Now.ToString ("h:mm:ss tt");
																								Bootstrap.Script.recargarSaldos = true;
																								Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
																								PaisesModel.realizarEncuesta (Session.codPais);
																							}
																						} 
																						msg.destroy ();
																					};
																				} else {
																					MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
																				}

																			}, p.getEtiqueta ("botonComprarLoading").valor);
																		} else {
																			MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);

																		}
																	} else {
																		MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
																	}

																};
																// The completion handler is subscribed before Init
																// starts the page load, and Init gets the object
																// name, the urlpgp address and the form body built
																// above.
																webView.Init (webView.gameObject.name, json1.parametros.urlpgp, parametros.ToString ());
															}

														}, p.getEtiqueta ("botonComprarLoading").valor);

													}
												};

											} else {
												// First-reply path without -4006: identical to the
												// confirmed path, with verificar still 1.
												if (json.parametros == null) {
													MyMessageBox.Notification ("MSJ: " + json.mensaje.codResultado, "Aceptar", "Cybeno", null);
												} else {
													StringBuilder parametros = new StringBuilder ();
													parametros.AppendFormat ("IDVERSION={0}&", json.parametros.idVersion);
													parametros.AppendFormat ("IDENTIDAD={0}&", json.parametros.idEntidad);
													parametros.AppendFormat ("IDCOMERCIO={0}&", json.parametros.idComercio);
													parametros.AppendFormat ("IPORIGEN={0}&", json.parametros.ipOrigen);
													parametros.AppendFormat ("IDTM={0}&", json.parametros.idtm);
													parametros.AppendFormat ("IDPEDIDO={0}&", json.parametros.idPedido);
													parametros.AppendFormat ("OPCTOKEN={0}&", json.parametros.opcToken);
													parametros.AppendFormat ("CODPAIS={0}&", json.parametros.codPais);
													parametros.AppendFormat ("IMPTRANS={0}&", json.parametros.impTrans);
													parametros.AppendFormat ("CODMON={0}&", json.parametros.codMon);
													parametros.AppendFormat ("TIMETRANS={0}&", json.parametros.timeTrans);
													parametros.AppendFormat ("IDIOMA={0}&", json.parametros.idioma);
													parametros.AppendFormat ("URLOK={0}&", json.parametros.urlOK);
													parametros.AppendFormat ("URLKO={0}&", json.parametros.urlKO);
													parametros.AppendFormat ("sNombreEvento={0}&", json.parametros.sNombreEvento);
													parametros.AppendFormat ("EMAILUSUARIO={0}&", json.parametros.emailUsuario);
													parametros.AppendFormat ("FIRMTOKEN={0}&", json.parametros.firmToken);
													parametros.AppendFormat ("sIdWindow={0}&", json.parametros.sIdWindow);
													if (json.parametros.destoken != null) {
														parametros.AppendFormat ("DESTOKEN={0}&", json.parametros.destoken);
													}
													parametros.AppendFormat ("IDUSUARIO={0}", json.parametros.idUsuario);
													
													
													// Same attempt numbering as the confirmed path, so
													// only the latest web view load is acted on.
													int intento = ++intentoPagoPGP;
													webView.OnCompleted += delegate(object webViewSender, Sharer.CompletedEventArgs webViewEventArgs) {
														if (intento != intentoPagoPGP) {
															return;
														}
														if (webViewEventArgs != null && webViewEventArgs.Object != null) {
															string urlCallBacked = (string)webViewEventArgs.Object;
															string id = MyHelpers.getLogId (urlCallBacked);
															if (id != null && !id.Equals ("-1")) {
																RequestInfoPagoPGP requestInfoPago = null;
																requestInfoPago = new RequestInfoPagoPGP (Urls.getUrlObtenerInfoPagoPGP (id), delegate () {
																	RequestInfoPagoPGP.RootObject rootObject = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
																	if (rootObject != null && rootObject.respuestaCobroPGP != null) {
																		string codResultado = MyHelpers.getCodResultadoPGP (urlCallBacked);
																		string mensajeFinalCobro = string.Empty;
																		// Codes 0 and -3 record the purchase, and the label
																		// chosen depends on which of the two arrived.
																		if (codResultado.Equals ("0") || codResultado.Equals ("-3")) {
																			AppEvents.registrarCompraSaldo (importeLeft.ChosenValue);
																			AppEvents.rastrearCompras ();
																			AppEvents.rastrearIngresos (importeLeft.ChosenValue, Session.codPais.ToString ());
																			mensajeFinalCobro = string.Format ("{0} {1}", codResultado.Equals ("0") ? p.getEtiqueta ("compraExitosa").valor : p.getEtiqueta ("errorAcreditacion").valor, p.getEtiqueta ("numAutorizacion").valor.Replace ("@valor", rootObject.respuestaCobroPGP.numAut));
																		} else {
																			mensajeFinalCobro = string.Format ("{0} MSJ: {1}", (rootObject.respuestaCobroPGP.mensaje_error != null ? rootObject.respuestaCobroPGP.mensaje_error : p.getEtiqueta ("errorCobro").valor), rootObject.respuestaCobroPGP.codResolucion);
																		}
																		MyMessageBox msg = MyMessageBox.Notification (mensajeFinalCobro, "Aceptar", "Cybeno", null);
																		msg.Callback += delegate (bool resp) {
																			// As in the confirmed path, only codes 0 and -3
																			// navigate back; the notification is destroyed
																			// either way.
																			if (Navigation.CanNavigateBack) {
																				if (codResultado.Equals ("0") || codResultado.Equals ("-3")) {
																					Session.tiempoBloqueado = System.DateTime.Now.ToString ("h:mm:ss tt");
																					Bootstrap.Script.recargarSaldos = true;
																					Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
																					PaisesModel.realizarEncuesta (Session.codPais);
																				}

																			} 
																			msg.destroy ();
																		};

																	} else {
																		MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
																	}

																}, p.getEtiqueta ("botonComprarLoading").valor);
															} else {
																MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);

															}
														} else {
															MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
														}

													};
													// Loads the payment page once the handler is in
													// place.
													webView.Init (webView.gameObject.name, json.parametros.urlpgp, parametros.ToString ());
												}
											}
										}, p.getEtiqueta ("botonComprarLoading").valor);
									} else {

										// Country 507 left tab sends the typed card, expiry keys,
										// CVV, type and cardholder in the URL with the verify flag
										// true; a -4006 reply is confirmed and then resent with
										// false.
										RequestCompraSaldo requestCompraSaldo = null;
										requestCompraSaldo = new RequestCompraSaldo (Urls.getUrlCompraSaldo (telefonoLeft.Text, importeLeft.chosenKey, numeroTarjeta.Text, expiraMes.chosenKey, expiraAnio.chosenKey, cvv.Text, tarjetaLeft.chosenKey, true, nombreTitular.Text), delegate() {
											RequestCompraSaldo.RootObject rootObject = (RequestCompraSaldo.RootObject)requestCompraSaldo.rootObject;
											if (rootObject != null && rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals ("-4006")) {
												MyMessageBox newMsg = MyMessageBox.Question (rootObject.mensaje.descripcion);
												newMsg.Callback += delegate(bool respuesta) {
													if (respuesta) {
														RequestCompraSaldo reRequestCompraSaldo = new RequestCompraSaldo (Urls.getUrlCompraSaldo (telefonoLeft.Text, importeLeft.chosenKey, numeroTarjeta.Text, expiraMes.chosenKey, expiraAnio.chosenKey, cvv.Text, tarjetaLeft.chosenKey, false, nombreTitular.Text), delegate () {
															AppEvents.registrarCompraSaldo (importeLeft.ChosenValue);
															AppEvents.rastrearCompras ();
															AppEvents.rastrearIngresos (importeLeft.ChosenValue, Session.codPais.ToString ());
															if (Navigation.CanNavigateBack) {
																// This confirmed retry reloads balances and
																// navigates back but leaves Session.tiempoBloqueado
																// unchanged, so no wait window starts from it.
																Bootstrap.Script.recargarSaldos = true;
																Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
															} 
															PaisesModel.realizarEncuesta (Session.codPais);

														}, p.getEtiqueta ("botonComprarLoading").valor);
													}
												};
											} else {
												// Every first reply other than -4006 runs the
												// completion steps, including setting the
												// wait-window start time.
												AppEvents.registrarCompraSaldo (importeLeft.ChosenValue);
												AppEvents.rastrearCompras ();
												AppEvents.rastrearIngresos (importeLeft.ChosenValue, Session.codPais.ToString ());
												if (Navigation.CanNavigateBack) {
													System.DateTime dateTime = System.DateTime.Now;
													string hora = dateTime.ToString ("h:mm:ss tt");
													Session.tiempoBloqueado = hora;
													Bootstrap.Script.recargarSaldos = true;
													Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
												} 
												PaisesModel.realizarEncuesta (Session.codPais);

											}
										}, p.getEtiqueta ("botonComprarLoading").valor);
									}
								}
							};
						} else {
							// Blocked within the wait window; shows the remaining time.
							mostrarBloqueado ();
						}
					} else {
						// An invalid left form shows the first failing validator's message.
						MyMessageBox.Notification (formularioLeft.getFirstErrorMessage (), "Aceptar", "Cybeno", null);
					}
				}
			}, string.Empty);
			

		}

		/// <summary>
		/// Reply handler for requestAfiliada (right tab) and request (left tab). Branches are tried
		/// in order: code 0 is success, -4006 allows one retry, a reply with mostrar "1" shows the
		/// server text, and anything else shows a generic error. Code -1107 in the last two cases
		/// logs the user out.
		/// </summary>
		private void verificarCompraSaldo()
		{
			if (tabbedController.getActiveTab == TabbedController.ActiveTab.Right) {
				// No request or no parsed reply goes to the errorDef message with the default
				// code.
				if (requestAfiliada != null && requestAfiliada.rootObject != null) {
					try {
						RequestRecargaConTarjetaAfiliada.RootObject rootObject = (RequestRecargaConTarjetaAfiliada.RootObject)requestAfiliada.rootObject;
						// A non-blank token in the reply replaces Session.token, so later requests
						// send the new one.
						if (rootObject.token != null && rootObject.token.Trim ().Length > 0) {
							Session.token = rootObject.token;
						}
						if (rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals ("0")) {
							// Success shows the server description; the purchase events and
							// navigation run only after the user closes the box.
							MyMessageBox msg = MyMessageBox.Notification (rootObject.mensaje.descripcion, "Aceptar", "Cybeno", null);
							msg.Callback += delegate(bool response) {
								AppEvents.registrarCompraSaldo (importeRight.ChosenValue);
								AppEvents.rastrearCompras ();
								AppEvents.rastrearIngresos (importeRight.ChosenValue, Session.codPais.ToString ());
								if (Navigation.CanNavigateBack) {
									System.DateTime datetime = DateTime.Now;
									string hora = datetime.ToString ("h:mm:ss tt");
									Session.tiempoBloqueado = hora;
									Bootstrap.Script.recargarSaldos = true;
									Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
								} else {
									// When there is no page to go back to, the box is destroyed
									// and the user stays on this page.
									msg.destroy ();
								}
								PaisesModel.realizarEncuesta (Session.codPais);
							};
						} else if (rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals ("-4006") && revalidar == true) {
							// Cleared before the question, so a second -4006 falls through to the
							// later branches instead of asking again.
							revalidar = false;
							MyMessageBox msg = MyMessageBox.Question (rootObject.mensaje.descripcion);
							msg.Callback += delegate(bool response) {
								if (response == true) {
									TarjetaTokenizadaModel tarjetaTokenizada = (TarjetaTokenizadaModel)tarjetaRight.ChosenObject;
									RequestRecargaConTarjetaAfiliada.PostRootObject postRootObject = new RequestRecargaConTarjetaAfiliada.PostRootObject ();
									postRootObject.canal = "ELREVAN";
									postRootObject.codArea = Session.codPais.ToString();
									postRootObject.codRecarga = importeRight.chosenKey;
									postRootObject.correoElectronico	= Session.email;
									postRootObject.numTelefono = Session.telefono;
									postRootObject.numTelefonoDestino = telefonoRight.Text;
									postRootObject.tarjetaCredito = new RequestRecargaConTarjetaAfiliada.TarjetaCredito () {
										tokenTarjeta = tarjetaTokenizada.token,
										tipoTarjeta = tarjetaTokenizada.tipoTarjeta
									};
									postRootObject.token = Session.token;
									postRootObject.version = Session.versionApps;
									string postContent = JsonMapper.ToJson (postRootObject);
									// The retry posts the same body to the no-verify URL and uses
									// this method as its callback again, so its reply goes through
									// the same branches.
									requestAfiliada = new RequestRecargaConTarjetaAfiliada (Urls.getUrlRecargaConTarjetaAfiliadaSinVerificar (), verificarCompraSaldo, postContent, p.getEtiqueta ("botonComprarLoading").valor);
								}
							};
						} else if (rootObject.mensaje != null && rootObject.mensaje.mostrar != null && rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null) {
							MyMessageBox msg = MyMessageBox.Notification (rootObject.mensaje.descripcion + " MSJ: " +rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
							msg.Callback += delegate(bool response) {
								// -1107 starts the logout coroutine instead of the survey.
								if (!rootObject.mensaje.codResultado.Equals ("-1107")) {
									PaisesModel.realizarEncuesta (Session.codPais);
								} else {
									Coroutiner.StartCoroutine (Bootstrap.Script.logout ());
								}
							};
						} else {
							// A null code is replaced with the default so the message and the
							// -1107 check have a value to use.
							if (rootObject.mensaje.codResultado == null) {
								rootObject.mensaje.codResultado = MyHelpers.codResultadoDefault;
							}
							MyMessageBox msg = MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: "+ rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
							msg.Callback += delegate(bool response) {
								if (!rootObject.mensaje.codResultado.Equals ("-1107")) {
									
									PaisesModel.realizarEncuesta (Session.codPais);
								} else {
									Coroutiner.StartCoroutine (Bootstrap.Script.logout ());
								}
							};
						}
					} catch (System.Exception) {
						MyMessageBox msg = MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
						msg.Callback += delegate(bool response) {
							
							PaisesModel.realizarEncuesta (Session.codPais);
						};
					}
				} else {
					MyMessageBox msg = MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
					msg.Callback += delegate(bool response) {
						
						PaisesModel.realizarEncuesta (Session.codPais);
					};
				}
			} else if (request != null && request.rootObject != null) {
				try {
						RequestCompraSaldo.RootObject rootObject = (RequestCompraSaldo.RootObject)request.rootObject;
					if (rootObject.token != null && rootObject.token.Trim ().Length > 0) {
						Session.token = rootObject.token;
					}
					// On code 0 the box is destroyed after navigation is attempted, whether or not
					// going back was possible.
					if (rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals ("0")) {
						MyMessageBox msg = MyMessageBox.Notification (rootObject.mensaje.descripcion, "Aceptar", "Cybeno", null);
						msg.Callback += delegate(bool response) {
							AppEvents.registrarCompraSaldo (importeLeft.ChosenValue);
							AppEvents.rastrearCompras ();
							AppEvents.rastrearIngresos (importeLeft.ChosenValue, Session.codPais.ToString ());
							if (Navigation.CanNavigateBack) {
								Bootstrap.Script.recargarSaldos = true;
								Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, false);
							} 
							msg.destroy ();
							PaisesModel.realizarEncuesta (Session.codPais);
						};
					} else if (rootObject.mensaje != null && rootObject.mensaje.codResultado != null && rootObject.mensaje.codResultado.Equals ("-4006") && revalidar == true) {
						revalidar = false;
						MyMessageBox msg = MyMessageBox.Question (rootObject.mensaje.descripcion);
						msg.Callback += delegate(bool response) {
							if (response == true) {
								// Resends the typed card with the verify flag false and stores the
								// new request in the field so this method can read its reply.
								request = new RequestCompraSaldo (Urls.getUrlCompraSaldo (telefonoLeft.Text, importeLeft.chosenKey, numeroTarjeta.Text, expiraMes.chosenKey, expiraAnio.chosenKey, cvv.Text, tarjetaLeft.chosenKey, false, nombreTitular.Text), verificarCompraSaldo, p.getEtiqueta ("botonComprarLoading").valor);
							}
						};
					} else if (rootObject.mensaje != null && rootObject.mensaje.mostrar != null && rootObject.mensaje.mostrar.Equals ("1") && rootObject.mensaje.descripcion != null) {
							// Server-chosen message: the description plus the code, with -1107
							// leading to logout.
							MyMessageBox msg = MyMessageBox.Notification (rootObject.mensaje.descripcion + " MSJ: " + rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
							msg.Callback += delegate(bool response) {
								if (!rootObject.mensaje.codResultado.Equals ("-1107")) {
									PaisesModel.realizarEncuesta (Session.codPais);
								} else {
									Coroutiner.StartCoroutine (Bootstrap.Script.logout ());
								}
							};
						} else { 
								// Same default-code substitution as the right-tab branch.
								if (rootObject.mensaje.codResultado == null) {
									rootObject.mensaje.codResultado = MyHelpers.codResultadoDefault;
								}
								MyMessageBox msg = MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: "+ rootObject.mensaje.codResultado, "Aceptar", "Cybeno", null);
							msg.Callback += delegate(bool response) {
									if (!rootObject.mensaje.codResultado.Equals ("-1107")) {
										PaisesModel.realizarEncuesta (Session.codPais);
									} else {
										Coroutiner.StartCoroutine (Bootstrap.Script.logout ());
									}
								};
						}
				} catch (System.Exception) {
						// Parsing failures on the left tab get the same generic message as on the
						// right.
						MyMessageBox msg = MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
						msg.Callback += delegate(bool response) {
						
						PaisesModel.realizarEncuesta (Session.codPais);
					};
				}
			} else {
				MyMessageBox msg = MyMessageBox.Notification (new EtiquetasModel (CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
				msg.Callback += delegate(bool response) {
					PaisesModel.realizarEncuesta (Session.codPais);
				};
			}
		}
		/// <summary>
		/// Starts a parameter request whose callback assigns the trimmed value to the captured
		/// local. The method returns whatever valor holds when the constructor returns, which is
		/// empty unless the callback has already run.
		/// </summary>
		private string genericGetValorParametro(string agrupacion, string nombreParametro)
		{
			string valor = string.Empty;
			Scripts.JsonModels.Operacion.RequestParametro requestParametro = null;
			requestParametro = new  Scripts.JsonModels.Operacion.RequestParametro (Urls.getUrlParametro (agrupacion, nombreParametro), delegate() {
				Scripts.JsonModels.Operacion.RequestParametro.RootObject rootObject =  (Scripts.JsonModels.Operacion.RequestParametro.RootObject) requestParametro.rootObject;
				if (rootObject != null) {
					valor = rootObject.value.Trim ();
				}
			}, string.Empty);
			return valor;
		}

	/// <summary>
	/// Fetches the wait parameter again, recomputes the elapsed time as the buy handler does, and
	/// when still inside the window shows the TituloBloqueoRecargas label followed by the remaining
	/// time and its unit.
	/// </summary>
	public void mostrarBloqueado()
	{
			Scripts.JsonModels.Operacion.RequestParametro requestParametro = null;
			requestParametro = new  Scripts.JsonModels.Operacion.RequestParametro (Urls.getUrlParametro ("CONTROL_COMPONENTES_MMO_ELREVAN_MOBILE", "DESABILITAR_BOTON_PAGO"), delegate() {
				Scripts.JsonModels.Operacion.RequestParametro.RootObject rootObject =  (Scripts.JsonModels.Operacion.RequestParametro.RootObject) requestParametro.rootObject;
				if (rootObject != null) {
					Scripts.DataModels.Session.t_parametroDeshabilitarBoton = rootObject.value.Trim ();
				}

				int resultadoDiferencia = 0;
				int descarga = 0;
				string valor = "";
				int valorSegundos = 0;
				if(Session.tiempoBloqueado.Equals("N") == false){
					System.DateTime dateTime = System.DateTime.Now;
					string nuevaHora = dateTime.ToString("h:mm:ss tt");
					System.TimeSpan ts = System.DateTime.Parse(nuevaHora).Subtract(System.DateTime.Parse(Scripts.DataModels.Session.tiempoBloqueado));
					Debug.Log("valor de parametro " + Session.t_parametroDeshabilitarBoton);
					resultadoDiferencia = (int)ts.TotalSeconds;
					descarga = int.Parse (Session.t_parametroDeshabilitarBoton);
					// Remaining wait in seconds; for example, a 300-second parameter and 150
					// seconds elapsed leave 150.
					valorSegundos = descarga - resultadoDiferencia;
				}

				if (resultadoDiferencia >= descarga || Session.tiempoBloqueado.Equals("N") == true) {
					// SEGUIR FLUJO NORMAL
					Debug.Log("(ELREVAN)------------------------------------REALIZAR CODIGO NORMAL");

				} else {

					string tipoSegundos = "";
					// valorSegundos / 60 is integer division before the result is stored as a
					// double; for example, 3900 seconds gives 65 and 150 seconds gives 2.
					double resultadoMinutos = valorSegundos / 60;
					// Minutes are shown only when at least 60 whole minutes remain. For example,
					// 3900 seconds shows "65 Minutos", while 600 seconds shows "600 Segundos".
					if (resultadoMinutos >= 60) {
							valor = resultadoMinutos.ToString ();
						tipoSegundos = "Minutos";
					} else {
							valor = valorSegundos.ToString ();
						tipoSegundos = "Segundos";
					}
						// The label is followed by a space, the number, another space and the unit
						// word.
						string mensajeBloqueo = p.getEtiqueta ("TituloBloqueoRecargas").valor;
						MyMessageBox.Notification (mensajeBloqueo + " " + valor + " " + tipoSegundos, "Aceptar", "Cybeno", null);
					// QUEDARSE BLOQUEADO
					Debug.Log("(ELREVAN)------------------------------------ESTA BLOQUEADO");
				}

			}, string.Empty);
	}
	}
}
