/*
 * Builds a Unity page where the buyer picks a financing entity and an installment count, and
 * enters card number, CVV and expiry, then starts a chain of network calls. The Unity page is a
 * financed payment screen for a TV kit. create lays out the controls and wires a Form of
 * validators to the process button. A valid tap runs either the caller's callback or
 * procesarCredix. procesarCredix posts the financing charge, and verificarCredix reads its
 * response from the requestCredix field. Guests may first get an account created, then
 * procesarVenta posts the sale built from the FormsDataRegistroDTH singleton and Session, and
 * verificarVenta reports the result and navigates away. The fields opt, txtMes, txtYear and monto
 * are set in create and read later by the button handler and the request builders, so create must
 * run before any tap.
 */
using System;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Pages
{
	/// <summary>
	/// Page screen for paying the kit in installments; each page instance is expected to be set up
	/// once through create, which returns the same instance.
	/// </summary>
	public class CybenoTvPagoKitFinanciado : MyPage
	{
		public CybenoTvPagoKitFinanciado ()
		{
		}

		#region requests

		/// <summary>
		/// The request objects are kept in fields because each completion callback reads the parsed
		/// response back through their rootObject.
		/// </summary>
		RequestVentaContadoDTH requestVenta = null;
		RequestCredixDTH requestCredix = null;
		RequestCrearUsuario requestUsuario = null;


		#endregion

		#region pageState
		/// <summary>
		/// Handle on the installment radio group: holds the last radio button created, and
		/// getSelectedSibling on it returns whichever sibling the user checked. Stays null when no
		/// financing periods were supplied.
		/// </summary>
		MyRadioButton opt = null;
		SingleSpriteDropDown txtYear;
		SingleSpriteDropDown txtMes;
		/// <summary>
		/// Amount to charge, set by create; shown in the price label and sent as importeTotal.
		/// </summary>
		double monto;

		/// <summary>
		/// Each of the four navigation hooks runs the base behaviour first and then shows the
		/// top-bar icon again whenever nobody is logged in, so the icon is visible however the user
		/// reaches or leaves this page.
		/// </summary>
		public override void navigatedToPage ()
		{
			base.navigatedToPage ();
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Same guest-only icon rule when the user returns to this page from a later one.
		/// </summary>
		public override void navigatedBackToPage(){
			base.navigatedBackToPage ();
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Same guest-only icon rule when this page is popped; destroy is passed straight to the
		/// base class.
		/// </summary>
		public override void navigatedBackFromPage (bool destroy)
		{
			base.navigatedBackFromPage (destroy);
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Same guest-only icon rule when navigating forward away from this page.
		/// </summary>
		public override void navigatedFromPage ()
		{
			base.navigatedFromPage ();
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive(true);
			}
		}
		#endregion

		#region Create
		/// <summary>
		/// Builds the whole form and returns this page. monto is shown and charged, rootObject
		/// supplies the installment options, and a non-null buttonCallback replaces the built-in
		/// processing once validation passes. With every argument left at its default, the page
		/// shows an amount of 0.00 and no installment buttons.
		/// </summary>
		public CybenoTvPagoKitFinanciado create(double monto = 0, RequestObtenerPeriodosFinanciamiento.RootObject rootObject = null, Action buttonCallback = null){
			PantallaModel ctr = new PantallaModel (CodPantalla.contratacionDTH);
			this.monto = monto;
			// Labels come from the screen text model by key; the page title is trimmed before
			// being handed to base.init, which must run before children are added.
			string etiqueta = ctr.getEtiqueta ("tituloPagina").valor.Trim();
			base.init (etiqueta);

			// Configuracion
			float fontSize = 0.057f;
			Color labelColor =  MyColors.grayInput;
			float separacionCampos = Margins.SEPARACION_CAMPOS_FORMULARIOS;

			// Principal
			VerticalStack verticalPadre = MyGameObject.Instantiate<VerticalStack> ();
			// The root stack takes the page's full size; later sizes are fractions of it.
			verticalPadre.ActualDimentions = ActualDimentions;
			verticalPadre.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			verticalPadre.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
			AddChildren (verticalPadre);

			// El primero elemento lo que ocupa es la navegacion circular
			EmptySpace espacioNavegacion = MyGameObject.Instantiate<EmptySpace>();
			// A full-width band 0.40 tall is reserved at the top for the step indicator. The menu
			// below is sized to the remaining height: for a page 3.0 tall it gets 3.0 - 0.40 =
			// 2.60.
			espacioNavegacion.ActualDimentions = new Vector3 (verticalPadre.ActualDimentions.x * 1f, 0.40f);
			verticalPadre.AddChildren (espacioNavegacion);

			CircleNavigationControl circleNavigation = MyGameObject.Instantiate<CircleNavigationControl> ();
			// The step indicator is built with 5 and 5 and drawn at 75% scale.
			circleNavigation.create (5, 5);
			circleNavigation.transform.localScale = Vector3.one*0.75f;
			espacioNavegacion.AddChildren (circleNavigation);

			// Menu que contendra a todos los controles.
			Menu menu = MyGameObject.Instantiate<Menu> ();
			menu.ActualDimentions = new Vector3 (verticalPadre.ActualDimentions.x * 0.925f, verticalPadre.ActualDimentions.y - espacioNavegacion.ActualDimentions.y);
			// The menu's inner stack is switched to left alignment so form rows line up on the
			// left edge.
			menu.GetComponentInChildren<VerticalStack> ().HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			verticalPadre.AddChildren (menu);

			// Tamanio estandar para cada campo.
			Vector3 defaultDimentions = new Vector3 (menu.ActualDimentions.x * 0.925f, 0.27f);

			string etiquetaLabel = ctr.getEtiqueta ("tituloFinanciamientoCuotas").valor;

			CybenoBoldWhiteTextBox labelFinanciamiento = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
			labelFinanciamiento.create (etiquetaLabel, 0.067f);
			labelFinanciamiento.AligmentMode = CCText.AlignmentMode.Left;
			labelFinanciamiento.ActualDimentions =	new Vector3 (verticalPadre.ActualDimentions.x * 0.85f, 0.063f);
			labelFinanciamiento.FontColor = MyColors.grayInput;
			labelFinanciamiento.MarginProperty.Bottom = 0.08f;
			menu.Add (labelFinanciamiento);

			// The establishment dropdown is fed from a dictionary with a single option, key "0".
			// The option still has to be chosen, because a required validator is attached to this
			// control further down.
			Dictionary<string, string> metodosPago = new Dictionary<string, string>();
			metodosPago.Add("0","Credix");
			List<BaseDropDown.DropDownOption> opcionesPago = new List<BaseDropDown.DropDownOption>();
			foreach (KeyValuePair<string, string> entry in metodosPago)
			{
				opcionesPago.Add(new BaseDropDown.DropDownOption(entry.Key, entry.Value));
			}

			etiquetaLabel = new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaEstablecimientoFinanciero").valor;

			SingleSpriteDropDown txtSeleccionEstablecimientoFinanciero = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(
				opcionesPago,
				null,
				etiquetaLabel,
				BaseDropDown.ButtonConfiguration.MediumBlue);
			txtSeleccionEstablecimientoFinanciero.fontSize = fontSize;
			txtSeleccionEstablecimientoFinanciero.labelColor = labelColor;
			txtSeleccionEstablecimientoFinanciero.textAlignment = CCText.AlignmentMode.Left;
			txtSeleccionEstablecimientoFinanciero.MarginProperty.Bottom = 0.01f;
			menu.Add (txtSeleccionEstablecimientoFinanciero);
			HorizontalStack hsMesesFinanciamiento = MyGameObject.Instantiate<HorizontalStack> ();
			// The installment row is 80% of the standard field height.
			hsMesesFinanciamiento.ActualDimentions = new Vector3 (defaultDimentions.x, defaultDimentions.y*0.8f);
			hsMesesFinanciamiento.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			menu.Add (hsMesesFinanciamiento);

			// Generacion de meses a seleccionar
			opt = null;
			if (rootObject != null && rootObject.periodosFinanciamiento != null) {

				// One radio button per financing period, with the period string as both key and
				// the value substituted for "@valor" in the label format. Null or empty entries
				// are skipped. An exception while building one entry only drops that entry, so the
				// loop continues with the rest.
				foreach (string item in rootObject.periodosFinanciamiento) {
					try{
						if (string.IsNullOrEmpty (item))
							continue;
						string formato = ctr.getEtiqueta ("formatoMesesFinanciamiento").valor;
						// The first button creates the group with its colours and font. Later ones
						// are created as siblings of the previous button, which keeps them in one
						// exclusive group, and opt always moves to the newest.
						if (opt == null) {
							opt = MyGameObject.Instantiate<MyRadioButton> ().create (
								formato.Replace("@valor",item),
								item,
								MyColors.blueMenu, MyColors.blueMenu, fontSize, labelColor);
						} else {
							opt = opt.createSibling (formato.Replace("@valor",item), item);
						}
						hsMesesFinanciamiento.AddChildren (opt);
					}catch(Exception){}
				}
			}

			HorizontalStack mainHs = MyGameObject.Instantiate<HorizontalStack> ();
			mainHs.ActualDimentions = defaultDimentions;
			mainHs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			menu.Add (mainHs);

			VerticalStack vsNumeroTarjeta = MyGameObject.Instantiate<VerticalStack> ();
			// The card-number column takes 60% of the row width, and the text box inside it takes
			// 95% of that width and 39% of the height.
			vsNumeroTarjeta.ActualDimentions = new Vector3(defaultDimentions.x * 0.6f, defaultDimentions.y);
			vsNumeroTarjeta.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			vsNumeroTarjeta.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			mainHs.AddChildren (vsNumeroTarjeta);

			CybenoWhiteFormLabel lblNumeroTarjeta = MyGameObject.Instantiate<CybenoWhiteFormLabel> ();
			string numeroTarjeta = ctr.getEtiqueta ("etiquetaNumeroDeTarjeta").valor;
			lblNumeroTarjeta.create (numeroTarjeta, fontSize);
			lblNumeroTarjeta.FontColor = labelColor;
			lblNumeroTarjeta.AligmentMode = CCText.AlignmentMode.Left;
			lblNumeroTarjeta.MarginProperty.Bottom = separacionCampos;
			vsNumeroTarjeta.AddChildren (lblNumeroTarjeta);

			// Espacio del texto numero de tarjeta
			MyCybenoTextInput txtNumeroTarjeta = MyGameObject.Instantiate<MyCybenoTextInput>();
			txtNumeroTarjeta.create (MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), vsNumeroTarjeta.ActualDimentions.x*0.95f, vsNumeroTarjeta.ActualDimentions.y *0.39f);
			txtNumeroTarjeta.FontSize = fontSize;
			txtNumeroTarjeta.createColiderBackground ();

			// Tapping the input clears any error highlight left by a failed validation.
			txtNumeroTarjeta.TapEvent 		+= delegate (MyGameObject sender, System.EventArgs e) {
		 		txtNumeroTarjeta.clearErrorState();
			};
			vsNumeroTarjeta.AddChildren (txtNumeroTarjeta);

			HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack> ();
			hs.ActualDimentions = defaultDimentions;
			hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			menu.Add (hs);

			VerticalStack vsCCV = MyGameObject.Instantiate<VerticalStack> ();
			// The second row splits 40/60 between the CVV column and the expiry column. vsCCV and
			// lblCCV are reused for the expiry column below.
			vsCCV.ActualDimentions = new Vector3(defaultDimentions.x * 0.4f, defaultDimentions.y);
			vsCCV.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			vsCCV.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			hs.AddChildren (vsCCV);

			CybenoWhiteFormLabel lblCCV = MyGameObject.Instantiate<CybenoWhiteFormLabel> ();
			string ccv = ctr.getEtiqueta ("etiquetaCcv").valor;
			lblCCV.create (ccv, fontSize);
			lblCCV.FontColor = labelColor;
			lblCCV.AligmentMode = CCText.AlignmentMode.Left;
			lblCCV.MarginProperty.Bottom = separacionCampos;
			vsCCV.AddChildren (lblCCV);

			// Espacio del texto CCV 
			MyCybenoTextInput txtCCV = MyGameObject.Instantiate<MyCybenoTextInput>();
			txtCCV.create (MyCybenoTextInput.getBackgroundPath(MyCybenoTextInput.BackgroundColor.Gray), vsCCV.ActualDimentions.x*0.95f, vsCCV.ActualDimentions.y*0.39f);
			txtCCV.FontSize = fontSize;
			txtCCV.createColiderBackground ();
			txtCCV.TapEvent 		+= delegate (MyGameObject sender, System.EventArgs e) {
				txtCCV.clearErrorState();
			};
			vsCCV.AddChildren (txtCCV);

			// VS Vencimiento
			vsCCV = MyGameObject.Instantiate<VerticalStack> ();
			vsCCV.ActualDimentions = new Vector3(defaultDimentions.x * 0.6f, defaultDimentions.y);
			vsCCV.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			vsCCV.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			hs.AddChildren (vsCCV);

			lblCCV = MyGameObject.Instantiate<CybenoWhiteFormLabel> ();
			string fechaVencimiento = ctr.getEtiqueta ("etiquetaFechaVencimiento").valor;
			lblCCV.create (fechaVencimiento, fontSize);
			lblCCV.FontColor = labelColor;
			lblCCV.AligmentMode = CCText.AlignmentMode.Left;
			// The expiry caption is indented by 5% of its column so it lines up with the dropdowns
			// under it.
			lblCCV.MarginProperty.Left = vsCCV.ActualDimentions.x*0.05f;
			lblCCV.MarginProperty.Bottom = separacionCampos;
			vsCCV.AddChildren (lblCCV);

			hs = MyGameObject.Instantiate<HorizontalStack> ();
			hs.ActualDimentions = new Vector3 (vsCCV.ActualDimentions.x, defaultDimentions.y*0.5f);
			hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			hs.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
			vsCCV.AddChildren (hs);

			Dictionary<string, string> meses = new Dictionary<string, string>();
			List<BaseDropDown.DropDownOption> opcionesMeses = new List<BaseDropDown.DropDownOption>();
			// Month options have keys "01" to "12" and values "1" to "12". The zero-padded key is
			// what goes into the expiry string and what the date validator parses.
			for (int i = 1; i <= 12; i++){
				meses.Add(i.ToString("00"), i.ToString());
			}

			foreach (KeyValuePair<string, string> entry in meses)
			{
				opcionesMeses.Add(new BaseDropDown.DropDownOption(entry.Key, entry.Value));
			}

			etiquetaLabel = new EtiquetasModel(CodPantalla.contratacionDTH, "mesVencimiento").valor;

			txtMes = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(
				opcionesMeses,
				null,
				etiquetaLabel,
				BaseDropDown.ButtonConfiguration.SmallBorderWhite);
			txtMes.fontSize = fontSize;
			txtMes.labelColor = MyColors.blueInput;
			txtMes.textAlignment = CCText.AlignmentMode.Left;

			hs.AddChildren(txtMes);

			lblCCV = MyGameObject.Instantiate<CybenoWhiteFormLabel> ();
			etiquetaLabel = ctr.getEtiqueta ("separadorFecha").valor;
			// The separator between month and year uses a 1.7 times larger font.
			lblCCV.create (etiquetaLabel, fontSize*1.7f);
			lblCCV.FontColor = labelColor;
			lblCCV.AligmentMode = CCText.AlignmentMode.Left;
			lblCCV.MarginProperty.Bottom = separacionCampos;
			hs.AddChildren (lblCCV);

			Dictionary<string, string> anios = new Dictionary<string, string>();
			List<BaseDropDown.DropDownOption> opcionesAnios = new List<BaseDropDown.DropDownOption>();
			// Ten year options start at the current year. The key is the last two digits,
			// zero-padded, and the value is the full year. A year whose last two digits are 07
			// gives key "07", and a century rollover gives key "00" for the next year.
			for (int i = 0; i < 10; i++){
				anios.Add(((i+DateTime.Now.Year)%100).ToString("00"), (i+DateTime.Now.Year).ToString());
			}

			foreach (KeyValuePair<string, string> entry in anios)
			{
				opcionesAnios.Add(new BaseDropDown.DropDownOption(entry.Key, entry.Value));
			}

			etiquetaLabel = new EtiquetasModel(CodPantalla.contratacionDTH, "anioVencimiento").valor;

			txtYear = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(
				opcionesAnios,
				null,
				etiquetaLabel,
				BaseDropDown.ButtonConfiguration.SmallBorderWhite);
			txtYear.fontSize = fontSize;
			txtYear.labelColor = MyColors.blueInput;
			txtYear.textAlignment = CCText.AlignmentMode.Left;

			hs.AddChildren(txtYear);

			HorizontalStack hsPrecio = MyGameObject.Instantiate<HorizontalStack> ();
			hsPrecio.ActualDimentions = new Vector3 (vsCCV.ActualDimentions.x, defaultDimentions.y*0.5f);
			hsPrecio.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			hsPrecio.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
			menu.Add (hsPrecio);

			CybenoWhiteFormLabel lblPrecio = MyGameObject.Instantiate<CybenoWhiteFormLabel> ();
			// Currency prefix comes from the selected package and falls back to an empty string
			// when the package or its currency is null.
			string moneda = FormsDataRegistroDTH.getInstance ().paqueteRootObject != null && FormsDataRegistroDTH.getInstance ().paqueteRootObject.moneda != null ? FormsDataRegistroDTH.getInstance ().paqueteRootObject.moneda : string.Empty;
			// The amount is shown with two decimals in the current culture: currency "$" and monto
			// 25 give "$25.00" in place of "@valor".
			string texto = ctr.getEtiqueta ("montoADebitar").valor.Replace ("@valor", string.Format ("{0}{1}", moneda, monto.ToString ("0.00")));
			// The price label takes 56% of the standard width, and the process button is placed
			// beside it in the same row.
			lblPrecio.create (texto, defaultDimentions.x * 0.56f, 0f, 0f);
			lblPrecio.FontSize = fontSize;
			lblPrecio.FontColor = labelColor;
			lblPrecio.AligmentMode = CCText.AlignmentMode.Left;
			lblPrecio.MarginProperty.Bottom = separacionCampos;
			hsPrecio.AddChildren (lblPrecio);

			// Configuracion del formulario
			Form 	f = new Form ();
			// The installment choice is required only when at least one radio button was created.
			if (opt != null)
				f.addValidator (opt, new RequiredValidator (ctr.getEtiqueta ("errorSeleccionMesesFinanciamiento").valor));
			f.addValidator (txtCCV,                 	new RequiredValidator(ctr.getEtiqueta ("errorSeleccionCvv").valor));
			f.addValidator (txtSeleccionEstablecimientoFinanciero,	new RequiredValidator(ctr.getEtiqueta ("errorSeleccionEstablecimiento").valor));
			f.addValidator (txtMes,                 new RequiredValidator(ctr.getEtiqueta ("errorSeleccionMesVencimiento").valor));
			// The card number gets two validators, one for emptiness and one for numeric content.
			f.addValidator (txtNumeroTarjeta,    	new RequiredValidator(ctr.getEtiqueta ("errorSeleccionTarjetaVacia").valor));
			f.addValidator (txtNumeroTarjeta,    	new NumberValidator(ctr.getEtiqueta ("errorSeleccionTarjetaValida").valor));
			f.addValidator (txtYear,                new RequiredValidator(ctr.getEtiqueta ("errorSeleccionAnioVencimiento").valor));
			// Rejects an expiry in the past or in the current month. The year is compared through
			// its full value and the month through its parsed key. If the current month is 5 and
			// the current year is chosen, key "05" fails and "06" passes. A missing selection
			// makes the parse or comparison throw, and the catch turns that into a failure too.
			f.addValidator (txtYear,                new CustomValidator(delegate() {
				try{
					string year = txtYear.ChosenValue;
					if(year.Equals(DateTime.Now.Year.ToString()) && int.Parse(txtMes.chosenKey) <= DateTime.Now.Month)
						return false;
					return true;
				}catch(Exception){
					return false;
				}
			}, "errorSeleccionFechaNoValida"));

			string procesar = ctr.getEtiqueta ("botonProcesarPagoFinanciado").valor;
			MyColorButton btnLogin = MyGameObject.Instantiate<MyColorButton>();
			btnLogin.create(procesar, MyColorButton.ButtonColor.Green, 0.42f);
			btnLogin.createColiderBackground();
			btnLogin.TapEvent += delegate(MyGameObject sender, EventArgs e)
			{
				// On an invalid form, only the first error message is shown and nothing is sent.
				if (!f.isValid ()) {
					// Se muestra el  mensaje
					MyMessageBox.Notification (f.getFirstErrorMessage (), "Aceptar", "Cybeno");
					return;
				}
		 		if (buttonCallback != null) {
					buttonCallback ();
				} else {
					// The expiry is sent as month key followed by the two-digit year key, so month
					// "03" and year key "29" give "0329".
					procesarCredix (
						txtNumeroTarjeta.Text,
						txtCCV.Text,
						string.Format ("{0}{1}", txtMes.chosenKey, txtYear.chosenKey)
					);
				}
			};
			hsPrecio.AddChildren (btnLogin);

			// Correccion centro pagina
			correctCenter (false);

			return this;
		}
		#endregion
		#region Network
		/// <summary>
		/// Builds and sends the financing charge. A logged-in user is identified by the session
		/// pilot number and token, and a guest by the contact number from registration with an
		/// empty token. The installment count comes from the selected radio button, or "0" when
		/// there is none or nothing is selected. When the response arrives, verificarCredix runs.
		/// </summary>
		private void procesarCredix(string numTarjeta, string numCVV, string fechaVencimiento){
			FormsDataRegistroDTH reg = FormsDataRegistroDTH.getInstance ();

			RequestCredixDTH.RequestRootObject rootObject = new RequestCredixDTH.RequestRootObject ();

			rootObject.codPais = Session.codPais.ToString();

			if (Session.logueado) {
				rootObject.numTelefono = Session.numeroPiloto;
				rootObject.token = Session.token;
			} else {
				rootObject.numTelefono = reg.cuentaNumeroContacto;
				rootObject.token = string.Empty;
			}

			rootObject.version = Session.versionApps;
			rootObject.canal = "ELREVAN";
			rootObject.numTarjeta = numTarjeta;
			rootObject.numCVV = numCVV;
			rootObject.fechaVencimiento = fechaVencimiento;
			// Invariant culture keeps a dot as the decimal separator in the JSON, whatever the
			// device locale.
			rootObject.importeTotal = monto.ToString(System.Globalization.CultureInfo.InvariantCulture);
			rootObject.numCuotas = opt != null && opt.getSelectedSibling() != null ? opt.getSelectedSibling().key : "0";

			try{
				// Creating the request object sends it; the completion lambda runs once the
				// response has been parsed into requestCredix.rootObject.
				requestCredix = new RequestCredixDTH
					(
						Urls.getUrlCredixDTH(), 
						() => verificarCredix(), 
						LitJson.JsonMapper.ToJson(rootObject),
						new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoCredix").valor
					);

			}catch(Exception){
			}
		}

		/// <summary>
		/// Continues only when the financing response has codResultado "0". Any other code, a
		/// missing message or a null response leads to the financing error notification, the null
		/// case through the catch.
		/// </summary>
		void verificarCredix(){
			RequestCredixDTH.RootObject rv = requestCredix.rootObject as RequestCredixDTH.RootObject;
			try{
				if (rv.mensaje != null 
					&& rv.mensaje.codResultado != null 
					&& rv.mensaje.codResultado.Equals ("0")) {
					// Si el usuario no esta logueado debemos registrarlo

					if (!Session.logueado) {
						// Se comprueba si el usuario ya fue creado o si ya fue
						// determinado que este es un reingreso
						if (FormsDataRegistroDTH.getInstance ().usuarioCreado ||
							FormsDataRegistroDTH.getInstance ().esReingreso) {
							// A guest whose account already exists or who was marked as returning
							// goes straight to the sale, so a repeated attempt does not create the
							// account twice.
							procesarVenta ();
						} else {
							FormsDataRegistroDTH reg = FormsDataRegistroDTH.getInstance ();

							// Registers the guest with the data entered during signup. Only a
							// response with cod_error 0 marks the account as created and moves on
							// to the sale; otherwise the callback does nothing further.
							requestUsuario = new RequestCrearUsuario
							(
								Urls.getUrlRegistroUsuario(reg.cuentaCorreo, reg.cuentaNombre, reg.cuentaApellido, reg.cuentaPass, "%20", Session.codPais.ToString(), "DTH").ToString(), 
								delegate() {
									RequestCrearUsuario.RootObject rve = requestUsuario.rootObject as RequestCrearUsuario.RootObject;
									if (rve != null && rve.cod_error == 0) {
										FormsDataRegistroDTH.getInstance ().usuarioCreado = true;
										procesarVenta ();
									}
								}, new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoRegistrarUsuario").valor, false
							);
						}
					} else {
						procesarVenta ();
					}
				} else {
					MyMessageBox.Notification (new EtiquetasModel(CodPantalla.contratacionDTH, "errorCredix").valor, "Aceptar", "Cybeno");
				}
			}catch(Exception){
				MyMessageBox.Notification (new EtiquetasModel(CodPantalla.contratacionDTH, "errorCredix").valor, "Aceptar", "Cybeno");
	 		}
		}

		/// <summary>
		/// Builds the sale request from the registration singleton and Session, with guest values
		/// replacing session ones when nobody is logged in, and posts it. verificarVenta handles
		/// the reply. It needs requestCredix to hold the financing response and
		/// reg.paqueteRootObject to be set.
		/// </summary>
		void procesarVenta(){
			FormsDataRegistroDTH reg = FormsDataRegistroDTH.getInstance ();

			RequestVentaContadoDTH.PostRootObject requestVentaPost = new RequestVentaContadoDTH.PostRootObject ();


			requestVentaPost.codPais = Session.codPais.ToString();
			// Unlike the financing call, the sale uses the session phone for logged-in users.
			requestVentaPost.numTelefono = Session.logueado ? Session.telefono : reg.cuentaNumeroContacto;
			requestVentaPost.version = MyHelpers.versionApp;
			requestVentaPost.token = Session.logueado ? Session.token : null;
			requestVentaPost.canal = "ELREVAN";

			try{
				// Links the sale to the financing payment reference. If the financing response is
				// missing, the exception is swallowed and the field keeps its default.
				requestVentaPost.refPagoFinanciado = (requestCredix.rootObject as RequestCredixDTH.RootObject).numReferenciaPago;
			}catch(Exception){
				
			}
			// Installation address fields reuse the same names as the billing ones.
			requestVentaPost.desc_region =  reg.direccionNombreProvincia;
			requestVentaPost.desc_provincia =  reg.direccionNombreCanton;
			requestVentaPost.desc_ciudad =  reg.direccionNombreDistrito;
			requestVentaPost.desc_comuna =  reg.direccionNombreComuna;
			requestVentaPost.desc_region_inst =  reg.direccionNombreProvincia;
			requestVentaPost.desc_provincia_inst =  reg.direccionNombreCanton;
			requestVentaPost.desc_ciudad_inst =  reg.direccionNombreDistrito;
			requestVentaPost.desc_comuna_inst =  reg.direccionNombreComuna;
			requestVentaPost.tipoCobro =  "D"; // D // C | Depende de si el cobro se ralizo contra una tarjeta de debito o credito (D o C)

			// Generacion del objeto venta

			RequestVentaContadoDTH.Venta venta = new RequestVentaContadoDTH.Venta ();
			venta.apellido1 = Session.logueado ? Session.apellido : reg.cuentaApellido;
			venta.ciudad = reg.direccionDistrito;
			venta.ciudadI = reg.direccionDistrito;
			venta.codCuenta = Session.logueado ? Session.codCuenta : "0";
			// Same installment fallback as in procesarCredix: "0" when no radio button is
			// selected.
			venta.codCuota = opt != null && opt.getSelectedSibling() != null ? opt.getSelectedSibling().key : "0";
			venta.codDireccion = 0;
			venta.codIdent = reg.cuentaTipoDocumento;
			venta.codModPago = 7;
			venta.codVendealer = 0;
			venta.codigoTipoCuenta = "R";
			venta.comentario = string.Empty;
			venta.comuna = reg.direccionComuna;
			venta.comunaI = reg.direccionComuna;
			venta.contrato = reg.codigoContrato;
			venta.correo = Session.logueado ? Session.email : reg.cuentaCorreo;
			venta.dirFact = reg.direccionDireccionExacta;
			venta.dirInst = reg.direccionDireccionExacta;
			venta.instalacionId = string.Empty;
			venta.nomResponsable = string.Empty;
			venta.nombre = Session.logueado ? Session.nombre : reg.cuentaNombre;
			venta.numFijo = 0;
			venta.numIdent = reg.cuentaNumeroDocumento;
			venta.numIdentTrib = string.Empty;
			venta.numMovil = Session.logueado ? Session.telefono : reg.cuentaNumeroContacto;
			venta.numOtro = 0;
			venta.provincia = reg.direccionCanton;
			venta.provinciaI = reg.direccionCanton;
			venta.region = reg.direccionProvincia;
			venta.regionI = reg.direccionProvincia;
			venta.telCybeno = reg.cuentaNumeroCybeno;
			venta.tipoCliente = Session.logueado ? "M" : "N";
			venta.tipoLinea = string.Empty;
			venta.usrRegistro = Session.logueado ? Session.email : reg.cuentaCorreo;
			venta.ventaId = string.Empty;
			requestVentaPost.venta = venta;

			// Generacion del paquete
			List<RequestVentaContadoDTH.Paquete> paquetes = new List<RequestVentaContadoDTH.Paquete> ();
			RequestVentaContadoDTH.Paquete paquete = new RequestVentaContadoDTH.Paquete();
			// Exactly one package, the one chosen during registration, goes into the sale.
			paquete.codPaquete = reg.paqueteRootObject.cod_paquete;
			paquete.tipoPaquete = reg.paqueteRootObject.tipo_paquete;
			paquete.precioPaquete = reg.paqueteRootObject.precio_paquete;
			paquetes.Add(paquete);
			requestVentaPost.paquetes = paquetes;

			// Generacion de los decodificadores
			List<RequestVentaContadoDTH.Deco> decos = new List<RequestVentaContadoDTH.Deco> ();

			RequestVentaContadoDTH.Deco deco1 = new RequestVentaContadoDTH.Deco ();
			// Without a main decoder the decos list stays empty.
			if (reg.decodificador != null) {
				deco1.codArticulo = reg.decodificador.cod_articulo.ToString ();
				deco1.codMoneda = reg.decodificador.cod_moneda;
				deco1.codPlanTarif = reg.decodificador.cod_plan_tarif;
				// Prices are formatted with no decimals, so a price of 12.6 becomes "13".
				deco1.impTarifa = reg.decodificador.precio.ToString("0");
				deco1.tipoDeco = reg.decodificador.tipo_deco;
				deco1.tipoEquipo = reg.decodificador.tipo_equipo;
				deco1.usuario = reg.decodificador.usuario;
				decos.Add(deco1);

				int decoHibrido = reg.decoHibrido;
				int decoSimple = reg.decoSimple;
			
				// For each hybrid decoder requested, a copy of the first catalogue entry with
				// equipment type "A" and decoder type "H" is added. If no such entry exists, none
				// are added.
				if (decoHibrido > 0) {
				
					RequestObtenerDecos.Deco decoSelected = null;
					for (int i = 0; i < reg.decodificadores.Length; i++) {
						if (reg.decodificadores [i].tipo_equipo.Equals ("A") && reg.decodificadores [i].tipo_deco.Equals ("H")) {
							decoSelected = reg.decodificadores [i];
							break;
						}
					}

					if (decoSelected != null) {
						for (int i = 0 ; i < decoHibrido ; i ++){

							RequestVentaContadoDTH.Deco deco2 = new RequestVentaContadoDTH.Deco ();
							deco2.codArticulo = decoSelected.cod_articulo.ToString();
							deco2.codMoneda = decoSelected.cod_moneda;
							deco2.codPlanTarif = decoSelected.cod_plan_tarif;
							deco2.impTarifa = decoSelected.precio.ToString("0");
							deco2.tipoDeco = decoSelected.tipo_deco;
							deco2.tipoEquipo = decoSelected.tipo_equipo;
							deco2.usuario = decoSelected.usuario;
							decos.Add(deco2);
						}	
					}
				}

				// Simple decoders, type "Z", are added the same way, but only when the catalogue
				// has at least two entries. Main decoder, 2 hybrids and 1 simple give 4 list
				// entries.
				if (decoSimple > 0 && reg.decodificadores != null && reg.decodificadores.Length >= 2) {

					RequestObtenerDecos.Deco decoSelected = null;
					for (int i = 0; i < reg.decodificadores.Length; i++) {
						if (reg.decodificadores [i].tipo_equipo.Equals ("A") && reg.decodificadores [i].tipo_deco.Equals ("Z")) {
							decoSelected = reg.decodificadores [i];
							break;
						}
					}

					if (decoSelected != null) {
						for (int i = 0 ; i < decoSimple ; i ++){

							RequestVentaContadoDTH.Deco deco3 = new RequestVentaContadoDTH.Deco ();
							deco3.codArticulo = decoSelected.cod_articulo.ToString();
							deco3.codMoneda = decoSelected.cod_moneda;
							deco3.codPlanTarif = decoSelected.cod_plan_tarif;
							deco3.impTarifa = decoSelected.precio.ToString("0");
							deco3.tipoDeco = decoSelected.tipo_deco;
							deco3.tipoEquipo = decoSelected.tipo_equipo;
							deco3.usuario = decoSelected.usuario;
							decos.Add(deco3);
						}	
					}
				}
			}

			requestVentaPost.decos = decos;

			double montoEquipoContado = 0;

			foreach (var item in decos) {
				try{
					montoEquipoContado	+= Convert.ToDouble(item.impTarifa);
				}catch(Exception){}
			}
			requestVentaPost.montoEquipoContado = string.Empty;


			// Generacion del objeto de pago

			RequestVentaContadoDTH.Pago pago = new RequestVentaContadoDTH.Pago ();
			pago.codCliente		= Session.logueado ? Session.codCliente : "0";
			pago.correo			= Session.logueado ? Session.email : reg.cuentaCorreo;
			pago.desToken 		= reg.tarjetaDesToken;
			// The charge date is today's UTC date as day/month/four-digit year.
			pago.fechaCobro 	= DateTime.UtcNow.Date.ToString("dd/MM/yyyy");
			pago.fechaVencimiento = reg.tarjetaFechaVencimiento;
			pago.marcaTarjeta 	= reg.tarjetaTipo;
			// The charged total is formatted with no decimals, rounding to the nearest unit.
			pago.montoCobro		= reg.getTotalCompra().ToString("0");
			pago.numeroTarjeta 	= reg.tarjetaNumero;
			pago.pais 			= Session.codPais.ToString();
			pago.tipoCLiente	= "DTH";
			pago.token = reg.tarjetaToken;
			pago.usuario		= Session.logueado ? Session.email : reg.cuentaCorreo;



			requestVentaPost.pago = pago; 

			// Cleared before the new request is built, so verificarVenta reads only this sale's
			// response.
			requestVenta = null;
			string json = LitJson.JsonMapper.ToJson(requestVentaPost);
			requestVenta = new RequestVentaContadoDTH
				(
					Urls.getUrlVentaDTH(),
					() => verificarVenta(),
					json,
					new EtiquetasModel(CodPantalla.contratacionDTH, "generandoVenta").valor
				);
		}

		/// <summary>
		/// On codResultado "0", the server's description is shown. When it is dismissed, a
		/// logged-in user returns to the page index stored in Bootstrap, and a guest is sent to the
		/// login page. Both only happen if back navigation is possible. The message box is then
		/// destroyed either way. Other codes, or a null response through the catch, show the sale
		/// error text.
		/// </summary>
		void verificarVenta(){
			RequestVentaContadoDTH.RootObject rv = requestVenta.rootObject as RequestVentaContadoDTH.RootObject;
			try{
				if (rv.mensaje != null 
					&& rv.mensaje.codResultado != null 
					&& rv.mensaje.codResultado.Equals ("0")) {
					var msg = MyMessageBox.Notification (rv.mensaje.descripcion, "Aceptar", "Cybeno");
					msg.Callback += delegate (bool response) {
						if(Navigation.CanNavigateBack){
							if (Session.logueado) {
								if (Navigation.CanNavigateBack) {
									Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, true);
								}
							} else {
								Bootstrap.Script.showLoginPage ();
							}
						}

						msg.destroy();
					};
				} else {
					MyMessageBox.Notification (new EtiquetasModel(CodPantalla.contratacionDTH, "errorVenta").valor, "Aceptar", "Cybeno");
				}
			}catch(Exception){
				MyMessageBox.Notification (new EtiquetasModel(CodPantalla.contratacionDTH, "errorVenta").valor, "Aceptar", "Cybeno");
			}
		}



		#endregion
	}
}
