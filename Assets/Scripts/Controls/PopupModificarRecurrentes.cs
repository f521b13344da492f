/*
 * Builds a modal popup in which the session's phone number can get a new recurring card charge, or
 * have its active one edited or turned off, and sends that choice to the server. The overload that
 * takes affiliated cards turns them into card models and passes them to the main create. The main
 * create decides from the consulted subscriptions whether this is a new setup or an edit, and lays
 * out a grid of dropdowns inside a vertical stack. Saving asks for confirmation, posts a create or
 * update request, may resend it once after a server question, and then closes the popup and
 * navigates back.
 */
using System;
using Gui3D;
using Gui3D.Controls;
using Gui3D.Base;
using UnityEngine;
using Scripts.DataModels;
using System.Collections.Generic;
using Scripts.MyLibs;
using Scripts.JsonModels.Operacion;
using System.Linq;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

namespace Scripts.Controls
{
	using MyColors = Scripts.MyLibs.MyStyle.MyColors;

	public class PopupModificarRecurrentes : MyGameObject
	{


		/// <summary>
		/// Full-screen dimming layer made in create. correctCenter dereferences it, so
		/// correctCenter can only run after create has built it.
		/// </summary>
		private BlackTransparentBackground background;
		/// <summary>
		/// Holds the form validators, of which only the card dropdown registers one. The save
		/// button checks it before any confirmation or request.
		/// </summary>
		private Form formulario;

		private readonly float marginTop = 0.02f;
		private readonly float marginBottom = 0.02f;

		private readonly float fontSize = 0.085f;
		/// <summary>
		/// Computed once, when the object is constructed, as 85% of the screen's world-space width.
		/// Example: a screen 2.0 units wide gives 1.7, so the title gets 1.53 and each bottom
		/// button 0.68.
		/// </summary>
		private readonly float width = Helpers.getScreenWorldDimentions ().x * 0.85f;

		/// <summary>
		/// Layer name applied to the whole popup hierarchy in correctCenter and to the form stack
		/// in create.
		/// </summary>
		private readonly string layer ="AllOrthCameras";

		public PopupModificarRecurrentes() : base()
		{

		}

		/// <summary>
		/// Re-centres through the base class first, then overrides the depth: the background goes
		/// to local z 12 and the popup to z 100, keeping the x and y from the base call. The layer
		/// is reapplied so that every child added during create shares it.
		/// </summary>
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter (animated);

			background.transform.localPosition = new Vector3 (0, 0, 12);
			Helpers.setLayerRecursively (gameObject, layer);
			gameObject.transform.localPosition = new Vector3 (gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 100);
		}

		/// <summary>
		/// Builds the whole popup. tarjetas may be null or empty and the subscription list may be
		/// null, but consultaCobroRecurrenteRootObject itself is dereferenced, so it must not be
		/// null.
		/// </summary>
		public void create(List<TarjetaTokenizadaModel> tarjetas, RequestConsultarPagoRecurrente.RootObject consultaCobroRecurrenteRootObject)
		{
			PantallaModel pantalla = new PantallaModel(CodPantalla.suscripcionesPagoRecurrente);

			// isNew stays true when there is no subscription list, or when no entry has
			// numTelefonoDestino (compared as text) equal to Session.telefono and a state of
			// ACTIVO in any letter case. Example: entries {id 3, same phone, "Activo"} and {id 8,
			// same phone, "INACTIVO"} give isNew false and select id 3. If every entry is for
			// other phones, isNew stays true and suscripcion stays null.
			bool isNew = true;
			RequestConsultarPagoRecurrente.Suscripcion suscripcion = null;
			if (consultaCobroRecurrenteRootObject.suscripcion != null) {
				isNew = !consultaCobroRecurrenteRootObject.suscripcion.Any (x => 
					x.numTelefonoDestino.ToString ().Equals (Session.telefono) 
					&& x.descripcionEstado != null && x.descripcionEstado.ToUpperInvariant ().Equals ("ACTIVO") 
				);

				if (!isNew) {

					// This selection applies the same state filter, so it takes the highest id among
					// the active subscriptions for this phone.
					// First() cannot throw here because the Any check already proved at least one
					// match.
					suscripcion = consultaCobroRecurrenteRootObject.suscripcion.Where(x => 
						x.numTelefonoDestino.ToString ().Equals (Session.telefono)
						&& x.descripcionEstado != null && x.descripcionEstado.ToUpperInvariant ().Equals ("ACTIVO")
					).OrderByDescending(x => 
						x.id
					).First();
				
				}
				
			}

			// The background covers the full screen world dimensions and is the first child added,
			// so it sits behind the stack added at the end.
			background = MyGameObject.Instantiate<BlackTransparentBackground>();
			background.create(Helpers.getScreenWorldDimentions());
			background.BackgroundColor = global::MyColors.TransparentBlack;
			AddChildren(background);

			// Top-aligned vertical stack holding, in the order they are added, the close button,
			// the title, the form grid and the button row.
			var horizontalStack = MyGameObject.Instantiate<VerticalStack> ();
			horizontalStack.VerticalAligment = Gui3D.Controls.VerticalStack.VerticalAligmentOption.Top;


			formulario = new Form ();

			//----------------------------Button close
			EmptySpace closeButton = MyGameObject.Instantiate<EmptySpace>();
			closeButton.ActualDimentions = new Vector3 (0.1f,0.1f,0.1f);
			closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
			closeButton.createColiderBackground();
			// Closing only destroys this popup's gameObject; nothing is sent to the server.
			closeButton.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				GameObject.Destroy(gameObject);
			};

			closeButton.MarginProperty.Top = marginTop;
			// Negative right margin that scales with width. With width 1.7 it is -1.57.
			closeButton.MarginProperty.Right = -width+0.13f;

			horizontalStack.AddChildren(closeButton);

			//----------------------------Titulo
			CybenoWhiteTextBox titulo = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			titulo.create(pantalla.getEtiqueta("titulo").valor, width*0.9f);
			titulo.FontSize = fontSize;
			titulo.AligmentMode = CCText.AlignmentMode.Center;
			titulo.MarginProperty.Bottom = marginBottom;
			titulo.FontColor = MyColors.darkGrayText;

			// These two assignments replace the margins set above, so the title ends up with top
			// 0.1 and bottom 0.15 and the earlier marginBottom value does not apply.
			titulo.MarginProperty.Top = 0.1f;
			titulo.MarginProperty.Bottom = 0.15f;
			horizontalStack.AddChildren(titulo);

			//----------------------------Botones nuevo y cancelar
			HorizontalStack horizontalButtonsStack = MyGameObject.Instantiate<HorizontalStack> ();
			horizontalButtonsStack.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Bottom;
			horizontalButtonsStack.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Center;

			MyColorButton buttonMisFormasDePago = MyGameObject.Instantiate<MyColorButton>();
			buttonMisFormasDePago.create(pantalla.getEtiqueta("botonMisFormasDePago").valor, MyColorButton.ButtonColor.Green, width*0.4f);
			// There are three outcomes. A session without an account but with SesionConMC is
			// offered registration, and the early return leaves the popup open. A DTH prepaid
			// login first fetches automatic debit data and then opens the payment methods page
			// with it. Every other session opens that page with null.
			buttonMisFormasDePago.TapEvent += delegate(MyGameObject sender, EventArgs e) {

				if(!Session.tieneCuentaEnELREVAN && Session.SesionConMC){
										
					var msgPopUp = MyMessageBox.Question (((new EtiquetasModel (CodPantalla.barraNavegacion, "necesitaCrearCuenta")).valor));
					msgPopUp.Callback += delegate(bool response) {
						if(response)
						{
							RegistroUsuario registroUsuario = MyGameObject.Instantiate<RegistroUsuario>();
							registroUsuario.create(Session.telefono, false, "", "", "", registroMC:true);
							Navigation.navigateForwardTo(registroUsuario, Navigation.Effect.Default);
						}
					};

					return;
				}
				else if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
				{
					// Declared as null first because C# rejects using an unassigned local inside
					// the lambda of its own initializer, and the callback needs requestDA to read
					// the response.
					RequestConsultaDebitoAutomaticoDTH requestDA=null;
					requestDA = new RequestConsultaDebitoAutomaticoDTH(Urls.getUrlObtenerDebitoAutomaticoDTH(), delegate() {

						RequestConsultaDebitoAutomaticoDTH.RootObject rootObject = requestDA.rootObject as RequestConsultaDebitoAutomaticoDTH.RootObject;
						MisFormasPagoPage misFormasPagoPage = MyGameObject.Instantiate<MisFormasPagoPage>();

						misFormasPagoPage.create(tarjetas, rootObject);
						closeButton.OnTap();//super hack
						
						Navigation.navigateForwardTo(misFormasPagoPage, Navigation.Effect.Default);

					},RequestConsultaDebitoAutomaticoDTH.getPostRootString(),(new EtiquetasModel(CodPantalla.contratacionDTH,"cargandoDebitoAutomatico")).valor );
				}
				else 
				{
					MisFormasPagoPage misFormasPagoPage = MyGameObject.Instantiate<MisFormasPagoPage>();
					misFormasPagoPage.create(tarjetas, null);
					closeButton.OnTap();//super hack

					
					Navigation.navigateForwardTo(misFormasPagoPage, Navigation.Effect.Default);
				}
			};
			buttonMisFormasDePago.MarginProperty.Right = 0.05f;
			horizontalButtonsStack.AddChildren(buttonMisFormasDePago);

			MyColorButton buttonGuardar = MyGameObject.Instantiate<MyColorButton>();
			buttonGuardar.create(pantalla.getEtiqueta("botonGuardar").valor, MyColorButton.ButtonColor.Green, width*0.4f);
			buttonGuardar.MarginProperty.Left = 0.05f;
			horizontalButtonsStack.AddChildren(buttonGuardar);
			// Fixes the button row to the full popup width and to the height of the Guardar
			// button.
			horizontalButtonsStack.ActualDimentions = new Vector3 (width,buttonGuardar.ActualDimentions.y,0.01f);

			horizontalButtonsStack.MarginProperty.Top = 0.1f;
			horizontalButtonsStack.MarginProperty.Bottom = 0.1f;

			//----------------------------header del formulario
			var innerFormStackEnd = MyGameObject.Instantiate<VerticalStack> ();
			innerFormStackEnd.VerticalAligment = Gui3D.Controls.VerticalStack.VerticalAligmentOption.Top;

			// Two-column, four-row grid. The first index puts a label in 0 or a control in 1, and
			// the second index picks the row for card, day, hour or, when editing, state. For a
			// new setup row 3 stays empty.
			var grillaDelFormulario = MyGameObject.Instantiate<StaticGrid>();
			grillaDelFormulario.create(2,4);

			StaticGrid.ChildrenSetting primeraColumna = new StaticGrid.ChildrenSetting();
			primeraColumna.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

			float widthLabel = 0.28f;

			CybenoWhiteTextBox labelHeaderTarjeta = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			labelHeaderTarjeta.create(pantalla.getEtiqueta("labelTarjeta").valor, width*widthLabel);
			labelHeaderTarjeta.FontSize = fontSize*0.8f;
			labelHeaderTarjeta.AligmentMode = CCText.AlignmentMode.Left;

			labelHeaderTarjeta.MarginProperty.Top = marginTop;
			labelHeaderTarjeta.MarginProperty.Bottom = marginBottom;
			labelHeaderTarjeta.FontColor = MyColors.darkGrayText;

			grillaDelFormulario.addChildren(0,0,labelHeaderTarjeta);

			//dropdown tarjetas
			List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption>();

			// Only cards whose estado is ACTIVA in any letter case become options, keyed by token
			// and shown by their mask. A null or empty list gives no options.
			if (tarjetas != null && tarjetas.Count > 0) {
				foreach (var tarjeta in tarjetas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA"))) {
					options.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.mascara, tarjeta));
				}
			}

			// Defaults to the first active card, or to an empty key when there are none.
			string chosenTarjetaKey = options.Count>0? options[0].key : string.Empty; 

			// When editing, the subscription's card stays selected if it is still among the active
			// options. If it is not, the next check warns the user and the first active card stays
			// chosen, so saving would send that card instead. With zero options neither branch
			// runs and no warning appears.
			if (!isNew && options.Count > 0 && suscripcion != null && suscripcion.token_tarjeta_afiliada != null && options.Any(x => x.key.Equals(suscripcion.token_tarjeta_afiliada)))
			{
				chosenTarjetaKey = options.First(x => x.key.Equals(suscripcion.token_tarjeta_afiliada)).key;
			}
			if (!isNew && options.Count > 0 && suscripcion != null && suscripcion.token_tarjeta_afiliada != null && !options.Any(x => x.key.Equals(suscripcion.token_tarjeta_afiliada)))
			{
				//mostrar notificacion
				MyMessageBox.Notification((new EtiquetasModel (CodPantalla.editarFormasPago, "errorTarjetaEstadoIncorrecto")).valor);
			}
			SingleSpriteDropDown tarjetasDropDown = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(options, chosenTarjetaKey, null, BaseSpriteDropDown.ButtonConfiguration.MediumWhite);
			tarjetasDropDown.setKey(chosenTarjetaKey);
			tarjetasDropDown.MarginProperty.Top = marginTop;
			tarjetasDropDown.labelColor = MyColors.blue;
			tarjetasDropDown.textAlignment = CCText.AlignmentMode.Left;
			// The card dropdown is the only control given a validator.
			formulario.addValidator(tarjetasDropDown, new RequiredValidator(pantalla.getEtiqueta("errorTarjetaRequerida").valor));
			grillaDelFormulario.addChildren(1,0,tarjetasDropDown);

			labelHeaderTarjeta = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			labelHeaderTarjeta.create(pantalla.getEtiqueta("labelDias").valor, width*widthLabel);
			labelHeaderTarjeta.FontSize = fontSize*0.8f;
			labelHeaderTarjeta.AligmentMode = CCText.AlignmentMode.Left;

			labelHeaderTarjeta.MarginProperty.Top = marginTop;
			labelHeaderTarjeta.MarginProperty.Bottom = marginBottom;
			labelHeaderTarjeta.FontColor = MyColors.darkGrayText;

			grillaDelFormulario.addChildren(0,1,labelHeaderTarjeta);


			options = new List<BaseDropDown.DropDownOption>();


			// Each day option pairs a two-digit key with a plain label: i = 5 gives key "05" and
			// label "5", and i = 12 gives "12" and "12". The two-digit key is what gets posted,
			// and it also matches the {0:00} format used to preselect an existing day.
			for (int i = 1; i <= 31; i++) {
				
				if(i<=9)
					options.Add(new BaseDropDown.DropDownOption("0"+i, ""+i));
				else
					options.Add(new BaseDropDown.DropDownOption(""+i, ""+i));
			}

			// A new setup starts on key "01", and an edit preselects the stored day, so
			// dia_recurrencia 7 becomes "07". The ternary reads suscripcion only when isNew is
			// false, which is exactly when it was assigned.
			SingleSpriteDropDown diasDropDown = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(options, isNew? options[0].key : string.Format("{0:00}",suscripcion.dia_recurrencia), null, BaseSpriteDropDown.ButtonConfiguration.MediumWhite);
			diasDropDown.setKey(isNew? options[0].key : string.Format("{0:00}",suscripcion.dia_recurrencia));
			diasDropDown.MarginProperty.Top = marginTop;
			diasDropDown.labelColor = MyColors.blue;
			diasDropDown.textAlignment = CCText.AlignmentMode.Left;
			grillaDelFormulario.addChildren(1,1,diasDropDown);

			// The left-alignment setting is attached only to cell (1,1), the day dropdown.
			grillaDelFormulario.addChildrenSetting(1,1,primeraColumna);

			labelHeaderTarjeta = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			labelHeaderTarjeta.create(pantalla.getEtiqueta("labelHora").valor, width*widthLabel);
			labelHeaderTarjeta.FontSize = fontSize*0.8f;
			labelHeaderTarjeta.AligmentMode = CCText.AlignmentMode.Left;
			labelHeaderTarjeta.MarginProperty.Top = marginTop;
			labelHeaderTarjeta.MarginProperty.Bottom = marginBottom;
			labelHeaderTarjeta.FontColor = MyColors.darkGrayText;
			grillaDelFormulario.addChildren(0,2,labelHeaderTarjeta);


			options = new List<BaseDropDown.DropDownOption>();
			// Hour options come from the session's country code, keyed by the hour in two digits
			// and labelled with the model's formato. The new case reads options[0], so this list
			// must contain at least one entry.
			List<HorasPaquetesModel> horas = HorasPaquetesModel.getHoras(Session.codPais);
			foreach (var hora in horas) {
					options.Add(new BaseDropDown.DropDownOption(string.Format("{0:00}",hora.hora), hora.formato));
			}

			// An edit preselects hora_recurrencia in the same format, so 9 becomes "09". That
			// matches a key only if getHoras supplies that hour.
			SingleSpriteDropDown horaDropDown = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(options, isNew? options[0].key : string.Format("{0:00}",suscripcion.hora_recurrencia), null, BaseSpriteDropDown.ButtonConfiguration.MediumWhite);
			horaDropDown.setKey(isNew? options[0].key : string.Format("{0:00}",suscripcion.hora_recurrencia));
			horaDropDown.MarginProperty.Top = marginTop;
			horaDropDown.labelColor = MyColors.blue;
			horaDropDown.textAlignment = CCText.AlignmentMode.Left;
			grillaDelFormulario.addChildren(1,2,horaDropDown);


			//estado
			SingleSpriteDropDown estadoDropDown=null;
			// The state row exists only when editing. estadoDropDown stays null for a new setup,
			// and the save handler reads it only on the edit branch.
			if(!isNew)
			{
				labelHeaderTarjeta = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				labelHeaderTarjeta.create(pantalla.getEtiqueta("labelEstado").valor, width*widthLabel);
				labelHeaderTarjeta.FontSize = fontSize*0.8f;
				labelHeaderTarjeta.AligmentMode = CCText.AlignmentMode.Left;
				labelHeaderTarjeta.MarginProperty.Top = marginTop;
				labelHeaderTarjeta.MarginProperty.Bottom = marginBottom;
				labelHeaderTarjeta.FontColor = MyColors.darkGrayText;
				grillaDelFormulario.addChildren(0,3,labelHeaderTarjeta);


				options = new List<BaseDropDown.DropDownOption>();
				// Key "1" means active and "0" inactive. The save handler picks its confirmation
				// text and request fields from this key. Because suscripcion came from the ACTIVO
				// filter, the initial key is "1".
				options.Add(new BaseDropDown.DropDownOption("1", pantalla.getEtiqueta("labelActivo").valor));
				options.Add(new BaseDropDown.DropDownOption("0", pantalla.getEtiqueta("labelInactivo").valor));

				// This comparison ignores letter case, like the ToUpperInvariant test that decided
				// isNew, so a state such as "Activo" preselects "1" (active).
				estadoDropDown = BaseSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(options, suscripcion.descripcionEstado != null && suscripcion.descripcionEstado.ToUpperInvariant().Equals("ACTIVO") ? "1" : "0" , null,  BaseSpriteDropDown.ButtonConfiguration.MediumWhite);
				estadoDropDown.setKey(suscripcion.descripcionEstado != null && suscripcion.descripcionEstado.ToUpperInvariant().Equals("ACTIVO") ? "1" : "0");
				estadoDropDown.MarginProperty.Top = marginTop;
				estadoDropDown.labelColor = MyColors.blue;
				estadoDropDown.textAlignment = CCText.AlignmentMode.Left;
				grillaDelFormulario.addChildren(1,3,estadoDropDown);
			}
	
			innerFormStackEnd.AddChildren(grillaDelFormulario);
			horizontalStack.AddChildren(innerFormStackEnd);

			//---------------------boton primario
			horizontalStack.AddChildren(horizontalButtonsStack);


			// Attached only now because the handler captures the card, day, hour and state
			// dropdowns, which must be declared before a lambda can use them. An invalid form
			// shows the first validator error and sends nothing.
			buttonGuardar.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				if(formulario.isValid())
				{
					// New setup: the confirmation shows the chosen day's label in place of @valor
					// (for example "5", not the key "05"). The create request that follows carries
					// no subscription id and no state.
					if(isNew)
					{
						var question = MyMessageBox.Question(pantalla.getEtiqueta("mensajeConfirmacionActivacion").valor.Replace("@valor",diasDropDown.ChosenValue));
						question.Callback += delegate(bool response) {
							if(response)
							{
								RequestCrearPagoRecurrente.PostRootObject post = new RequestCrearPagoRecurrente.PostRootObject();
								post.canal = "ELREVAN";
								post.codArea = Session.codPais+"";
								post.correoElectronico = Session.email;
								post.diaInicioSuscripcion = diasDropDown.chosenKey;
								post.horaInicioSuscripcion = horaDropDown.chosenKey;
								post.numTelefono = Session.telefono;
								post.numTelefonoDestino = Session.telefono;

								post.tarjetaCredito = new RequestCrearPagoRecurrente.TarjetaCredito();
								post.tarjetaCredito.mascaraTarjeta = tarjetasDropDown.ChosenValue;
								post.tarjetaCredito.tokenTarjeta = tarjetasDropDown.chosenKey;
								post.token = Session.token;

								post.version = MyHelpers.versionApp;
								// aplicarHoy starts as "-1". It changes to "1" or "0" only when
								// the server answers with the code checked below and the request
								// is resent.
								post.aplicarHoy = "-1";

								// Assigned after declaration so the callback can read the response
								// from the same variable.
								RequestCrearPagoRecurrente request=null;
								request = new RequestCrearPagoRecurrente(Urls.getUrlCrearCobroRecurrente(), delegate() {

									// If the response object is missing, nothing further happens
									// and the popup stays open.
									if(request!=null && request.rootObject !=null)
									{
										RequestCrearPagoRecurrente.RootObject rootObject = (RequestCrearPagoRecurrente.RootObject)request.rootObject;

										// With this result code, the server's descripcion is shown
										// as a yes/no question. Either answer resends the same
										// post object with a refreshed session token: yes sets
										// aplicarHoy to "1" and no sets it to "0". The changed
										// post is serialized again when requestHoy is built.
										if(rootObject.mensaje.codResultado.Equals("-5555"))
										{
											var msgBox = MyMessageBox.Question(string.Format("{0}", rootObject.mensaje.descripcion));
											msgBox.Callback += delegate(bool retry) {
												post.token = Session.token;//renovar el token
												post.aplicarHoy = retry ? "1" : "0";

												RequestCrearPagoRecurrente requestHoy=null;
												requestHoy = new RequestCrearPagoRecurrente(Urls.getUrlCrearCobroRecurrente(), delegate() {
													
													RequestCrearPagoRecurrente.RootObject rootObjectHoy = (RequestCrearPagoRecurrente.RootObject)requestHoy.rootObject;

													// After the resend, a non-empty idLogTrans with
													// result "-2" or "-3" triggers a payment info lookup
													// and a notification. Any other result destroys the
													// popup and returns to the page index kept by
													// Bootstrap.
													if(!string.IsNullOrEmpty(rootObjectHoy.idLogTrans))
													{
														if(rootObjectHoy.mensaje.codResultado.Equals("-2") || rootObjectHoy.mensaje.codResultado.Equals("-3"))
														{
															RequestInfoPagoPGP requestInfoPago=null;
															requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(rootObjectHoy.idLogTrans,Session.codPais,Session.telefono,Session.email),delegate() {
																
																RequestInfoPagoPGP.RootObject rInfoPagoPGP = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;

																string msg = string.Empty;

																// The message is the activation label followed by
																// the payment resolution text. If the info response,
																// its respuestaCobroPGP or its desResolucion is
																// null, the generic error label plus
																// MyHelpers.codResultadoDefault is used instead.
																msg = string.Format("{0} - {1}", (new EtiquetasModel (CodPantalla.suscripcionRecargas, "cobroRecurrenteActivado")).valor, (rInfoPagoPGP!=null && rInfoPagoPGP.respuestaCobroPGP !=null && rInfoPagoPGP.respuestaCobroPGP.desResolucion!=null ? rInfoPagoPGP.respuestaCobroPGP.desResolucion : (new EtiquetasModel (CodPantalla.errores, "errorResp")).valor+" MSJ: "+MyHelpers.codResultadoDefault));
															
																MyMessageBox.Notification(msg);
																// This create branch goes back one page without
																// destroying the popup itself, while the matching
																// update branch destroys it and returns to the
																// stored page index.
																Navigation.navigateBackward(Navigation.Effect.Default);

															},(new EtiquetasModel (CodPantalla.suscripcionRecargas,"mensajeCargando")).valor);

														}
														else
														{
															GameObject.DestroyImmediate(this.gameObject);
															Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
														}
														
													}
													else
													{
														GameObject.DestroyImmediate(this.gameObject);
														Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
													}
													

												},LitJson.JsonMapper.ToJson(post),pantalla.getEtiqueta("mensajeCargando").valor);
											};

										}
										else
										{
											// Any first response other than the question code
											// closes the popup at once and returns to the stored
											// page index.
											GameObject.DestroyImmediate(this.gameObject);
											Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
										}
									}
								

								},LitJson.JsonMapper.ToJson(post),pantalla.getEtiqueta("mensajeCargando").valor);
							}
						};
					}
					else
					{

						// Edit: the confirmation is the activation text with the day label when
						// the state key is "1", and the deactivation text otherwise.
						string message = string.Empty;

						message = estadoDropDown.chosenKey.Equals("1") ? pantalla.getEtiqueta("mensajeConfirmacionActivacion").valor.Replace("@valor",diasDropDown.ChosenValue) : pantalla.getEtiqueta("mensajeConfirmacionDesactivacion").valor;
						var question = MyMessageBox.Question(message);
						question.Callback += delegate(bool response) {
							if(response)
							{
								RequestCrearPagoRecurrente.PostRootObject post = new RequestCrearPagoRecurrente.PostRootObject();
								post.numTelefono = Session.telefono;
								post.numTelefonoDestino = Session.telefono;
								post.correoElectronico = Session.email;
								post.codArea = Session.codPais+"";

								// Sends the id of the subscription picked when the popup was
								// built.
								post.idSuscripcionPago = suscripcion.id+"";
								post.canal = "ELREVAN";

								post.version = MyHelpers.versionApp;
								post.token = Session.token;
								post.aplicarHoy = "-1";
								// Deactivating sends estadoSuscripcion INACTIVO and no day or
								// hour. Keeping the subscription active sends the chosen day and
								// hour and leaves estadoSuscripcion unset. The card fields are
								// sent in both cases.
								if(estadoDropDown.chosenKey.Equals("0"))
								{
									post.estadoSuscripcion = "INACTIVO";
								}
								else
								{
									post.diaInicioSuscripcion = diasDropDown.chosenKey;
									post.horaInicioSuscripcion = horaDropDown.chosenKey;
								}

								post.tarjetaCredito = new RequestCrearPagoRecurrente.TarjetaCredito();
								post.tarjetaCredito.mascaraTarjeta = tarjetasDropDown.ChosenValue;
								post.tarjetaCredito.tokenTarjeta = tarjetasDropDown.chosenKey;

								RequestCrearPagoRecurrente request=null;
								// Posts to the update URL. The response handling follows the
								// create path, including the question and resend, except in the
								// "-2"/"-3" branch, where the popup is also destroyed and
								// navigation returns to the stored page index after the
								// notification.
								request = new RequestCrearPagoRecurrente(Urls.getUrlActualizarCobroRecurrente(), delegate() {
									
									if(request!=null && request.rootObject !=null)
									{
										RequestCrearPagoRecurrente.RootObject rootObject = (RequestCrearPagoRecurrente.RootObject)request.rootObject;

										if(rootObject.mensaje.codResultado.Equals("-5555"))
										{
											var msgBox = MyMessageBox.Question(string.Format("{0}", rootObject.mensaje.descripcion));
											msgBox.Callback += delegate(bool retry) {
												post.token = Session.token;//renovar el token
												post.aplicarHoy = retry ? "1" : "0";
												
												RequestCrearPagoRecurrente requestHoy=null;
												requestHoy = new RequestCrearPagoRecurrente(Urls.getUrlActualizarCobroRecurrente(), delegate() {
													
													RequestCrearPagoRecurrente.RootObject rootObjectHoy = (RequestCrearPagoRecurrente.RootObject)requestHoy.rootObject;
													
													if(!string.IsNullOrEmpty(rootObjectHoy.idLogTrans))
													{
														if(rootObjectHoy.mensaje.codResultado.Equals("-2") || rootObjectHoy.mensaje.codResultado.Equals("-3"))
														{
															RequestInfoPagoPGP requestInfoPago=null;
															requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(rootObjectHoy.idLogTrans,Session.codPais,Session.telefono,Session.email),delegate() {
																
																RequestInfoPagoPGP.RootObject rInfoPagoPGP = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
																
																string msg = string.Empty;
																
																msg = string.Format("{0} - {1}", (new EtiquetasModel (CodPantalla.suscripcionRecargas, "cobroRecurrenteActivado")).valor, (rInfoPagoPGP!=null && rInfoPagoPGP.respuestaCobroPGP !=null && rInfoPagoPGP.respuestaCobroPGP.desResolucion!=null ? rInfoPagoPGP.respuestaCobroPGP.desResolucion : (new EtiquetasModel (CodPantalla.errores, "errorResp")).valor+" MSJ: "+MyHelpers.codResultadoDefault));
																
																MyMessageBox.Notification(msg);		

																GameObject.DestroyImmediate(this.gameObject);
																Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);

															},(new EtiquetasModel (CodPantalla.suscripcionRecargas,"mensajeCargando")).valor);
															
														}
														else
														{
															GameObject.DestroyImmediate(this.gameObject);
															Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
														}
														
													}
													else
													{
														GameObject.DestroyImmediate(this.gameObject);
														Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
													}

												},LitJson.JsonMapper.ToJson(post),pantalla.getEtiqueta("mensajeCargando").valor);
											};
										}
										else
										{
											GameObject.DestroyImmediate(this.gameObject);
											Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
										}
									}
									
								},LitJson.JsonMapper.ToJson(post),pantalla.getEtiqueta("mensajeCargando").valor);

							}
						};
					}
				}
				else
				{
					//mostrar notificacion
					MyMessageBox.Notification(formulario.getFirstErrorMessage());
				}
			};
			Helpers.setLayerRecursively(innerFormStackEnd.gameObject,layer);

			horizontalStack.setBackground(MyColors.backgroundGray,"Mobile/Particles/Alpha Blended");

			AddChildren(horizontalStack);
			correctCenter(false);
		}

		/// <summary>
		/// Copies each affiliated card into a TarjetaTokenizadaModel, with mascaraTarjeta going to
		/// mascara and tokenTarjeta to token, then calls the main create. A null root, null list or
		/// empty list passes an empty list, which leaves the card dropdown with no options and an
		/// empty key.
		/// </summary>
		public void create(RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject, RequestConsultarPagoRecurrente.RootObject consultaCobroRecurrenteRootObject)
		{
			List<TarjetaTokenizadaModel> tarjetas = new List<TarjetaTokenizadaModel>();
			
			if(tarjetasAfiliadasRootObject!=null && tarjetasAfiliadasRootObject.tarjetas!=null && tarjetasAfiliadasRootObject.tarjetas.Any())
			{
				foreach (var tarjeta in tarjetasAfiliadasRootObject.tarjetas) {
					
					tarjetas.Add(new TarjetaTokenizadaModel(){
						estado = tarjeta.estado,
						mascara = tarjeta.mascaraTarjeta,
						nombreTitular = tarjeta.nombreTitular,
						numeroTarjeta = tarjeta.numeroTarjeta,
						tipoTarjeta = tarjeta.tipoTarjeta,
						token = tarjeta.tokenTarjeta
					});
				}
			}
			
			create (tarjetas, consultaCobroRecurrenteRootObject);
		}

	}
}
