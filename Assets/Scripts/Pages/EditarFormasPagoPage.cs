/*
 * Builds a form page for adding or editing a payment card and sends the result to one of two
 * backends, chosen by the session country code. With code 507, the card number, holder, expiry and
 * CVV are typed in and posted straight to affiliate or modify endpoints. With any other code, only
 * a mask name and a card type are collected, and registration runs through a gateway page shown in
 * an embedded web view whose completion event carries a result code. create builds the controls
 * and wires the save button; regitroTarjeta runs the affiliation flow. afiliarDebitoAutomatico and
 * modificarDebitoAutomatico send follow-up automatic-debit requests once the gateway reports
 * success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Scripts;
using Scripts.DataModels;
using Scripts.Controls;
using Gui3D.Base;
using Gui3D.Controls;
using LitJson;
using Scripts.JsonModels.Operacion;
using Sharer;
using Scripts.MyLibs.MyStyle;
using Scripts.MyLibs;
using UnityEngine;

namespace Scripts.Pages
{
	/// <summary>
	/// create must run after construction. Until it does, every control field stays null, and which
	/// fields it fills depends on the country code and on edit mode.
	/// </summary>
	public class EditarFormasPagoPage : MyPage
	{
		
		/// <summary>
		/// Label source for this screen. Every getEtiqueta lookup in create and in regitroTarjeta
		/// reads from it, so create assigns it before building any label.
		/// </summary>
		protected PantallaModel p;
		protected MyCybenoTextInput nombre;
		/// <summary>
		/// numero is created only when adding a card with country code 507. titular, cvv, expiraMes
		/// and expiraAnio are created only with code 507. Any code that reads them must keep to
		/// those same conditions, as the 507 branches of the save handler and regitroTarjeta do.
		/// </summary>
		protected MyCybenoTextInput numero;
		protected MyCybenoTextInput titular;
		protected MyCybenoTextInput cvv;
		protected SingleSpriteDropDown expiraMes;
		protected SingleSpriteDropDown expiraAnio;
		/// <summary>
		/// Card-type dropdown, created only when adding a card with a country code other than 507.
		/// regitroTarjeta reads its ChosenValue on that same add path.
		/// </summary>
		protected SingleSpriteDropDown tarjeta;
		/// <summary>
		/// Collects the validators registered during create. The save button checks isValid, and
		/// when it fails the first error message is shown to the user.
		/// </summary>
		protected Form formulario;
		/// <summary>
		/// Width handed to each label box in the left column of the grid.
		/// </summary>
		protected readonly float labelWidth = 0.46f;
		bool esEdicion;
		/// <summary>
		/// Created in create only when the country code is not 507. The gateway branch of
		/// regitroTarjeta, which runs only for those codes, is the only place that uses it.
		/// </summary>
		MyWebView webView;
		/// <summary>
		/// Card data for an automatic-debit change. It is assigned immediately before each call to
		/// modificarDebitoAutomatico, which reads it.
		/// </summary>
		TarjetaTokenizadaModel tarjetaDebitoAutomatico;
		/// <summary>
		/// The currently attached completion handler is kept here so it can be detached before a
		/// new one is attached.
		/// </summary>
		EventHandler<CompletedEventArgs> webViewCompletedHandler;
		
		public EditarFormasPagoPage():base()
		{
		}
		/// <summary>
		/// Builds the whole page. infoTarjeta supplies existing values, and edicion selects edit
		/// mode. Edit mode reads infoTarjeta.estado without a null check, so callers passing
		/// edicion true need to pass a card as well.
		/// </summary>
		public void create(TarjetaTokenizadaModel infoTarjeta = null, bool edicion = false)
		{
			// The web view is parented under this page's transform, so it belongs to the page's
			// object hierarchy.
			if (Session.codPais != 507)
			{
				GameObject gmWebView = new GameObject("MyWebView");
				gmWebView.transform.parent = this.transform;
				webView = gmWebView.AddComponent<MyWebView>();
			}
			
			formulario = new Form();
			esEdicion = edicion;
			p = new PantallaModel(CodPantalla.editarFormasPago);
			// Second label set, used only for the expiry error message built further down.
			PantallaModel pg = new PantallaModel(CodPantalla.pagoFactura);
			init(p.getEtiqueta("titulo").valor);
			
			Menu menu = MyGameObject.Instantiate<Gui3D.Controls.Menu>();
			menu.ActualDimentions = ActualDimentions;

			VerticalStack vs = MyGameObject.Instantiate<VerticalStack>();
			vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			// Screens 480 pixels high or less get half the base top margin. Taller screens get 0.9
			// of it.
			if (Screen.height <= 480)
			{
				vs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST * 0.5f;
			}
			else
			{
				vs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST * 0.9f;
			}

			StaticGrid sg = MyGameObject.Instantiate<StaticGrid>();
			// Grid of 2 columns by 8 rows. Column 0 holds labels and column 1 holds inputs. Rows
			// 0–1 show read-only card info, 2 the name, 3 the number or type, 4 the holder, 5 the
			// expiry, 6 the CVV and 7 the state.
			sg.create(2, 8);
			
			// Shared left-alignment setting, applied to each label cell in column 0.
			StaticGrid.ChildrenSetting cs = new StaticGrid.ChildrenSetting();
			cs.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

			CybenoBlackTextBox tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
			tb.create(p.getEtiqueta("nombreTarjeta").valor, this.labelWidth);
			tb.FontSize = 0.08f;
			tb.AligmentMode = CCText.AlignmentMode.Left;
			tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
			tb.FontColor = MyColors.grayText;
			sg.addChildren(0, 2, tb);
			sg.addChildrenSetting(0, 2, cs);
			
			nombre = MyGameObject.Instantiate<MyCybenoTextInput>();
			nombre.create(MyCybenoTextInput.BackgroundColor.Gray);
			nombre.InputTypeProperty = TextInput.InputType.AlphaNumeric;
			nombre.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
			nombre.FontColor = MyColors.blueInput;
			// In edit mode the name field starts with the stored mask, so the user sees the
			// current value.
			if (infoTarjeta != null && !string.IsNullOrEmpty(infoTarjeta.mascara))
			{
					nombre.Text = infoTarjeta.mascara;
			}
			// The name field is required on every path, whatever the country code or mode.
			formulario.addValidator(nombre, new RequiredValidator(p.getEtiqueta("errorNombreRequerido").valor));
			sg.addChildren(1, 2, nombre);

			// Add mode shows a different row 3 by country. Code 507 shows a numeric card-number
			// input, and other codes show a card-type dropdown.
			if (!esEdicion)
			{
				if (Session.codPais == 507)
				{
					tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
					tb.create(p.getEtiqueta("numeroTarjeta").valor, this.labelWidth);
					tb.FontSize = 0.08f;
					tb.AligmentMode = CCText.AlignmentMode.Left;
					tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
					tb.FontColor = MyColors.grayText;
					sg.addChildren(0, 3, tb);
					sg.addChildrenSetting(0, 3, cs);
					numero = MyGameObject.Instantiate<MyCybenoTextInput>();
					numero.create(MyCybenoTextInput.BackgroundColor.Gray);
					numero.InputTypeProperty = TextInput.InputType.Numeric;
					numero.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
					numero.FontColor = MyColors.blueInput;
					formulario.addValidator(numero, new RequiredValidator(p.getEtiqueta("errorNumeroRequerido").valor));
					sg.addChildren(1, 3, numero);
					
					
				}
				else
				{
					tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
					tb.create(new EtiquetasModel(CodPantalla.formasPagoPage, "tipoTarjeta").valor, this.labelWidth);
					tb.FontSize = 0.08f;
					tb.AligmentMode = CCText.AlignmentMode.Left;
					tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
					tb.FontColor = MyColors.grayText;
					sg.addChildren(0, 3, tb);
					sg.addChildrenSetting(0, 3, cs);
					
					List<BaseDropDown.DropDownOption> opts = new List<BaseDropDown.DropDownOption>();
					// Options come from the card list for the session country. Each option uses
					// the card name as both key and label. When the list is not empty, its first
					// card is preselected.
					List<TarjetasModel> tarjetas = TarjetasModel.getTarjetas(Session.codPais);
					foreach (TarjetasModel tarjeta in tarjetas)
					{
						opts.Add(new SingleSpriteDropDown.DropDownOption(tarjeta.nombre, tarjeta.nombre));
					}
					tarjeta = SingleSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(opts, tarjetas.Count > 0 ? tarjetas[0].nombre : string.Empty, null, BaseSpriteDropDown.ButtonConfiguration.RegularWhite);
					tarjeta.setKey(tarjetas.Count > 0 ? tarjetas[0].nombre : string.Empty);
					tarjeta.labelColor = MyColors.blueInput;
					tarjeta.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
					sg.addChildren(1, 3, tarjeta);
				}
			}
			else if (Session.esCybenoTv == esCybenoTvState.loginDTH && Session.codPais != 507)
			{
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create("Numero de tarjeta:", labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(0, 0, tb);
				sg.addChildrenSetting(0, 0, cs);
				
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create(infoTarjeta.numeroTarjeta, labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(1, 0, tb);
				sg.addChildrenSetting(1, 0, cs);
				
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create("Tipo:", labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(0, 1, tb);
				sg.addChildrenSetting(0, 1, cs);
				
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create(infoTarjeta.tipoTarjeta, labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(1, 1, tb);
				sg.addChildrenSetting(1, 1, cs);

			}

			// Only code 507 collects the holder, expiry and CVV, because only its requests carry
			// raw card data.
			if (Session.codPais == 507)
			{
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create(p.getEtiqueta("nombreTitular").valor, this.labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(0, 4, tb);
				sg.addChildrenSetting(0, 4, cs);
				
				titular = MyGameObject.Instantiate<MyCybenoTextInput>();
				titular.create(MyCybenoTextInput.BackgroundColor.Gray);
				titular.InputTypeProperty = TextInput.InputType.AlphaNumeric;
				titular.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				titular.FontColor = MyColors.blueInput;
				if (infoTarjeta != null && !string.IsNullOrEmpty(infoTarjeta.nombreTitular))
				{
						titular.Text = infoTarjeta.nombreTitular;
				}
				formulario.addValidator(titular, new RequiredValidator(p.getEtiqueta("errorTitularRequerido").valor));
				sg.addChildren(1, 4, titular);
				
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create(p.getEtiqueta("expira").valor, this.labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(0, 5, tb);
				sg.addChildrenSetting(0, 5, cs);

				StaticGrid sgAux = MyGameObject.Instantiate<StaticGrid>();
				sgAux.create(3, 1);

				List<BaseDropDown.DropDownOption> optsExpirationDate = new List<BaseDropDown.DropDownOption>();
				// Builds two-digit month keys 01 through 12, with each key doubling as its label.
				// For example, 3 becomes "03" and 11 stays "11".
				for (int i = 1; i <= 12; i++)
				{
					if (i <= 9)
					{
						optsExpirationDate.Add(new SingleSpriteDropDown.DropDownOption("0" + i, "0" + i));
					}
					else
					{
						optsExpirationDate.Add(new SingleSpriteDropDown.DropDownOption("" + i, "" + i));
					}
				}
				// The single-space starting key matches none of the month options.
				expiraMes = SingleSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(optsExpirationDate, " ", null, BaseSpriteDropDown.ButtonConfiguration.SmallWhite);
				expiraMes.setKey(" ");
				expiraMes.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				expiraMes.labelColor = MyColors.blueInput;
				sgAux.addChildren(0, 0, expiraMes);
				formulario.addValidator(expiraMes, new RequiredValidator(p.getEtiqueta("errorExpiraMesRequerido").valor));

				// A " / " separator sits in the middle cell of the three-cell expiry grid, between
				// month and year.
				CybenoBlackTextBox barmyMBTB = MyGameObject.Instantiate<CybenoBlackTextBox>();
				barmyMBTB.create(" / ", 0.08f);
				barmyMBTB.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				barmyMBTB.MarginProperty.Left = Margins.SEPARACION_CAMPOS_FORMULARIOS * 5f;
				barmyMBTB.MarginProperty.Right = Margins.SEPARACION_CAMPOS_FORMULARIOS * 5f;
				barmyMBTB.AligmentMode = CCText.AlignmentMode.Center;
				barmyMBTB.FontColor = MyColors.grayText;
				sgAux.addChildren(1, 0, barmyMBTB);

				// The time is captured once, when the page is built. Both expiry validators below
				// compare against this captured value rather than the time of saving.
				DateTime theTime = DateTime.Now;
				int anioActual = theTime.Year;
				optsExpirationDate = new List<BaseDropDown.DropDownOption>();
				// Eleven years are offered, the current one through ten ahead. Each is shown as
				// its last two digits. For example, 2025 gives "25" and 2035 gives "35". The "20"
				// prefix the month check below adds back relies on this.
				for (int i = anioActual; i <= anioActual + 10; i++)
				{
					optsExpirationDate.Add(new SingleSpriteDropDown.DropDownOption(i.ToString().Substring(2), i.ToString().Substring(2)));
				}
				expiraAnio = SingleSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(optsExpirationDate, " ", null, BaseSpriteDropDown.ButtonConfiguration.SmallWhite);
				expiraAnio.setKey(" ");
				expiraAnio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				expiraAnio.MarginProperty.Left = Margins.SEPARACION_CAMPOS_FORMULARIOS * 1f;
				expiraAnio.labelColor = MyColors.blueInput;
				sgAux.addChildren(2, 0, expiraAnio);
				formulario.addValidator(expiraAnio, new RequiredValidator(p.getEtiqueta("errorExpiraAnioRequerido").valor));
				
				// The year field also re-runs the month check, so an expired month marks the year
				// invalid too. The message puts the current month plus one in place of @valor; a
				// page built in May shows 6.
				formulario.addValidator(expiraAnio, new CustomValidator(() => { return formulario.validateFormElement(expiraMes); }, pg.getEtiqueta("expiraMesError").valor.Replace("@valor", "" + (theTime.Month + 1))));
				// Fails only when the chosen year equals the current year and the chosen month is
				// not later than the current month. In May 2025, year "25" becomes 2025, so "05"
				// fails and "06" passes. Year "26" passes with any month.
				formulario.addValidator(expiraMes, new CustomValidator(() => { return !(theTime.Year == int.Parse("20" + expiraAnio.chosenKey) && int.Parse(expiraMes.chosenKey) <= theTime.Month); }, pg.getEtiqueta("expiraMesError").valor.Replace("@valor", "" + (theTime.Month + 1))));

				sgAux.MarginProperty.Right = 0f;
				sg.addChildren(1, 5, sgAux);
				
				tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
				tb.create(p.getEtiqueta("cvv").valor, this.labelWidth);
				tb.FontSize = 0.08f;
				tb.AligmentMode = CCText.AlignmentMode.Left;
				tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				tb.FontColor = MyColors.grayText;
				sg.addChildren(0, 6, tb);
				sg.addChildrenSetting(0, 6, cs);
				
				// The CVV field is numeric-only and required.
				cvv = MyGameObject.Instantiate<MyCybenoTextInput>();
				cvv.create(MyCybenoTextInput.BackgroundColor.Gray);
				cvv.InputTypeProperty = TextInput.InputType.Numeric;
				cvv.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				cvv.FontColor = MyColors.blueInput;
				formulario.addValidator(cvv, new RequiredValidator(p.getEtiqueta("errorCVVRequerido").valor));
				sg.addChildren(1, 6, cvv);
			}

			// The state row aligns its cells to the top-left, unlike the other rows, which use
			// only left alignment.
			StaticGrid.ChildrenSetting csEstado = new StaticGrid.ChildrenSetting();
			csEstado.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;
			csEstado.VerticalAligment = StaticGrid.ChildrenSetting.VerticalAligmentOption.Top;
			tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
			tb.create(p.getEtiqueta("estado").valor, this.labelWidth);
			tb.FontSize = 0.08f;
			tb.AligmentMode = CCText.AlignmentMode.Left;
			tb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
			tb.FontColor = MyColors.grayText;
			sg.addChildren(0, 7, tb);
			sg.addChildrenSetting(0, 7, csEstado);

			// Declared before estado's tap handler so that handler's closure sees the checkbox
			// assigned later. It stays null when the session's TV state is noCybenoTv.
			MyCheckButton checkDA = null;
			MyCheckButton estado = MyGameObject.Instantiate<MyCheckButton>();
			estado.createSlider(0.18f);
			// State toggles only while the automatic-debit box is absent or unticked. A card
			// marked for automatic debit therefore cannot be switched off here.
			estado.TapEvent += new MyGameObject.TapEventHandler(delegate (MyGameObject sender, EventArgs e) {
				if (checkDA == null || (checkDA != null && !checkDA.IsChecked))
				{
					estado.IsChecked = !estado.IsChecked;
				}
			});
			// The state defaults to active. In edit mode it follows the stored state, compared
			// case-insensitively with "ACTIVA".
			estado.IsChecked = true;
			if (esEdicion){
				estado.IsChecked = infoTarjeta.estado.ToUpperInvariant().Equals("ACTIVA");
			}
			estado.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
			sg.addChildren(1, 7, estado);
			sg.addChildrenSetting(1, 7, csEstado);
			vs.AddChildren(sg);

			StaticGrid sgDA = MyGameObject.Instantiate<StaticGrid>();
			sgDA.create(2, 1);

			CybenoBlackTextBox mBTB = MyGameObject.Instantiate<CybenoBlackTextBox>();
			mBTB.create(p.getEtiqueta("debitoautomaticofactura").valor, 0.8f);
			mBTB.FontSize = 0.08f;
			mBTB.AligmentMode = CCText.AlignmentMode.Left;
			mBTB.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
			mBTB.MarginProperty.Right = Margins.MARGIN_RIGHT * 0.55f;
			mBTB.FontColor = MyColors.grayText;
			sgDA.addChildren(0, 0, mBTB);
			sgDA.addChildrenSetting(0, 0, csEstado);

			MyCheckButton debitoautomatico = MyGameObject.Instantiate<MyCheckButton>();
			// For code 507, an explanatory text is added at the full width of the stack.
			if(Session.codPais == 507){
				CybenoBlackTextBox textoPolitica = MyGameObject.Instantiate<CybenoBlackTextBox>();
				textoPolitica.create(p.getEtiqueta("codigoVerificacion").valor, vs.ActualDimentions.x);
				textoPolitica.FontColor = MyColors.grayText;
				textoPolitica.MarginProperty.Left = 0.08f;
				textoPolitica.FontSize = 0.06f;
				vs.AddChildren(textoPolitica);
			}
			// The automatic-debit checkbox appears only when the session's TV state is not
			// noCybenoTv.
			if (Session.esCybenoTv != esCybenoTvState.noCybenoTv)
			{
				HorizontalStack hsDA = MyGameObject.Instantiate<HorizontalStack>();
				checkDA = MyGameObject.Instantiate<MyCheckButton>();
				checkDA.create();
				// When editing a card already on automatic debit, the box shows ticked and gets no
				// tap handler, so it cannot be unticked here. In every other case, a tap toggles
				// the box only while the state is active. Together with estado's handler, this
				// keeps an inactive card off automatic debit.
				if (esEdicion && infoTarjeta != null)
				{
					checkDA.IsChecked = infoTarjeta.esDebitoAutomatico;
					if (!infoTarjeta.esDebitoAutomatico)
					{
						checkDA.createColiderBackground();
						checkDA.TapEvent += new MyGameObject.TapEventHandler(delegate (MyGameObject sender, EventArgs e) {
							if (estado.IsChecked)
							{
								checkDA.IsChecked = !checkDA.IsChecked;
							}
						});
					}
				}
				else
				{
					checkDA.IsChecked = false;
					checkDA.createColiderBackground();
					checkDA.TapEvent += new MyGameObject.TapEventHandler(delegate (MyGameObject sender, EventArgs e) {
						if (estado.IsChecked)
						{
							checkDA.IsChecked = !checkDA.IsChecked;
						}
					});
				}
				checkDA.MarginProperty.Right = 0.02f;
				hsDA.AddChildren(checkDA);

				mBTB = MyGameObject.Instantiate<CybenoBlackTextBox>();
			
				mBTB.create(new EtiquetasModel(CodPantalla.contratacionDTH, "usoParaDebitoAutomatico").valor, ActualDimentions.x * 0.7f);
				mBTB.FontSize = 0.06f;
			
				hsDA.AddChildren(mBTB);

				hsDA.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2 + 0.03f;
				vs.AddChildren(hsDA);
			}
			
			MyColorButton fb = MyGameObject.Instantiate<MyColorButton>();
			fb.create(p.getEtiqueta("botonGuardar").valor, MyColorButton.ButtonColor.Green, 0.74f);
			fb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
			fb.TapEvent += new MyGameObject.TapEventHandler(delegate (MyGameObject sender, EventArgs e) {
				// Nothing is sent unless every registered validator passes.
				if(formulario.isValid()){
					if(esEdicion && infoTarjeta != null){
						// Editing with code 507 posts the modification directly. It sends the new
						// holder, expiry, CVV, mask and state along with the card's stored token,
						// then navigates back on completion.
						if(Session.codPais == 507){
							string url = Scripts.MyLibs.Urls.getUrlModificarTarjeta();
							var datos = new Scripts.JsonModels.Operacion.RequestModificarTarjeta.PostRootObject();
							datos.numTelefono = Session.telefono;
							datos.codArea = Session.codPais.ToString();
							datos.correoElectronico = Session.email;
							datos.canal = "ELREVAN";
							datos.version = Session.versionApps;
							datos.token = Session.token;
							datos.tarjetaCredito = new Scripts.JsonModels.Operacion.RequestModificarTarjeta.TarjetaCredito{
								nombreTitular = titular.Text,
								mesExpira = expiraMes.chosenKey,
								anoExpira = expiraAnio.chosenKey,
								cvv = cvv.Text,
								estado = estado.IsChecked ? "Activa" : "Inactiva",
								mascaraTarjeta = nombre.Text,
								tokenTarjeta = infoTarjeta.token
							};
							string req = JsonMapper.ToJson(datos);
							Scripts.JsonModels.Operacion.RequestModificarTarjeta request = null;
							request = new Scripts.JsonModels.Operacion.RequestModificarTarjeta(url, delegate() {
									Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
							}, req, p.getEtiqueta("mensajeCargando").valor);
						}else{
							// Editing with other codes first posts the PGP-shaped change, with the
							// state in upper case. It then reruns the gateway flow through
							// regitroTarjeta in edit mode. The callback given there runs after
							// gateway success: it starts an automatic-debit change for a DTH login
							// with the box ticked, and otherwise navigates back.
							string urlmod = Urls.getUrlModificarTarjetaPGP();
							var datosmod = new Scripts.JsonModels.Operacion.RequestParametrosPGP.ModificarTarjetaRootObject();
							datosmod.canal = "ELREVAN";
							datosmod.codArea = Session.codPais.ToString();
							datosmod.correoElectronico = Session.email;
							datosmod.numTelefono = Session.telefono;
							datosmod.tarjeta = new Scripts.JsonModels.Operacion.RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada{
								tcppusuariotokenid = infoTarjeta.tcppusuariotokenid,
								cod_area = Session.codPais,
								usuario = Session.email,
								destoken = nombre.Text,
								num_tarjeta = infoTarjeta.numeroTarjeta,
								emisor = infoTarjeta.tipoTarjeta,
								token = infoTarjeta.token,
								estado = estado.IsChecked ? "ACTIVA" : "INACTIVA"
							};
							datosmod.token = Session.token;
							datosmod.version = Session.versionApps;
							
							string reqMod = JsonMapper.ToJson(datosmod);
							Scripts.JsonModels.Operacion.RequestModificarTarjeta requestMod = null;
							requestMod = new Scripts.JsonModels.Operacion.RequestModificarTarjeta(urlmod, delegate() {
								regitroTarjeta(estado, infoTarjeta, checkDA, delegate() {
									if(Session.esCybenoTv == esCybenoTvState.loginDTH && checkDA != null && checkDA.IsChecked) 
									{
										// The mask comes from the name field as edited. Every
										// other value comes from the stored card.
										tarjetaDebitoAutomatico = new TarjetaTokenizadaModel{
											mascara = nombre.Text,
											fechaVencimiento = infoTarjeta.fechaVencimiento,
											tipoTarjeta = infoTarjeta.tipoTarjeta,
											numeroTarjeta = infoTarjeta.numeroTarjeta,
											token = infoTarjeta.token
										};
										modificarDebitoAutomatico();
									}
									else
									{
										Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
									}
								}, false, true, infoTarjeta.tipoTarjeta);
							}, reqMod, p.getEtiqueta("mensajeCargando").valor);
						}
						
					}else{
						// Adding passes a null callback, so regitroTarjeta's own post-success path
						// decides what happens next.
						regitroTarjeta(estado, infoTarjeta, checkDA, null, debitoautomatico.IsChecked, false, null);
					}

				}
				else{
					MyMessageBox msn = MyMessageBox.Notification(formulario.getFirstErrorMessage(), "Aceptar", "Cybeno");
				}

			});

			// Holds the save button and a lock icon. After the button is created, both containers
			// are sized to the menu width and the button height.
			EmptySpace es = MyGameObject.Instantiate<EmptySpace>();
			es.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Center;
			es.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Center;
			es.AddChildren(fb);

			EmptySpace es2 = MyGameObject.Instantiate<EmptySpace>();
			es2.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Left;
			es2.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Bottom;
			EmptySpace esCandado = MyGameObject.Instantiate<EmptySpace>();
			esCandado.ActualDimentions = new Vector3(0.12f, 0.12f);
			// The lock icon is aligned bottom-left inside its own container.
			esCandado.setBackground("Textures/ElrevanTextures/Icons/iconCandado", true);
			es2.AddChildren(esCandado);
			es2.MarginProperty.Left = 0.1f;
			es2.MarginProperty.Top = 0.06f;
			es.AddChildren(es2);

			es.AddChildren(fb);
			es.MarginProperty.Top = 0.08f;
			
			es2.ActualDimentions = new Vector3(menu.ActualDimentions.x, fb.ActualDimentions.y, 0.01f);
			es.ActualDimentions = new Vector3(menu.ActualDimentions.x, fb.ActualDimentions.y, 0.01f);
			
			vs.AddChildren(es);
			
			// Centering runs after every child has been added to the stack, so it sees the final
			// layout.
			vs.correctCenter();
			
			menu.Add(vs);
			menu.refresh();
			
			this.AddChildren(menu);
			this.correctCenter(false);
		}

		/// <summary>
		/// Reads tarjetaDebitoAutomatico, so it must be assigned first. It posts a DTH
		/// automatic-debit change carrying a fixed amount string, the client type and today's
		/// charge date, then navigates back on completion.
		/// </summary>
		void modificarDebitoAutomatico()
		{
			var consult = new RequestModificarDebitoAutomaticoDTH.PostRootObject();
			consult.codPais = Session.codPais.ToString();
			consult.numTelefono = Session.telefono;
			consult.version = Session.versionApps;
			consult.token = Session.token;
			consult.canal = "ELREVAN";
			var pagos = new RequestModificarDebitoAutomaticoDTH.Pago();
			consult.pago = pagos;
			pagos.codCliente = Session.codCliente;
			pagos.correo = Session.email;
			pagos.desToken = tarjetaDebitoAutomatico.mascara;
			// The UTC date is formatted day first; for example, 5 March 2025 becomes "05/03/2025".
			pagos.fechaCobro = DateTime.UtcNow.Date.ToString("dd/MM/yyyy");
			pagos.fechaVencimiento = tarjetaDebitoAutomatico.fechaVencimiento;
			pagos.marcaTarjeta = tarjetaDebitoAutomatico.tipoTarjeta;
			pagos.montoCobro = "1000";
			pagos.numeroTarjeta = tarjetaDebitoAutomatico.numeroTarjeta;
			pagos.tipoCLiente = "DTH";
			pagos.token = tarjetaDebitoAutomatico.token;
			pagos.usuario = Session.email;

			new RequestModificarDebitoAutomaticoDTH(Urls.getUrlModificarDebitoAutomaticoDTH(), delegate() {
				Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
			}, JsonMapper.ToJson(consult), new EtiquetasModel(CodPantalla.contratacionDTH, "cambiandoDebitoAutomatico").valor);
		}

		/// <summary>
		/// Does nothing when afiliar is false. Otherwise it posts to a URL built from idLogTrans.
		/// It shows a fixed success text for code "0" and the server's description for other codes.
		/// It shows nothing when no message came back, and it never navigates.
		/// </summary>
		void afiliarDebitoAutomatico(bool afiliar, string idLogTrans)
		{
			if(afiliar){
				RequestDebitoAutomaticoPGP requestDA = null;
				requestDA = new RequestDebitoAutomaticoPGP(Urls.getUrlAfiliarDebitoAutomaticoPGP(idLogTrans), delegate() {
					var rootObj = (Scripts.JsonModels.Operacion.RequestDebitoAutomaticoPGP.RootObject) requestDA.rootObject;
					if(rootObj.mensaje != null){
						string msg;
						if(rootObj.mensaje.codResultado.Equals("0")){
							msg = "Afiliacion de Debito Automatico exitoso.";
						}else{
							msg = rootObj.mensaje.descripcion;
						}
						MyMessageBox msn = MyMessageBox.Notification(msg, "Aceptar", "Cybeno");
					}
				}, "cargando");
			}
		}

		/// <summary>
		/// Code 507 posts the typed card data directly and ignores callback, DAischecked, isEdition
		/// and tipoTarjeta. Other codes ask for confirmation, fetch gateway parameters and open the
		/// web view. The outcome is then handled in the web view's completion handler.
		/// </summary>
		public void regitroTarjeta(MyCheckButton estado, TarjetaTokenizadaModel infoTarjeta, MyCheckButton checkDA, Action callback, bool DAischecked, bool isEdition, string tipoTarjeta){
			if(Session.codPais == 507){
				string url = Urls.getUrlAfiliarTarjeta();
				var datos = new Scripts.JsonModels.Operacion.RequestAfiliarTarjeta.PostRootObject();
				datos.numTelefono = Session.telefono;
				datos.codArea = Session.codPais.ToString();
				datos.correoElectronico = Session.email;
				datos.canal = "ELREVAN";
				datos.version = Session.versionApps;
				datos.token = Session.token;
				datos.tarjetaCredito = new Scripts.JsonModels.Operacion.RequestAfiliarTarjeta.TarjetaCredito{
					nombreTitular = titular.Text,
					numeroTarjeta = numero.Text,
					mesExpira = expiraMes.chosenKey,
					anoExpira = expiraAnio.chosenKey,
					cvv = cvv.Text,
					estado = estado.IsChecked ? "Activa" : "Inactiva",
					mascaraTarjeta = nombre.Text,
				};
				string req = JsonMapper.ToJson(datos);
				new Scripts.JsonModels.Operacion.RequestAfiliarTarjeta(url, delegate() {
						Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
				}, req, p.getEtiqueta("mensajeCargando").valor);
			}else{
				// Edit mode uses a different confirmation text and the card type passed in. Add
				// mode uses the type chosen in the dropdown.
				string mensajeConfirmacion = p.getEtiqueta("mensajeConfirmacionAfiliacion").valor;
				string tipoTarjetaElegida = null;
				if (isEdition)
				{
					mensajeConfirmacion = p.getEtiqueta("msnEnvioPasarelaModificar").valor;
					tipoTarjetaElegida = tipoTarjeta;
				}
				else
				{
					tipoTarjetaElegida = tarjeta.ChosenValue;
				}
				// A "no" answer in edit mode still shows the card-modified notice. In add mode it
				// does nothing.
				MyMessageBox.Question(mensajeConfirmacion).Callback += new MyMessageBox.CallbackEvent(delegate (bool response) {
					if (response)
					{
						string urlpgp = Urls.getUrlAgregarTarjetaPGP();
						var datospgp = new Scripts.JsonModels.Operacion.RequestParametrosPGP.AgreagarTarjetaRootObject{
							canal = "ELREVAN",
							codArea = Session.codPais.ToString(),
							desToken = nombre.Text,
							emailUsuario = Session.email,
							numTelefono = Session.telefono,
							tipoTarjeta = tipoTarjetaElegida,
							token = Session.token,
							version = Session.versionApps
						};

						string reqpgp = JsonMapper.ToJson(datospgp);
						Scripts.JsonModels.Operacion.RequestAfiliarTarjetaPGP request = null;
						request = new Scripts.JsonModels.Operacion.RequestAfiliarTarjetaPGP(urlpgp, delegate() {
							var rootObj = (Scripts.JsonModels.Operacion.RequestParametrosPGP.RootObject) request.rootObject;
							// With no parameters returned, only the result code is shown, and the
							// web view is not opened.
							if (rootObj.parametros == null)
							{
								var msn = MyMessageBox.Notification("MSJ: " + rootObj.mensaje.codResultado, "Aceptar", "Cybeno");
								return;
							}
							// Builds a key=value string joined by '&', inserting each value as
							// returned. DESTOKEN is included only when present, and the final
							// IDUSUARIO pair has no trailing '&'.
							var urlcompleta = new System.Text.StringBuilder();
							urlcompleta.AppendFormat("IDVERSION={0}&", rootObj.parametros.idVersion);
							urlcompleta.AppendFormat("IDENTIDAD={0}&", rootObj.parametros.idEntidad);
							urlcompleta.AppendFormat("IDCOMERCIO={0}&", rootObj.parametros.idComercio);
							urlcompleta.AppendFormat("IPORIGEN={0}&", rootObj.parametros.ipOrigen);
							urlcompleta.AppendFormat("IDTM={0}&", rootObj.parametros.idtm);
							urlcompleta.AppendFormat("IDPEDIDO={0}&", rootObj.parametros.idPedido);
							urlcompleta.AppendFormat("OPCTOKEN={0}&", rootObj.parametros.opcToken);
							urlcompleta.AppendFormat("CODPAIS={0}&", rootObj.parametros.codPais);
							urlcompleta.AppendFormat("IMPTRANS={0}&", rootObj.parametros.impTrans);
							urlcompleta.AppendFormat("CODMON={0}&", rootObj.parametros.codMon);
							urlcompleta.AppendFormat("TIMETRANS={0}&", rootObj.parametros.timeTrans);
							urlcompleta.AppendFormat("IDIOMA={0}&", rootObj.parametros.idioma);
							urlcompleta.AppendFormat("URLOK={0}&", rootObj.parametros.urlOK);
							urlcompleta.AppendFormat("URLKO={0}&", rootObj.parametros.urlKO);
							urlcompleta.AppendFormat("sNombreEvento={0}&", rootObj.parametros.sNombreEvento);
							urlcompleta.AppendFormat("EMAILUSUARIO={0}&", rootObj.parametros.emailUsuario);
							urlcompleta.AppendFormat("FIRMTOKEN={0}&", rootObj.parametros.firmToken);
							urlcompleta.AppendFormat("sIdWindow={0}&", rootObj.parametros.sIdWindow);
							if(rootObj.parametros.destoken != null){
								urlcompleta.AppendFormat("DESTOKEN={0}&", rootObj.parametros.destoken);
							}
							urlcompleta.AppendFormat("IDUSUARIO={0}", rootObj.parametros.idUsuario);

							// This handler is added each time the gateway is opened. The handler
							// from an earlier opening on the same page is removed first.
							if (webViewCompletedHandler != null)
							{
								webView.OnCompleted -= webViewCompletedHandler;
							}
							// Reads the returned URL from the event's Object and extracts its
							// result code. Code "0" means the gateway succeeded.
							webViewCompletedHandler = new EventHandler<CompletedEventArgs>(delegate (object webViewSender, CompletedEventArgs webViewEventArgs) {						
								if(webViewEventArgs != null && webViewEventArgs.Object != null){
									var urlCallBacked = (string)webViewEventArgs.Object;
									var codResultado = MyHelpers.getCodResultadoPGP(urlCallBacked);
									if(codResultado.Equals("0")){
										MyMessageBox msg = null;
										if(isEdition)
										{
											msg = MyMessageBox.Notification(p.getEtiqueta("tarjetaModificada").valor, "Aceptar", "Cybeno");
										}
										else
										{
											msg = MyMessageBox.Notification(p.getEtiqueta("tarjetaAfiliada").valor, "Aceptar", "Cybeno");
										}
										// Once the notice is dismissed, the caller's callback runs
										// if one was given. Otherwise automatic-debit affiliation
										// is attempted with the gateway's log id, and a DTH login
										// with the box ticked goes on to look up the new card.
										msg.Callback += new MyMessageBox.CallbackEvent(delegate (bool resp) {
											if(callback != null){
												callback();
											}else{
												afiliarDebitoAutomatico(DAischecked, rootObj.idLogTrans);
												
												if(Session.esCybenoTv == esCybenoTvState.loginDTH && checkDA != null && checkDA.IsChecked)
												{
													var consulta = new Scripts.JsonModels.Operacion.RequestConsultarTarjetasAfiliadas.PostRootObject();
													consulta.canal = "ELREVAN";
													consulta.codArea = Session.codPais.ToString();
													consulta.correoElectronico = Session.email;
													consulta.numTelefono = Session.telefono;
													consulta.token = Session.token;
													consulta.version = Session.versionApps;

													RequestConsultarTarjetasAfiliadasPGP rdacon = null;
													rdacon = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate {
														var root = (RequestConsultarTarjetasAfiliadasPGP.RootObject) rdacon.rootObject;
														if(root != null && root.tarjetaRegistrada != null && root.tarjetaRegistrada.Count > 0){
															// The card id taken from the callback URL is matched
															// against tcppusuariotokenid. A match sets
															// tarjetaDebitoAutomatico and calls
															// modificarDebitoAutomatico. A missing match or an
															// empty list shows an error instead.
															int idTarjeta = MyHelpers.getIdTarjetaPGP(urlCallBacked);
															var miTarjeta = root.tarjetaRegistrada.FirstOrDefault(x => x.tcppusuariotokenid.Equals(idTarjeta));
															if (miTarjeta != null)
															{
																tarjetaDebitoAutomatico = new TarjetaTokenizadaModel{
																	mascara = miTarjeta.destoken,
																	fechaVencimiento = miTarjeta.fecha_vence,
																	tipoTarjeta = miTarjeta.emisor,
																	numeroTarjeta = miTarjeta.num_tarjeta,
																	token = miTarjeta.token
																};
																modificarDebitoAutomatico();
															}else{
																MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "errorAfiliarDebitoAutomatico").valor
																, "Aceptar"
																, "Cybeno");
															}
														}else{
															MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "errorAfiliarDebitoAutomatico").valor
															, "Aceptar"
															, "Cybeno");
														}
													}, JsonMapper.ToJson(consulta), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoTarjetas").valor);
												}
												else
												{
													// Navigates back only when there is somewhere to go,
													// then destroys the notice.
													if(Navigation.CanNavigateBack)
													{
														Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
													}
													msg.destroy();
												}	
											}
										});
									}else{
										string msgError = string.Empty;
										// Code -2 maps to errorCobro, -3 to errorAcreditacion, and
										// any other code to the generic error. The code itself is
										// appended after " MSJ: ".
										if (codResultado.Equals("-2"))
										{
											msgError = p.getEtiqueta("errorCobro").valor;
										}
										else if (codResultado.Equals("-3"))
										{
											msgError = p.getEtiqueta("errorAcreditacion").valor;
										}
										else
										{
											msgError = new EtiquetasModel(CodPantalla.errores, "errorResp").valor;
										}
										MyMessageBox.Notification(msgError + " MSJ: " + codResultado, "Aceptar", "Cybeno");
									}
								}else{
									// With no event data, the generic error is shown with the
									// helper's default code.
									MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
								}
							});
							// The handler is attached before Init, so a completion raised while
							// loading still reaches it. Init receives the web view's object name,
							// the gateway URL from the response and the parameter string built
							// above.
							webView.OnCompleted += webViewCompletedHandler;
							webView.Init(webView.gameObject.name, rootObj.parametros.urlpgp, urlcompleta.ToString());
						}, reqpgp, p.getEtiqueta("mensajeCargando").valor);
					}
					else if (isEdition)
					{
						MyMessageBox msnModificada = MyMessageBox.Notification(p.getEtiqueta("tarjetaModificada").valor, "Aceptar", "Cybeno");
					}
				});
			}
			
		}
	}
}
