/*
 * Builds and runs the address screen of a multi-step DTH flow, whose progress indicator shows step
 * 2 of 5. The screen has cascading region, canton, district and comuna drop-downs, an
 * exact-address text area, optional identity-document fields and, for an address change, an
 * observations box. create lays out the controls and registers validators. It restores values
 * saved in a FormsDataRegistroDTH and wires each drop-down so that a choice requests the next
 * level's options. On accept, a new contract or plan stores the address in formData and moves to
 * the decoder page. An address change instead confirms precioCambio and enters cambiarVivienda,
 * which picks cash, a single active card or createGenericPage before realizarCambioDeVivienda
 * posts the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using LitJson;
using Scripts.Pages;

namespace Scripts.Pages
{
	/// <summary>
	/// The page keeps only two fields, precioCambio and formData. Every control built in create is
	/// reached afterwards only through the delegates that capture it, not through fields of the
	/// class.
	/// </summary>
	public class CybenoTvStage02Page : MyPage
	{
		public string precioCambio {
			get;
			set;
		}

		/// <summary>
		/// Registration data handed to create. The accept button writes the chosen address into it
		/// and, when those fields exist, the identity document as well.
		/// </summary>
		private FormsDataRegistroDTH formData;

		public CybenoTvStage02Page ()
		{
		
		}

		/// <summary>
		/// Each of the four navigation hooks runs the base behaviour first. Then, for a user who is
		/// not logged in, it shows the top bar icon again, so the icon is visible whichever way the
		/// page is entered or left.
		/// </summary>
		public override void navigatedToPage ()
		{
			base.navigatedToPage ();
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive (true);
			}
		}
		
		public override void navigatedBackToPage ()
		{
			base.navigatedBackToPage ();
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive (true);
			}
		}

		public override void navigatedBackFromPage (bool destroy)
		{
			base.navigatedBackFromPage (destroy);
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive (true);
			}
		}

		public override void navigatedFromPage ()
		{
			base.navigatedFromPage ();
			if (!Session.logueado) {
				TopBar.icono.gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Starts the address-change payment. It builds the change payload from the session and the
		/// four chosen drop-downs, plus a second payload used only to list registered cards, then
		/// asks how to pay; nothing is sent until the user answers. The mapping is shifted:
		/// txtProvincia fills the region fields, txtCanton the province fields and txtDistrito the
		/// city fields.
		/// </summary>
		private void cambiarVivienda (SingleSpriteDropDown txtProvincia, SingleSpriteDropDown txtDistrito,
		                             SingleSpriteDropDown txtCanton, SingleSpriteDropDown txtComuna, string direccionExacta, string observaciones)
		{
			RequestCambiarDireccionDTH.PostData postData = new RequestCambiarDireccionDTH.PostData ();
			postData.canal = "ELREVAN";
			postData.codPais = Session.codPais.ToString ();
			postData.numTelefono = Session.telefono;
			postData.token = Session.token;
			postData.ventaId = Session.ventaId;
			postData.version = Session.versionApps;
			postData.cambioVivienda = new RequestCambiarDireccionDTH.CambioVivienda ();
			postData.cambioVivienda.codRegion = txtProvincia.chosenKey;
			postData.cambioVivienda.desRegion = txtProvincia.ChosenValue;
			postData.cambioVivienda.codProvincia = txtCanton.chosenKey;
			postData.cambioVivienda.desProvincia = txtCanton.ChosenValue;
			postData.cambioVivienda.codCiudad = txtDistrito.chosenKey;
			postData.cambioVivienda.desCiudad = txtDistrito.ChosenValue;
			postData.cambioVivienda.codComuna = txtComuna.chosenKey;
			postData.cambioVivienda.desComuna = txtComuna.ChosenValue;
			postData.cambioVivienda.direccionInstalacion = direccionExacta;
			postData.cambioVivienda.observaciones = observaciones;
			postData.cambioVivienda.usuario = Session.email;
			postData.cambioVivienda.notificaCobro = new RequestCambiarDireccionDTH.NotificaCobro ();
			postData.cambioVivienda.notificaCobro.codCliente = Session.codCliente;
			// Processing timestamp as twelve digits: two-digit year, month, day, 24-hour hour,
			// minute and second. The generic payment callback overwrites it with a fresh value
			// when a payment succeeds.
			postData.cambioVivienda.notificaCobro.fechaPro = DateTime.Now.ToString ("yyMMddHHmmss");
			postData.cambioVivienda.notificaCobro.monto = ((precioCambio != null) ? precioCambio : string.Empty);

			// Body for the registered-card query. A logged-in user is identified by the session
			// email and phone; otherwise the contact email and phone entered earlier in the
			// FormsDataRegistroDTH singleton are used.
			RequestConsultarTarjetasAfiliadas.PostRootObject post = new RequestConsultarTarjetasAfiliadas.PostRootObject ();
			post.canal = "ELREVAN";
			post.codArea = Session.codPais.ToString ();
			post.correoElectronico = Session.logueado ? Session.email : FormsDataRegistroDTH.getInstance ().cuentaCorreo;
			post.numTelefono = Session.logueado ? Session.telefono : FormsDataRegistroDTH.getInstance ().cuentaNumeroContacto;
			post.token = Session.token;
			post.version = Session.versionApps;

			// The same loading text is shown while cards are listed and while the single active
			// card is charged.
			String txtLoading = new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoCambioVivienda").valor;
			MyMessageBox messageBoxTipoPago = MyMessageBox.Question (
			                                                        new EtiquetasModel (CodPantalla.contratacionDTH, "msgSeleccionMetodoPago").valor,
			                                                        new EtiquetasModel (CodPantalla.contratacionDTH, "msgPagoEfectivo").valor,
			                                                        new EtiquetasModel (CodPantalla.contratacionDTH, "msgPagoInmediato").valor);
			// A true answer is the cash path. The card-result fields are blanked, tipoCobro
			// becomes "E" and the change is posted at once. A false answer loads the registered
			// cards first.
			messageBoxTipoPago.Callback += delegate(bool responseTipoPago) {
				if (responseTipoPago) {
					postData.cambioVivienda.notificaCobro.codResolucion = string.Empty;
					postData.cambioVivienda.notificaCobro.desResolucion = string.Empty;
					postData.cambioVivienda.notificaCobro.numAut = string.Empty;
					postData.cambioVivienda.notificaCobro.pan = string.Empty;
					postData.cambioVivienda.notificaCobro.tipoCobro = "E";
					realizarCambioDeVivienda (postData);
				} else {
					// Declared as null before assignment so the completion delegate can read
					// requestTarjetasPGP.rootObject, because C# does not let a local be used
					// inside its own initializer. The other requests in this class follow the same
					// pattern.
					RequestConsultarTarjetasAfiliadasPGP requestTarjetasPGP = null;
					requestTarjetasPGP = new RequestConsultarTarjetasAfiliadasPGP (Urls.getUrlObtenerTarjetasAfiliadasPGP (), delegate() {
						RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasPGP = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetasPGP.rootObject;
						if (rootTarjetasPGP != null && rootTarjetasPGP.tarjetaRegistrada != null && rootTarjetasPGP.tarjetaRegistrada.Count > 0) {
							// Only cards whose estado equals ACTIVA, ignoring case, count. With
							// exactly one, the user is offered a direct debit of that card. Zero
							// active cards, several, or no registered cards at all lead to the
							// generic payment page, which receives rootTarjetasPGP as it arrived.
							List<RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada> tarjetasActivas = rootTarjetasPGP.tarjetaRegistrada.Where (x => x.estado.ToUpperInvariant ().Equals ("ACTIVA")).ToList ();
							if (tarjetasActivas != null && tarjetasActivas.Count == 1) {
								MyMessageBox msgBox = MyMessageBox.Question (
								                                             new EtiquetasModel (CodPantalla.contratacionDTH, "msgDebitoTarjetaActual").valor,
								                                             new EtiquetasModel (CodPantalla.contratacionDTH, "msgAceptar").valor,
								                                             new EtiquetasModel (CodPantalla.contratacionDTH, "msgCancelar").valor);
								
								msgBox.Callback += delegate(bool response2) {
									if (response2) {
										RequestPagoTarjetaAfiliadaDTH rqPago = null;
										// Charges precioCambio to the active card through its
										// stored token. On completion, the authorisation data in
										// respAcreditacion fill notificaCobro, tipoCobro becomes
										// "C" and the change is posted.
										rqPago = new RequestPagoTarjetaAfiliadaDTH (Urls.getUrlPagoTarjetaRegistradaDTH (precioCambio, Session.email, tarjetasActivas [0].token), delegate() {
											RequestPagoTarjetaAfiliadaDTH.RootObject root = rqPago.rootObject as RequestPagoTarjetaAfiliadaDTH.RootObject;
											postData.cambioVivienda.notificaCobro.codResolucion = root.respAcreditacion.codResolucion;
											postData.cambioVivienda.notificaCobro.desResolucion = root.respAcreditacion.desResolucion;
											postData.cambioVivienda.notificaCobro.numAut = root.respAcreditacion.autorizacion;
											postData.cambioVivienda.notificaCobro.tipoCobro = "C";
											// Only the last four characters of the card number go
											// into pan, so a number ending in "…123456" gives
											// "3456".
											postData.cambioVivienda.notificaCobro.pan = tarjetasActivas [0].num_tarjeta.Substring (tarjetasActivas [0].num_tarjeta.Length - 4);
											realizarCambioDeVivienda (postData);
										}, txtLoading);
									} else {
										// Declining the debit of the single active card still
										// leads to the generic payment page rather than
										// cancelling.
										createGenericPage (rootTarjetasPGP, ((precioCambio != null) ? precioCambio : string.Empty), postData);
									}
								};
							} else {
								createGenericPage (rootTarjetasPGP, ((precioCambio != null) ? precioCambio : string.Empty), postData);
							}
						} else {
							createGenericPage (rootTarjetasPGP, ((precioCambio != null) ? precioCambio : string.Empty), postData);
						}
					}, LitJson.JsonMapper.ToJson (post), txtLoading);
				}
			};
		}

		/// <summary>
		/// Builds the whole form, with opType choosing the variant. Contratacion shows the document
		/// fields only for a logged-in user and NuevoPlan always shows them. CambioDireccion hides
		/// the step indicator, adds observations and routes accept to payment. rootObject must be
		/// non-null, since only its regiones list is checked; a null idRootObject leaves the
		/// document-type list empty.
		/// </summary>
		public void create (ref FormsDataRegistroDTH formData, RequestObtenerRegionesDTH.RootObject rootObject,
		                   RequestObtenerTiposIdDTH.RootObject idRootObject,
		                   CybenoTvStage01Page.OpType opType = CybenoTvStage01Page.OpType.Contratacion)
		{
			PantallaModel pantalla = new PantallaModel (CodPantalla.contratacionDTH);
			string msg_titulo = pantalla.getEtiqueta ("tituloPagina").valor.Trim ();
			init (msg_titulo);
			// The page keeps the object the caller's variable points to at this moment; a later
			// reassignment of that variable by the caller is not seen here.
			this.formData = formData;
			Form formulario = new Form ();
			gameObject.AddComponent<MeshFilter> ();
			VerticalStack contraintenedor = Instantiate<VerticalStack> ();
			contraintenedor.ActualDimentions = ActualDimentions;
			contraintenedor.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			AddChildren (contraintenedor);
			EmptySpace espacio_blanco_placeholder = null;
			// The progress indicator, scaled to 75%, sits in a spacer 0.40 high that exists only
			// outside an address change. Otherwise the spacer stays null, and the menu height
			// below treats it as zero.
			if (opType != CybenoTvStage01Page.OpType.CambioDireccion) {
				espacio_blanco_placeholder = Instantiate<EmptySpace> ();
				espacio_blanco_placeholder.ActualDimentions = new Vector3 (contraintenedor.ActualDimentions.x, 0.40f);
				contraintenedor.AddChildren (espacio_blanco_placeholder);
				CircleNavigationControl controlnavegacion = Instantiate<CircleNavigationControl> ();
				controlnavegacion.create (steps: 5, currentStep: 2);
				controlnavegacion.transform.localScale = Vector3.one * 0.75f;
				espacio_blanco_placeholder.AddChildren (controlnavegacion);
			}
			
			CybenoWhiteFormLabel title = Instantiate<CybenoWhiteFormLabel> ();
			title.create (pantalla.getEtiqueta ("tituloFormularioDireccion").valor, 0.073f);
			title.AligmentMode = CCText.AlignmentMode.Left;
			title.ActualDimentions = new Vector3 (contraintenedor.ActualDimentions.x * 0.85f, 0.073f);
			title.FontColor = MyColors.blueInput;
			title.MarginProperty.Bottom = 0.07f;
			// With no spacer above it, the title gets a 0.12 top margin in its place.
			if (opType == CybenoTvStage01Page.OpType.CambioDireccion) {
				title.MarginProperty.Top = 0.12f;
			}
			
			contraintenedor.AddChildren (title);
			
			Menu menu = Instantiate<Menu> ();
			// The menu takes the height left after the spacer, the title and its bottom margin.
			// For a container 2.0 high with the spacer, that is 2.0 - 0.40 - 0.073 - 0.07 = 1.457.
			// For an address change the spacer term is 0, giving 1.857.
			menu.ActualDimentions = new Vector3 (contraintenedor.ActualDimentions.x, contraintenedor.ActualDimentions.y - ((espacio_blanco_placeholder == null) ? 0 : espacio_blanco_placeholder.ActualDimentions.y) - title.ActualDimentions.y - title.MarginProperty.Bottom);
			menu.VerticalAlignment = VerticalStack.VerticalAligmentOption.Top;
			

			contraintenedor.AddChildren (menu);
			
			VerticalStack stack = Instantiate<VerticalStack> ();
			// The inner stack is 85% of the menu width and 0.1 taller than the menu, and every
			// form row below is added to it.
			stack.ActualDimentions = new Vector3 (menu.ActualDimentions.x * 0.85f, menu.ActualDimentions.y + 0.1f);
			stack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			stack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
			menu.Add (stack);
			float initialFontSize = 0.066f;
			Color initialFontColor = MyColors.grayInput;
			string direccionExactaTextoPlaceHolder = pantalla.getEtiqueta ("etiquetaDireccionExacta").valor;
		
			MyCybenoTextInput txtNumIdentificacion = null;
			SingleSpriteDropDown txtIdentificacion = null;
			Dictionary<string, string> idDictionary = new Dictionary<string, string> ();
		
			// Document fields appear for a logged-in new contract or for any new plan. The accept
			// handler tests the same condition before reading txtIdentificacion and
			// txtNumIdentificacion, which stay null otherwise, so the two conditions must change
			// together.
			if ((Session.logueado && opType == CybenoTvStage01Page.OpType.Contratacion) || opType == CybenoTvStage01Page.OpType.NuevoPlan) {
				VerticalStack stackIdent = Instantiate<VerticalStack> ();
				stackIdent.ActualDimentions = new Vector3 (ActualDimentions.x * .85f, 0.27f);
				stackIdent.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
				stackIdent.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
				stack.AddChildren (stackIdent);
			
				CybenoWhiteFormLabel tituloIdent = Instantiate<CybenoWhiteFormLabel> ();
				EtiquetasModel tituloTipoDocumentoLabel = new EtiquetasModel (CodPantalla.contratacionDTH, "etiquetaTipoDocumento");
				tituloIdent.create (tituloTipoDocumentoLabel.valor, initialFontSize);
				tituloIdent.FontColor = initialFontColor;
				tituloIdent.AligmentMode = CCText.AlignmentMode.Left;
				tituloIdent.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				stackIdent.AddChildren (tituloIdent);
			
				EtiquetasModel etiquetaTipoDocumento = new EtiquetasModel (CodPantalla.contratacionDTH,
				                                                          "etiquetaTipoDocumentoDefault");
				// Created with no options; the document types are loaded into it with setOptions
				// once idDictionary has been filled below.
				txtIdentificacion = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (
				                                                                                           new List<BaseDropDown.DropDownOption> (), null,
				                                                                                           etiquetaTipoDocumento.valor,
				                                                                                           BaseDropDown.ButtonConfiguration.MediumBlue);
				txtIdentificacion.fontSize = initialFontSize;
				txtIdentificacion.labelColor = initialFontColor;
				txtIdentificacion.textAlignment = CCText.AlignmentMode.Left;
				stackIdent.AddChildren (txtIdentificacion);
				
			
				stackIdent = Instantiate<VerticalStack> ();
				stackIdent.ActualDimentions = new Vector3 (ActualDimentions.x * .85f, 0.27f);
				stackIdent.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
				stackIdent.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
				stack.AddChildren (stackIdent);
			
				tituloIdent = Instantiate<CybenoWhiteFormLabel> ();
				EtiquetasModel tituloNumeroIdentificacionLabel = new EtiquetasModel (CodPantalla.contratacionDTH, "etiquetaNumeroIdentificacion");
				tituloIdent.create (tituloNumeroIdentificacionLabel.valor, initialFontSize);
				tituloIdent.FontColor = initialFontColor;
				tituloIdent.AligmentMode = CCText.AlignmentMode.Left;
				tituloIdent.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				stackIdent.AddChildren (tituloIdent);
				
				txtNumIdentificacion = Instantiate<MyCybenoTextInput> ();
				txtNumIdentificacion.create (MyCybenoTextInput.getBackgroundPath (MyCybenoTextInput.BackgroundColor.Gray),
                                                 stackIdent.ActualDimentions.x * 0.7f, stackIdent.ActualDimentions.y * 0.39f);
				txtNumIdentificacion.FontSize = initialFontSize;
				txtNumIdentificacion.createColiderBackground ();
			
				// Tapping an input clears its error highlight. The address and observations inputs
				// are wired the same way.
				txtNumIdentificacion.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					txtNumIdentificacion.clearErrorState();
				};
			
				stackIdent.AddChildren (txtNumIdentificacion);
				
				// Document types with an empty code or description are skipped. Keys are the codes
				// that get stored, and values are the descriptions shown.
				if (idRootObject != null && idRootObject.identificaciones != null) {
					foreach (RequestObtenerTiposIdDTH.Identificacion map in idRootObject.identificaciones) {
						if (!string.IsNullOrEmpty (map.codIdentificacion) && !string.IsNullOrEmpty (map.descripcion)) {
							idDictionary.Add (map.codIdentificacion, map.descripcion);
						}
					}
				}
				txtIdentificacion.setOptions (idDictionary);
			
				formulario.addValidator (txtIdentificacion, new RequiredValidator (new EtiquetasModel (CodPantalla.contratacionDTH, "errorTipoDocumento").valor));
				// The number must be ASCII letters and digits only. "AB1234" passes, while
				// "AB-1234" and an empty string fail. The length validator then limits it to 1 to
				// 20 characters.
				formulario.addValidator (txtNumIdentificacion, new CustomValidator (delegate() {
					return Regex.IsMatch (txtNumIdentificacion.Text, "^[A-Za-z0-9]+$");
				}, new EtiquetasModel (CodPantalla.contratacionDTH, "errorNumeroIdentificacion").valor));
				formulario.addValidator (txtNumIdentificacion, new LengthValidator (1, 20, new EtiquetasModel (CodPantalla.contratacionDTH, "errorLimiteIdentificacion").valor));
			}
			
			CybenoWhiteTextBox lblDireccionExacta = Instantiate<CybenoWhiteTextBox> ();
			lblDireccionExacta.create (direccionExactaTextoPlaceHolder, initialFontSize);
			lblDireccionExacta.AligmentMode = CCText.AlignmentMode.Left;
			lblDireccionExacta.ActualDimentions = new Vector3 (stack.ActualDimentions.x, initialFontSize);
			lblDireccionExacta.FontColor = initialFontColor;
			lblDireccionExacta.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
			
			stack.AddChildren (lblDireccionExacta);
			
			MyCybenoTextInput txtDireccionExacta = Instantiate<MyCybenoTextInput> ();
			// Multi-line alphanumeric text area across the full stack width, 0.27 high. Its text
			// is the exact address used both for a contract and for an address change.
			txtDireccionExacta.create (MyCybenoTextInput.getBackgroundPath (MyCybenoTextInput.BackgroundColor.TextAreaGray),
                                           stack.ActualDimentions.x, 0.27f);
			txtDireccionExacta.ActualDimentions = new Vector3 (stack.ActualDimentions.x, 0.27f);
			txtDireccionExacta.FontSize = initialFontSize;
			txtDireccionExacta.FontColor = MyColors.grayInput;
			txtDireccionExacta.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
			txtDireccionExacta.InputTypeProperty = MyCybenoTextInput.InputType.AlphaNumeric;
			txtDireccionExacta.MultiLine = true;
			txtDireccionExacta.AligmentMode = CCText.AlignmentMode.Left;
			
			txtDireccionExacta.createColiderBackground ();
			
			txtDireccionExacta.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				txtDireccionExacta.clearErrorState();
			};
			
			stack.AddChildren (txtDireccionExacta);
			
			CybenoWhiteTextBox etiquetaSeleccionUbicacion = Instantiate<CybenoWhiteTextBox> ();
			// Small hint between the address and the location drop-downs, at 62% of the base font
			// size, about 0.041.
			etiquetaSeleccionUbicacion.create (pantalla.getEtiqueta ("comentarioSeleccionUbicacion").valor, initialFontSize * 0.62f);
			etiquetaSeleccionUbicacion.AligmentMode = CCText.AlignmentMode.Left;
			etiquetaSeleccionUbicacion.ActualDimentions = new Vector3 (stack.ActualDimentions.x, initialFontSize);
			etiquetaSeleccionUbicacion.FontColor = initialFontColor;
			etiquetaSeleccionUbicacion.MarginProperty.Top = 0.1f;
			etiquetaSeleccionUbicacion.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
			stack.AddChildren (etiquetaSeleccionUbicacion);	

			// provincia ciudad
			Vector3 full = new Vector3 (stack.ActualDimentions.x, 0.35f);
			// Row of two half-width columns, each 0.35 high: region above district on the left,
			// canton above comuna on the right.
			HorizontalStack hstack = Instantiate<HorizontalStack> ();
			hstack.ActualDimentions = full;
			hstack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			hstack.MarginProperty.Top = 0.15f;
			stack.AddChildren (hstack);
			
			VerticalStack backStackProvincia = Instantiate<VerticalStack> ();
			backStackProvincia.ActualDimentions = new Vector3 (full.x * 0.5f, full.y);
			backStackProvincia.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			backStackProvincia.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
			hstack.AddChildren (backStackProvincia);

			// Each level's dictionary starts empty here and is captured by the change handlers at
			// the end of create. Those handlers assign new dictionaries to these variables, and
			// every closure sees the replacement because they share the captured variable.
			Dictionary<string, string> provinciaDictionary = new Dictionary<string, string> ();
			// Region drop-down; its options are loaded from rootObject near the end of create.
			SingleSpriteDropDown txtProvincia = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (
			                                                                                                          new List<BaseDropDown.DropDownOption> (), null,
			                                                                                                          pantalla.getEtiqueta ("etiquetaProvinciaDefault").valor,
			                                                                                                          BaseDropDown.ButtonConfiguration.SmallBlue);
			txtProvincia.textAlignment = CCText.AlignmentMode.Left;
			txtProvincia.labelColor = MyColors.blueInput;
			txtProvincia.MarginProperty.Bottom = 0.11f;
			txtProvincia.fontSize = initialFontSize;
			backStackProvincia.AddChildren (txtProvincia);
			
			Dictionary<string, string> distritoDictionary = new Dictionary<string, string> ();
			SingleSpriteDropDown txtDistrito = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (
			                                                                                                          new List<BaseDropDown.DropDownOption> (), null,
			                                                                                                          pantalla.getEtiqueta ("etiquetaDistritoDefault").valor,
			                                                                                                          BaseDropDown.ButtonConfiguration.SmallBlue);
			txtDistrito.textAlignment = CCText.AlignmentMode.Left;
			txtDistrito.labelColor = MyColors.blueInput;
			txtDistrito.MarginProperty.Bottom = 0.11f;
			txtDistrito.fontSize = initialFontSize;
			backStackProvincia.AddChildren (txtDistrito);

			VerticalStack backStackCanton = Instantiate<VerticalStack> ();
			backStackCanton.ActualDimentions = new Vector3 (full.x * 0.5f, full.y);
			backStackCanton.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			backStackCanton.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Right;
			hstack.AddChildren (backStackCanton);
			
			Dictionary<string, string> cantonDictionary = new Dictionary<string, string> ();
			SingleSpriteDropDown txtCanton = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (
			                                                                                                        new List<BaseDropDown.DropDownOption> (), null,
			                                                                                                        pantalla.getEtiqueta ("etiquetaCantonDefault").valor,
			                                                                                                        BaseDropDown.ButtonConfiguration.SmallBlue);
			txtCanton.labelColor = MyColors.blueInput;
			txtCanton.MarginProperty.Bottom = 0.105f;
			txtCanton.MarginProperty.Right = 0.011f;
			txtCanton.textAlignment = CCText.AlignmentMode.Left;
			txtCanton.fontSize = initialFontSize;
			backStackCanton.AddChildren (txtCanton);
			
			Dictionary<string, string> comunaDictionary = new Dictionary<string, string> ();
			SingleSpriteDropDown txtComuna = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox> (
			                                                                                                        new List<BaseDropDown.DropDownOption> (), null,
			                                                                                                        pantalla.getEtiqueta ("etiquetaComunaDefault").valor,
			                                                                                                        BaseDropDown.ButtonConfiguration.SmallBlue);
			txtComuna.labelColor = MyColors.blueInput;
			txtComuna.MarginProperty.Bottom = 0.105f;
			txtComuna.MarginProperty.Right = 0.011f;
			txtComuna.textAlignment = CCText.AlignmentMode.Left;
			txtComuna.fontSize = initialFontSize;
			backStackCanton.AddChildren (txtComuna);


			
			hstack = Instantiate<HorizontalStack> ();
			// Button row at 30% of the location row's height, centred.
			hstack.ActualDimentions = new Vector3 (full.x, full.y * .3f);
			hstack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
			hstack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			hstack.MarginProperty.Top = 0.03f;
			stack.AddChildren (hstack);
			
			MyColorButton botonZonasCobertura = Instantiate<MyColorButton> ();
			botonZonasCobertura.create (pantalla.getEtiqueta ("botonZonasCobertura").valor, MyColorButton.ButtonColor.DarkGrey,
                                            txtCanton.ActualDimentions.x + 0.0195f);
			botonZonasCobertura.MarginProperty.Bottom = 0.082f;
			botonZonasCobertura.createColiderBackground ();
			// Loads coverage zones and shows them in a popup only when both the response and its
			// zone list are present. Either way, the region options are set again from
			// provinciaDictionary once the request completes.
			botonZonasCobertura.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				RequestObtenerZonasCoberturaDTH zonasRequest = null;
				zonasRequest = new RequestObtenerZonasCoberturaDTH(Urls.getUrlZonasCoberturaDTH(true), delegate() {
					RequestObtenerZonasCoberturaDTH.RootObject rootZonas = zonasRequest.rootObject as RequestObtenerZonasCoberturaDTH.RootObject;
					if (rootZonas != null && rootZonas.zonasDeCobertura != null) {
						PopupZonasCobertura popUp = Instantiate<PopupZonasCobertura> ();
						popUp.create (rootZonas);
					}
					txtProvincia.setOptions (provinciaDictionary);
				}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoComunas").valor);
			};
			hstack.AddChildren (botonZonasCobertura);
			
			MyCybenoTextInput txtObservaciones = null;
			// Observations exist only for an address change. txtObservaciones stays null in the
			// other variants, and only the address-change branch of the accept handler reads it.
			if (opType == CybenoTvStage01Page.OpType.CambioDireccion) {
				hstack = Instantiate<HorizontalStack> ();
				hstack.ActualDimentions = new Vector3 (full.x, initialFontSize);
				hstack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
				hstack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
				hstack.MarginProperty.Top = 0.01f;
				stack.AddChildren (hstack);
				
				CybenoWhiteTextBox tituloObservaciones = Instantiate<CybenoWhiteTextBox> ();
				tituloObservaciones.create (pantalla.getEtiqueta ("etiquetaObservaciones").valor, initialFontSize);
				tituloObservaciones.AligmentMode = CCText.AlignmentMode.Left;
				tituloObservaciones.FontColor = initialFontColor;
				tituloObservaciones.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				hstack.AddChildren (tituloObservaciones);
				
				CybenoWhiteTextBox tituloObservacionesPeque = Instantiate<CybenoWhiteTextBox> ();
				// Smaller hint beside the observations title, at 62% of the base font size. A
				// uniform 0.008 margin is set first, and then its top is replaced.
				tituloObservacionesPeque.create (pantalla.getEtiqueta ("etiquetaObservacionesPequeña").valor, initialFontSize * 0.62f);
				tituloObservacionesPeque.AligmentMode = CCText.AlignmentMode.Left;
				tituloObservacionesPeque.MarginProperty = new MyGameObject.Margin (0.008f);
				tituloObservacionesPeque.FontColor = initialFontColor;
				tituloObservacionesPeque.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				hstack.AddChildren (tituloObservacionesPeque);
				
				txtObservaciones = Instantiate<MyCybenoTextInput> ();
				txtObservaciones.create (MyCybenoTextInput.getBackgroundPath (MyCybenoTextInput.BackgroundColor.TextAreaGray),
                                             stack.ActualDimentions.x, 0.27f);
				txtObservaciones.ActualDimentions = new Vector3 (stack.ActualDimentions.x, 0.27f);
				txtObservaciones.FontSize = initialFontSize;
				txtObservaciones.FontColor = MyColors.grayInput;
				txtObservaciones.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				txtObservaciones.InputTypeProperty = MyCybenoTextInput.InputType.AlphaNumeric;
				txtObservaciones.MultiLine = true;
				txtObservaciones.AligmentMode = CCText.AlignmentMode.Left;
				
				txtObservaciones.createColiderBackground ();
				
				txtObservaciones.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					txtObservaciones.clearErrorState();
				};
				
				stack.AddChildren (txtObservaciones);
			}
			
			hstack = Instantiate<HorizontalStack> ();
			hstack.ActualDimentions = full;			
			hstack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
			hstack.MarginProperty.Top = 0.08f;
			stack.AddChildren (hstack);
			
			MyColorButton botonCancelarDireccion = Instantiate<MyColorButton> ();
			// Both buttons are 36% of the row width, with a 7% gap given as the accept button's
			// left margin.
			botonCancelarDireccion.create (pantalla.getEtiqueta ("botonCancelarDireccion").valor, MyColorButton.ButtonColor.Green, full.x * .36f);
			botonCancelarDireccion.createColiderBackground ();
			// Cancel only navigates back; nothing is written to formData.
			botonCancelarDireccion.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				Navigation.navigateBackward (Navigation.Effect.HorizontalSlide, true, true);
			};
			hstack.AddChildren (botonCancelarDireccion);

			MyColorButton botonAceptarDireccion = Instantiate<MyColorButton> ();
			botonAceptarDireccion.create (pantalla.getEtiqueta ("botonAceptarDireccion").valor, MyColorButton.ButtonColor.Green, full.x * .36f);
			botonAceptarDireccion.createColiderBackground ();
			botonAceptarDireccion.MarginProperty.Left = full.x * .07f;
			// Validation runs first, and only the first error message is shown. For an address
			// change, the user must confirm the price, and only a yes calls cambiarVivienda. The
			// return leaves formData untouched on that path. Otherwise the address is saved and
			// the decoder list is requested.
			botonAceptarDireccion.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				if(!formulario.isValid()){
					MyMessageBox.Notification (formulario.getFirstErrorMessage (), "Aceptar", "Cybeno", null);
				}else{
					if(opType == CybenoTvStage01Page.OpType.CambioDireccion){
					MyMessageBox msgBoxConfPago = MyMessageBox.Question (pantalla.getEtiqueta ("msgConfimacionDePago").valor.
                         Replace("@valor", ((precioCambio != null) ? precioCambio : string.Empty)));
					msgBoxConfPago.Callback += delegate(bool responseConfirmacion) {
						if(responseConfirmacion){
							// txtObservaciones is non-null here because this branch runs only for
							// CambioDireccion, the same variant that created it.
							cambiarVivienda(txtProvincia, txtDistrito, txtCanton, txtComuna, txtDireccionExacta.Text, txtObservaciones.Text);
						}
					};
						return;
					}
					// registrarDireccion takes the exact address, then the four keys, then the
					// four display values, each group in the order region, canton, district,
					// comuna.
					this.formData.registrarDireccion (txtDireccionExacta.Text, txtProvincia.chosenKey, txtCanton.chosenKey, 
                                                      txtDistrito.chosenKey, 
	                                                      txtComuna.chosenKey,
	                                                      txtProvincia.ChosenValue,
	                                                      txtCanton.ChosenValue,
	                                                      txtDistrito.ChosenValue,
	                                                      txtComuna.ChosenValue);
					// Same condition that created the document fields, so the two controls read
					// here are never null.
					if ((Session.logueado && opType == CybenoTvStage01Page.OpType.Contratacion) || opType == CybenoTvStage01Page.OpType.NuevoPlan) {
						this.formData.cuentaNombreTipoDocumento = txtIdentificacion.ChosenValue;
						this.formData.cuentaTipoDocumento = txtIdentificacion.chosenKey;
						this.formData.cuentaNumeroDocumento = txtNumIdentificacion.Text;
					}
				
					RequestObtenerDecos requestDecos = null;
					// The decoder page is built from the response and receives the same opType.
					requestDecos = new RequestObtenerDecos(Urls.getUrlDecosDTH(true), delegate() {
						RequestObtenerDecos.RootObject root = requestDecos.rootObject as RequestObtenerDecos.RootObject;
						CybenoTvDecoPage decos = Instantiate<CybenoTvDecoPage> ();
						decos.create (root, opType);
						Navigation.navigateForwardTo (decos, Navigation.Effect.HorizontalSlide);
					}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoDecos").valor);
				}
			};
			hstack.AddChildren (botonAceptarDireccion);

			
			// Validadores
			formulario.addValidator (txtDireccionExacta, new RequiredValidator (pantalla.getEtiqueta ("errorDireccion").valor));
			// The address is required and may hold 1 to 250 characters. Each of the four location
			// drop-downs must have a choice.
			formulario.addValidator (txtDireccionExacta, new LengthValidator (1, 250, pantalla.getEtiqueta ("errorLimiteCaracteres").valor));
			formulario.addValidator (txtProvincia, new RequiredValidator (pantalla.getEtiqueta ("errorProvincia").valor));
			formulario.addValidator (txtCanton, new RequiredValidator (pantalla.getEtiqueta ("errorCanton").valor));
			formulario.addValidator (txtDistrito, new RequiredValidator (pantalla.getEtiqueta ("errorDistrito").valor));
			formulario.addValidator (txtComuna, new RequiredValidator (pantalla.getEtiqueta ("errorComuna").valor));
			
			// Restores values saved in formData when the page is rebuilt. Each value is applied
			// only if it is non-empty. Drop-down keys are applied only if found in the matching
			// dictionary, and document values only if those controls were created.
			string tmpString = formData.direccionDireccionExacta;
			if (!string.IsNullOrEmpty (tmpString)) {
				txtDireccionExacta.Text = formData.direccionDireccionExacta;
			}
			
			tmpString = formData.direccionCanton;
			if (!string.IsNullOrEmpty (tmpString) && cantonDictionary.ContainsKey (tmpString)) {
				txtCanton.setKey (tmpString);
			}
			
			tmpString = formData.direccionDistrito;
			if (!string.IsNullOrEmpty (tmpString) && distritoDictionary.ContainsKey (tmpString)) {
				txtDistrito.setKey (tmpString);
			}

			tmpString = formData.direccionProvincia;
			if (!string.IsNullOrEmpty (tmpString) && provinciaDictionary.ContainsKey (tmpString)) {
				txtProvincia.setKey (tmpString);
			}
		
			tmpString = formData.cuentaTipoDocumento;
			if (!string.IsNullOrEmpty (tmpString) && idDictionary.ContainsKey (tmpString) && txtIdentificacion != null) {
				txtIdentificacion.setKey (tmpString);
			}
		
			tmpString = formData.cuentaNumeroDocumento;
			if (!string.IsNullOrEmpty (tmpString) && txtNumIdentificacion != null) {
				txtNumIdentificacion.Text = tmpString;
			}
			
			correctCenter ();
			
			// Region entries with an empty code or description are skipped.
			if (rootObject.regiones != null) {
				foreach (RequestObtenerRegionesDTH.Region map in rootObject.regiones) {
					if (!string.IsNullOrEmpty (map.codRegion) && !string.IsNullOrEmpty (map.descripcion)) {
						provinciaDictionary.Add (map.codRegion, map.descripcion);
					}
				}
			}
			// Region options are filled after the layout is centred. The saved region is restored
			// once they are set.
			txtProvincia.setOptions (provinciaDictionary);
			tmpString = formData.direccionProvincia;
			if (!string.IsNullOrEmpty (tmpString) && provinciaDictionary.ContainsKey (tmpString)) {
				txtProvincia.setKey (tmpString);
			}
			
			
			// Choosing a region loads its cantons, while clearing it only empties the canton list.
			// A chosen region also resets the district and comuna dictionaries. When the canton
			// response arrives, the three lower drop-downs get fresh option sets and show their
			// default labels again.
			txtProvincia.ValueChangedEvent += delegate(SingleSpriteDropDown sender) {
				if (string.IsNullOrEmpty (txtProvincia.chosenKey)) {
					txtCanton.setOptions (new Dictionary<string, string> ());
				} else {
					cantonDictionary = new Dictionary<string, string> ();
					distritoDictionary = new Dictionary<string, string> ();
					comunaDictionary = new Dictionary<string, string> ();
					
					RequestObtenerProvinciasDTH cantonRequest = null;
					cantonRequest = new RequestObtenerProvinciasDTH(Urls.getUrlProvinciaDTH (txtProvincia.chosenKey, true), delegate() {
						// Created again inside the callback, so this response fills a fresh
						// dictionary instead of one already filled by an earlier response.
						cantonDictionary = new Dictionary<string, string> ();
						RequestObtenerProvinciasDTH.RootObject rootCanton = cantonRequest.rootObject as RequestObtenerProvinciasDTH.RootObject;
						if (rootCanton != null && rootCanton.provincias != null) {
							foreach (RequestObtenerProvinciasDTH.Provincia map in rootCanton.provincias) {
								if (!string.IsNullOrEmpty (map.codProvincia) && !string.IsNullOrEmpty (map.descripcion)) {
									cantonDictionary.Add (map.codProvincia, map.descripcion);
								}
							}
						}
						txtCanton.setOptions (cantonDictionary);
						// clearChosenKey drops the previous choice and shows the level's default
						// label from the page's labels, which also makes its required validator
						// fail until a new choice is made.
						txtCanton.clearChosenKey (pantalla.getEtiqueta ("etiquetaCantonDefault").valor);
						txtDistrito.setOptions (distritoDictionary);
						txtDistrito.clearChosenKey (pantalla.getEtiqueta ("etiquetaDistritoDefault").valor);
						txtComuna.setOptions (comunaDictionary);
						txtComuna.clearChosenKey (pantalla.getEtiqueta ("etiquetaComunaDefault").valor);
					}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoCanton").valor);
				}
			};
			
			// Choosing a canton loads the districts for the current region and canton keys and
			// resets the comuna list. An empty canton only empties the district options.
			txtCanton.ValueChangedEvent += delegate(SingleSpriteDropDown sender) {
				if (string.IsNullOrEmpty (txtCanton.chosenKey)) {
					txtDistrito.setOptions (new Dictionary<string, string> ());
				} else {
					distritoDictionary = new Dictionary<string, string> ();
					comunaDictionary = new Dictionary<string, string> ();
				
					RequestObtenerCiudadesDTH ciudadesRequest = null;
					ciudadesRequest = new RequestObtenerCiudadesDTH(Urls.getUrlCiudadDTH (txtProvincia.chosenKey, txtCanton.chosenKey, true), delegate() {
						RequestObtenerCiudadesDTH.RootObject rootDistrito = ciudadesRequest.rootObject as RequestObtenerCiudadesDTH.RootObject;
						if (rootDistrito != null && rootDistrito.ciudades != null) {
							foreach (RequestObtenerCiudadesDTH.Ciudad map in rootDistrito.ciudades) {
								if (!string.IsNullOrEmpty (map.codCiudad) && !string.IsNullOrEmpty (map.descripcion)) {
									distritoDictionary.Add (map.codCiudad, map.descripcion);
								}
							}
						}
						txtDistrito.setOptions (distritoDictionary);
						txtDistrito.clearChosenKey (pantalla.getEtiqueta ("etiquetaDistritoDefault").valor);
						txtComuna.setOptions (comunaDictionary);
						txtComuna.clearChosenKey (pantalla.getEtiqueta ("etiquetaComunaDefault").valor);
					}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoProvincias").valor);
				}
			};
			
			// Choosing a district loads comunas for the region, canton and district keys as they
			// stand in the drop-downs at the moment of the change.
			txtDistrito.ValueChangedEvent += delegate(SingleSpriteDropDown sender) {
				if (string.IsNullOrEmpty (txtDistrito.chosenKey)) {
					txtComuna.setOptions (new Dictionary<string, string> ());
				} else {
					comunaDictionary = new Dictionary<string, string> ();
					RequestObtenerComunasDTH comunasRequest = null;
					comunasRequest = new RequestObtenerComunasDTH(Urls.getUrlComunaDTH (txtProvincia.chosenKey, txtCanton.chosenKey, txtDistrito.chosenKey, true), delegate() {
						RequestObtenerComunasDTH.RootObject rootComuna = comunasRequest.rootObject as RequestObtenerComunasDTH.RootObject;
						if (rootComuna != null && rootComuna.comunas != null) {
							foreach (RequestObtenerComunasDTH.Comuna map in rootComuna.comunas) {
								if (!string.IsNullOrEmpty (map.codComuna) && !string.IsNullOrEmpty (map.descripcion)) {
									comunaDictionary.Add (map.codComuna, map.descripcion);
								}
							}
						}
						txtComuna.setOptions (comunaDictionary);
						txtComuna.clearChosenKey (pantalla.getEtiqueta ("etiquetaComunaDefault").valor);
					}, new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoComunas").valor);
				}
			};
		}
		
		/// <summary>
		/// Opens the generic payment page with the registered cards and the parsed price. Its
		/// success callback refills the charge fields with the client code, a fresh timestamp,
		/// precioCambio and tipoCobro "C". It then reads the payment result by its runtime type.
		/// </summary>
		private void createGenericPage (RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasPGP, 
                                            string precio_paquete, RequestCambiarDireccionDTH.PostData postData)
		{
			PagoGenericoPage pagoPage = Instantiate<PagoGenericoPage> ();
			pagoPage.pagoCorrectoCallback += delegate(object resultado, object extra) {
				postData.cambioVivienda.notificaCobro.codCliente = Session.codCliente;
				postData.cambioVivienda.notificaCobro.fechaPro = DateTime.Now.ToString ("yyMMddHHmmss");
				postData.cambioVivienda.notificaCobro.monto = ((precioCambio != null) ? precioCambio : string.Empty);
				postData.cambioVivienda.notificaCobro.tipoCobro = "C";
				
				// A card-payment result carries its authorisation in respAcreditacion. In that
				// case extra is cast to TarjetaTokenizadaModel, and the last four characters of
				// its card number become pan.
				if (resultado.GetType ().Equals (typeof(RequestPagoTarjetaAfiliadaDTH.RootObject))) {
					RequestPagoTarjetaAfiliadaDTH.RootObject rootPago = (RequestPagoTarjetaAfiliadaDTH.RootObject)resultado;
					postData.cambioVivienda.notificaCobro.numAut = rootPago.respAcreditacion.autorizacion;
					postData.cambioVivienda.notificaCobro.codResolucion = rootPago.respAcreditacion.codResolucion;
					postData.cambioVivienda.notificaCobro.desResolucion = rootPago.respAcreditacion.desResolucion;
					TarjetaTokenizadaModel modelo = (TarjetaTokenizadaModel)extra;
					postData.cambioVivienda.notificaCobro.pan = modelo.numeroTarjeta.Substring (modelo.numeroTarjeta.Length - 4);
				} else {
					// A string result is treated as a URI from which a log id is taken. An empty
					// id or "-1" stops here. Otherwise the charge details come from the
					// payment-info service, and the change is then posted.
					if (resultado.GetType ().Equals (typeof(string))) {
						string given_uri = resultado as string;
						if (!string.IsNullOrEmpty (given_uri)) {
							string logId = MyHelpers.getLogId (given_uri);
							if (!string.IsNullOrEmpty (logId) && !logId.Equals ("-1")) {
								RequestInfoPagoPGP requestInfoPago = null;
								requestInfoPago = new RequestInfoPagoPGP (Urls.getUrlObtenerInfoPagoPGP (logId), delegate() {
									RequestInfoPagoPGP.RootObject rootInfoPago = requestInfoPago.rootObject as RequestInfoPagoPGP.RootObject;
									postData.cambioVivienda.notificaCobro.codResolucion = rootInfoPago.respuestaCobroPGP.codResolucion;
									postData.cambioVivienda.notificaCobro.desResolucion = rootInfoPago.respuestaCobroPGP.desResolucion;
									postData.cambioVivienda.notificaCobro.numAut = rootInfoPago.respuestaCobroPGP.numAut;
									postData.cambioVivienda.notificaCobro.pan = rootInfoPago.respuestaCobroPGP.pan;
									realizarCambioDeVivienda (postData);
								}, new EtiquetasModel (CodPantalla.contratacionDTH, "etiquetaRealizandoCobro").valor);
							}
						}
					}
				}
			};
			// The price is parsed with the invariant culture, so "19.90" is read as 19.9 whatever
			// decimal separator the device uses.
			pagoPage.createForDTH (rootTarjetasPGP, string.Empty, double.Parse (precio_paquete, System.Globalization.CultureInfo.InvariantCulture));
			Navigation.navigateForwardTo (pagoPage);
		}

		/// <summary>
		/// Posts the finished change payload as JSON while a loading message shows. When the
		/// success notice is dismissed, navigation returns to the page index held in
		/// Bootstrap.Script.NavigateBackToPageIndex.
		/// </summary>
		private void realizarCambioDeVivienda (RequestCambiarDireccionDTH.PostData postData)
		{
			new RequestCambiarDireccionDTH (Urls.getUrlCambioViviendaDTH (), delegate() {
				MyMessageBox messageBoxConfirmacion = MyMessageBox.Notification (
				                                                                 new EtiquetasModel (CodPantalla.contratacionDTH, "msgExitoCambioVivienda").valor, "Aceptar", "Cybeno", null);
				messageBoxConfirmacion.Callback += delegate(bool responseCambio) {
					Navigation.navigateBackwardToPageIndex (Bootstrap.Script.NavigateBackToPageIndex, true);
				};				
			}, LitJson.JsonMapper.ToJson (postData), new EtiquetasModel (CodPantalla.contratacionDTH, "cargandoCambioVivienda").valor);
		}

	}
}
