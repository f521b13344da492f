/*
 * Builds the login screen, which has a header with a menu icon, a logo, a localized title, an
 * identifier field that shows a placeholder until tapped, a Continue button and an optional
 * registration button. On Continue the form validators run. An email goes to the confirmation
 * page, while a number of the country's exact length opens a web view on an OpenID Connect
 * authorization endpoint with a random state and nonce. A returned code whose state matches goes
 * to getMCToken, which exchanges it for tokens and then calls loginInfoCliente to load permissions
 * and open the main menu. The identificador and redirectUri fields carry data between these steps,
 * so create must run first.
 */
using System;
using Gui3D;
using Gui3D.Base;
using Scripts.Controls;
using UnityEngine;
using Gui3D.Controls;
using System.Text;
using Scripts.MyLibs;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using System.Collections.Generic;

namespace Scripts.Pages {
	public class LoginUsuario : Page {
		private MyColorButton registroButton;
		private MyColorButton continuarButton;
		/// <summary>
		/// pantalla supplies this page's labels; pantallaLoginMC is read only for the loading text
		/// in loginInfoCliente.
		/// </summary>
		private PantallaModel pantallaLoginMC, pantalla;
		/// <summary>
		/// Created on the first number login and destroyed once it reports a result, so a later
		/// attempt builds a new one.
		/// </summary>
		private MyWebView mobileConnect;
		/// <summary>
		/// Set just before the web view opens and sent again as redirect_uri in getMCToken, because
		/// OAuth 2.0 requires the token request to repeat the value used in the authorization
		/// request.
		/// </summary>
		private string  redirectUri;
		/// <summary>
		/// Read by both validators, the Continue handler and loginInfoCliente, so its Text is the
		/// single source of the typed identifier.
		/// </summary>
		private MyCybenoTextInput identificador;

		public override void activateAll() {
			base.activateAll();
			correctCenter();
		}
		public override void navigatedBackToPage() {
			base.navigatedBackToPage();
			Bootstrap.Script.topBar.Hidden = true;
			correctCenter();
		}
		public override void navigatedToPage() {
			base.navigatedToPage();
			// The top bar stays hidden while this page is shown, both on first arrival and on
			// return.
			Bootstrap.Script.topBar.Hidden = true;
			correctCenter();
		}
		public override void navigatedBackFromPage(bool destroy) {
			// Brings back the bar hidden on arrival before the base class handles leaving.
			Bootstrap.Script.topBar.Hidden = false;
			base.navigatedBackFromPage(destroy);
		}
		public override void correctCenter(bool animated = false) {
			base.correctCenter(animated);
			// After the base centering, x and y are forced to zero while z is kept, which pins the
			// page to its parent's origin.
			gameObject.transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
		}
		/// <summary>
		/// Prefill priority for the identifier is correoRegistrado when given, then a non-blank
		/// Session.email, then the placeholder.
		/// </summary>
		public void create(string correoRegistrado = null) {
			Session.clearCybenoTvState();

			pantalla = new PantallaModel(CodPantalla.login);
			pantallaLoginMC = new PantallaModel(CodPantalla.loginMC);

			init();
			var formulario = new Form();

			var mainStack = MyGameObject.Instantiate<VerticalStack>();
			mainStack.ActualDimentions = Helpers.getScreenWorldDimentions();
			mainStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			var topStack = MyGameObject.Instantiate<VerticalStack>();

			var header = MyGameObject.Instantiate<HorizontalStack>();
			var headerForm = MyGameObject.Instantiate<HorizontalStack>();

			var hamburgerIcon = MyGameObject.Instantiate<Image>();
			hamburgerIcon.createFromResources("Textures/ElrevanTextures/Icons/hamburger_icon", 0.09f);
			hamburgerIcon.MarginProperty.Top = 0f;
			hamburgerIcon.MarginProperty.Right = 0.05f;
			hamburgerIcon.createColiderBackground();
			// The collider becomes a 0.2 cube, so the tap area is larger than the icon drawn at
			// 0.09.
			hamburgerIcon.GetComponentInChildren<BoxCollider>().size = Vector3.one * 0.2f;
			hamburgerIcon.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				MyLeftMenuBar.Instance.IsShown = true;
			};

			var formTitle = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			// The title fills the row left beside the icon. For example, a screen 2.0 wide with a
			// 0.09 wide icon, no left margin and a 0.05 right margin gives 2.0 - 0.09 - 0 - 0.05 =
			// 1.86.
			formTitle.create(string.Empty, Helpers.getScreenWorldDimentions().x - hamburgerIcon.ActualDimentions.x - hamburgerIcon.MarginProperty.Left - hamburgerIcon.MarginProperty.Right, 0.05f, 0);


			header.AddChildren(formTitle);
			header.AddChildren(hamburgerIcon);
			// Adds 0.1 to the header height to leave extra vertical space below the row.
			header.ActualDimentions = new Vector3(header.ActualDimentions.x, header.ActualDimentions.y + 0.1f, header.ActualDimentions.z);
			topStack.AddChildren(header);

			var logoIcon = MyGameObject.Instantiate<EmptySpace>();
			logoIcon.ActualDimentions = Vector3.one * 0.29f;
			logoIcon.setBackground("Textures/ElrevanTextures/Icons/logoCybenoBlanco");
			topStack.AddChildren(logoIcon);

			var title = MyGameObject.Instantiate<CybenoBlackTextBox>();
			string tituloPais = pantalla.getEtiqueta("cybenoTituloPais").valor;
			// A label whose value is a single space is treated as missing, and built-in text is
			// used instead; the same rule applies to every label lookup below.
			if (tituloPais.Equals(" "))
				tituloPais = "Bienvenido a Cybeno";


			title.create(tituloPais, topStack.ActualDimentions.x, 0, 0);
			title.FontColor = new Color(255.0f,255.0f,255.0f);
			title.AligmentMode = CCText.AlignmentMode.Center;
			title.MarginProperty.Top = 0.2f;
			title.MarginProperty.Bottom = 0.2f;
			title.FontSize = 0.09f;
			topStack.AddChildren(title);

			var formStack = MyGameObject.Instantiate<StaticGrid>();
			formStack.create(1, 1);

			string identificadorPlaceholder = pantalla.getEtiqueta("placeHolderIdentificador").valor;
			if (identificadorPlaceholder.Equals(" ")) {
				string caracterN = "ú";
				identificadorPlaceholder = "N" + caracterN + "mero o Email";
			}
			identificador = MyGameObject.Instantiate<MyCybenoTextInput>();
			// Text is cleared only while it still equals the placeholder, so a tap never erases
			// typed input. The error state is cleared on every tap.
			identificador.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				if (identificador.Text.Equals(identificadorPlaceholder)) {
					identificador.FontSize = 0.09f;
					identificador.AligmentMode = CCText.AlignmentMode.Center;
					identificador.Text = string.Empty;
					identificador.FontColor = new Color(0F, 0F, 0F);
				} 
				identificador.clearErrorState();
			};
			identificador.LostFocus += delegate(Gui3D.Base.TextInput sender) {
				// An emptied field gets the gray placeholder back and the user is prompted. This
				// also means the RequiredValidator sees the placeholder text rather than an empty
				// string.
				if (identificador.Text.Equals(string.Empty)) {
					identificador.FontSize = 0.06f;
					identificador.InputTypeProperty = TextInput.InputType.AlphaNumeric;
					identificador.Text = identificadorPlaceholder;
					identificador.FontColor = MyColors.grayInput;
					string caracterN = "ú";
					string ingreseNumeroEmail = pantalla.getEtiqueta("ingreseNumeroEmail").valor;
					if(ingreseNumeroEmail.Equals(" "))
						ingreseNumeroEmail = "Ingrese N" + caracterN + "mero Cybeno o Email";
					MyMessageBox.Notification(ingreseNumeroEmail, "Aceptar", "Cybeno");
				}
			};
			identificador.create(MyCybenoTextInput.BackgroundColor.White);
			identificador.FontSize = 0.100f;
			// This value is replaced by one of the three branches below; the branch for
			// correoRegistrado keeps this font size and color.
			identificador.Text = string.Empty + identificadorPlaceholder.ToString().Trim();
			identificador.AligmentMode = CCText.AlignmentMode.Center;
			identificador.InputTypeProperty = TextInput.InputType.AlphaNumeric;
			identificador.FontColor = MyColors.grayInput;
			identificador.ActualDimentions = new Vector3(8, 0.17f, 0);

			if (correoRegistrado != null) {
				identificador.Text = correoRegistrado;
			} else if (!Session.email.Equals(null) && !Session.email.Equals(string.Empty) && !Session.email.Equals(" ")) {
				identificador.FontSize = 0.09f;
				identificador.InputTypeProperty = TextInput.InputType.AlphaNumeric;
				identificador.FontColor = MyColors.grayInput;
				identificador.AligmentMode = CCText.AlignmentMode.Center;
				identificador.FontColor = new Color(0.0f, 0.0f, 0.0f);
				identificador.Text = Session.email;
			}
			else {
				identificador.FontSize = 0.06f;
				identificador.AligmentMode = CCText.AlignmentMode.Center;
				identificador.Text = identificadorPlaceholder;
			}
				

			var identificadorStack = MyGameObject.Instantiate<StaticGrid>();
			identificadorStack.create(2, 1);

			var userIcon = MyGameObject.Instantiate<Image>();
			userIcon.ActualDimentions = new Vector3(0.04f, 0.04f, 0f);
			userIcon.createFromResources("Textures/ElrevanTextures/Icons/user-icon", 0.08f);
			userIcon.MarginProperty.Right = 0.05f;

			identificadorStack.addChildren(0, 0, userIcon);
			identificadorStack.addChildren(1, 0, identificador);

			identificadorStack.MarginProperty.Bottom = 0.48f;
 			headerForm.AddChildren(identificadorStack);

			topStack.AddChildren(headerForm);

			// Country lookup keyed by codPais for generarStackRegistro; Dictionary.Add throws if
			// two countries share a code.
			var paisDictionary = new Dictionary<int, PaisesModel>();
			var paises = PaisesModel.getPaises();
			foreach (var paisItem in paises)
				paisDictionary.Add(paisItem.codPais, paisItem);
				
			topStack.AddChildren(formStack);
			topStack.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

			mainStack.AddChildren(topStack);

			// Both validators are attached to the same input: the required check and then the
			// custom check below.
			formulario.addValidator(identificador, new RequiredValidator(pantalla.getEtiqueta("ingreseNumeroEmail").valor));
			//validator personalizado identificador
			formulario.addValidator(identificador, new CustomValidator(delegate() {
				PaisesModel pvm = new PaisesModel(Session.codPais);
				if (Bootstrap.isConvertible(identificador.Text)) {
					if (identificador.Text.Length != pvm.maxNumero ) {
						string numeroCybenoNoValidoTexto = pantalla.getEtiqueta("numeroCybenoNoValido").valor;
						if (numeroCybenoNoValidoTexto.Equals(" ")) {
							string caracterNroSinTilde = "ú";
							string acentoAgudoSinVocal = "á";
							numeroCybenoNoValidoTexto = "N" + caracterNroSinTilde + "mero no v" + acentoAgudoSinVocal + "lido";
						}
						MyMessageBox.Notification(numeroCybenoNoValidoTexto, "Aceptar", "Cybeno");
						return false;
					}
					else
						return true;
				}
				else if (Bootstrap.IsValidEmail(identificador.Text)) {
					return true;
				}
				else if (identificador.Text.Equals("Número Cybeno o Email")) {
					string ingreseNumeroEmail = pantalla.getEtiqueta("ingreseNumeroEmail").valor;
					if (ingreseNumeroEmail.Equals(" ")) {
						string caracterN = "ú";
						ingreseNumeroEmail = "Ingrese N" + caracterN + "mero Cybeno o Email";
					}
					MyMessageBox.Notification(ingreseNumeroEmail, "Aceptar", "Cybeno");
					return false;
				}
				else {
					string emailNoValido = pantalla.getEtiqueta("emailNoValido").valor;
					if (emailNoValido.Equals(" ")) {
						string caracterN = "á";
						emailNoValido = "Email no v" + caracterN + "lido";
					}
					MyMessageBox.Notification(emailNoValido, "Aceptar", "Cybeno");
					return false;
				}
			}, string.Empty));


			string loginContinuar = pantalla.getEtiqueta("btnLoginContinuar").valor;
			if (loginContinuar.Equals(" "))
				loginContinuar = "Continuar";

			var buttonStack = MyGameObject.Instantiate<StaticGrid>();
			buttonStack.create(1, 2);

			continuarButton = MyGameObject.Instantiate<MyColorButton>();
			continuarButton.MarginProperty.Top = 0.105f;
			var continuarText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			continuarText.Text = loginContinuar;
			continuarText.FontSize = 0.065f;
			continuarButton.create(string.Empty, MyColorButton.ButtonColor.Blue, 0.74f);
			continuarButton.AddChildren(continuarText);
			continuarButton.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				// The handler checks the digit length and email format again after validation,
				// because those same tests decide which login route runs.
				if (formulario.isValid()) {
					PaisesModel pvm = new PaisesModel(Session.codPais);
					if (Bootstrap.isConvertible(identificador.Text)) {
						if (identificador.Text.Length != pvm.maxNumero ) {
							MyMessageBox.Notification(pantalla.getEtiqueta("numeroCybenoNoValido").valor, "Aceptar", "Cybeno");
						}
						else if (formulario.isValid()) {
							string url = string.Empty;
							url = MyHelpers.getAuthorizationEndpointMC(Session.codPais);
							// An empty endpoint for the session's country stops the flow with a
							// notification before anything is opened.
							if(string.IsNullOrEmpty(url))
								MyMessageBox.Notification(pantalla.getEtiqueta(string.Empty).valor, "Aceptar", "Cybeno");
							else {
								var msg = MyMessageBox.Loading(pantalla.getEtiqueta("cargando").valor, null, null, "Cybeno", false);
								// Both values are 32 hex digits (format "N"). The closure below
								// captures stateArgument and compares it with the state that comes
								// back.
								var stateArgument = Guid.NewGuid().ToString("N");
								var nonce = Guid.NewGuid().ToString("N");
								this.redirectUri = MyHelpers.getRedirectUrlMC();

								// The login hint is MSISDN%3A followed by the country code and the
								// typed number. For example, codPais 12 and text 34567890 give
								// MSISDN%3A1234567890.
								url += "/?redirect_uri="+Uri.EscapeDataString(this.redirectUri)+"&client_id="+MyHelpers.getClientIdMC()+"&response_type=code&scope=openid%20phone&acr_values=2&state="+stateArgument+"&nonce="+nonce+"&login_hint=MSISDN%3A" + Session.codPais + identificador.Text;

								if (this.mobileConnect == null) {
									var go = new GameObject("MyWebView");
									// Parenting the web view's object to this page ties its
									// lifetime to the page.
									go.transform.parent = this.transform;
									this.mobileConnect = go.AddComponent<MyWebView>();
								}

								this.mobileConnect.OnCompleted += delegate(object webViewSender, Sharer.CompletedEventArgs webViewEventArgs) {
									// Only a non-null result object is handled. It closes the
									// loading box and destroys the web view before the result text
									// is inspected.
									if (webViewEventArgs != null && webViewEventArgs.Object != null) {
										if (msg != null)
											msg.destroy();
									
										var result = (string) webViewEventArgs.Object;
										if (this.mobileConnect != null) {
											Destroy(this.mobileConnect.transform.gameObject);
											this.mobileConnect = null;
										}
										if (!string.IsNullOrEmpty(result)) {
											// A result containing "code" is accepted only when its
											// state equals stateArgument and the code is
											// non-empty. A result reporting an unknown user opens
											// the country's user portal, and anything else shows
											// the authentication error.
											if (result.Contains("code")) {
												var code = MyHelpers.getCodeMobileConnect(result);
												var state = MyHelpers.getStateMobileConnect(result);
												if (state.Equals(stateArgument) && !string.IsNullOrEmpty(code))
													this.getMCToken(code);
												else
													MyMessageBox.Notification(pantalla.getEtiqueta("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
											} else if (result.Contains("Unknown%20user")) {
												Application.OpenURL(MyHelpers.getUserPortalMC(Session.codPais));
											} else
												MyMessageBox.Notification(pantalla.getEtiqueta("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
										} else
											MyMessageBox.Notification(pantalla.getEtiqueta("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
									}
								};
								// The redirect URL is registered before Init starts the view with
								// the built URL.
								this.mobileConnect.setRedirectURL(this.redirectUri);
								this.mobileConnect.Init(this.mobileConnect.gameObject.name, url, string.Empty);

							}
						}
						else {
							MyMessageBox.Notification(formulario.getFirstErrorMessage(), "Aceptar", "Cybeno");
						}
					}
					else if (Bootstrap.IsValidEmail(identificador.Text)) {
						
						// The email route starts app events, shows the bars again, opens the
						// confirmation page with the email and records the download.
						Bootstrap.Script.initAppEvents();
						Bootstrap.Script.hideBars(false);
						Bootstrap.Script.showLoginConfirmacionPage(identificador.Text);
						AppEvents.registrarDescarga();
					}
					else if (identificador.Text.Equals("Número Cybeno o Email")) {
						string ingreseNumeroEmail = pantalla.getEtiqueta("ingreseNumeroEmail").valor;
						if (ingreseNumeroEmail.Equals(" ")) {
							string caracterN = "ú";
							ingreseNumeroEmail = "Ingrese N" + caracterN + "mero Cybeno o Email";
						}
						MyMessageBox.Notification(ingreseNumeroEmail, "Aceptar", "Cybeno");
					}
					else {
						string ingreseNumeroEmail = pantalla.getEtiqueta("ingreseNumeroEmail").valor;
						if (ingreseNumeroEmail.Equals(" ")) {
							string caracterN = "ú";
							ingreseNumeroEmail = "Ingrese N" + caracterN + "mero Cybeno o Email";
						}
						MyMessageBox.Notification(ingreseNumeroEmail, "Aceptar", "Cybeno");
					}
				}
			};
			buttonStack.addChildren(0, 0, continuarButton);
			buttonStack.addChildren(0, 1, generarStackRegistro(Session.codPais, paisDictionary, pantalla));

			var grid2 = MyGameObject.Instantiate<VerticalStack>();
			grid2.ActualDimentions = new Vector3(ActualDimentions.x, ActualDimentions.y - mainStack.ActualDimentions.y - topStack.ActualDimentions.y, ActualDimentions.z);
			grid2.AddChildren(buttonStack);

			mainStack.AddChildren(grid2);

			mainStack.setBackground(Color.white);

			AddChildren(mainStack);
			correctCenter();

			Helpers.setLayerRecursively(gameObject, "AllOrthCameras");
		}
		private HorizontalStack generarStackRegistro(int codPais, Dictionary<int, PaisesModel> paisDictionary, PantallaModel pantalla) {
			// This is true when the login title label for the country is non-blank; it only
			// chooses the width given to create.
			bool sameWidth = new EtiquetasModel(CodPantalla.loginMC, codPais, "titulo").valor.Trim().Length > 0;

			var registroProximoStack = MyGameObject.Instantiate<HorizontalStack>();
			// An empty stack is returned when codPais is 0, the country is not in the dictionary,
			// or its muestraRegistro is not 1, so the button row then holds only Continue.
			if (codPais != 0) {
				if (paisDictionary.ContainsKey(codPais) && paisDictionary[Session.codPais].muestraRegistro == 1) {
					string registrarse = pantalla.getEtiqueta("registrateUsuarioCybeno").valor;
					if (registrarse.Equals(" "))
						registrarse = "Regístrate";

					registroButton = MyGameObject.Instantiate<MyColorButton>();
					var registroText = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
					registroText.Text = registrarse;
					registroText.FontColor = MyColors.greenText;
					// The width passed here is Continue's width or its height, depending on
					// sameWidth. The next line still sets the final size to Continue's full
					// dimensions.
					registroButton.create(string.Empty, MyColorButton.ButtonColor.White, sameWidth ? continuarButton.ActualDimentions.x : continuarButton.ActualDimentions.y);
					registroButton.ActualDimentions = new Vector3(continuarButton.ActualDimentions.x, continuarButton.ActualDimentions.y, continuarButton.ActualDimentions.z);
					registroButton.setFontColor(MyColors.greenText);
					registroButton.AddChildren(registroText);
					registroButton.MarginProperty.Top = 0.08f;

					// The tap opens registration with no phone number, not migrated and no name or
					// email prefilled.
					registroButton.TapEvent += delegate(MyGameObject sender, EventArgs e) {
						PaisesModel p = new PaisesModel(codPais);
						registrarUsuario(string.Empty, false, p.codPais);
					};
					registroProximoStack.AddChildren(registroButton);
				}
			}
			return registroProximoStack;
		}
		private void registrarUsuario(string numTelefono, bool esMigrado, int codPais, string nombre = null, string apellido = null, string correo = null) {
			// A codPais of 0 does nothing. Otherwise the code is stored in Session before the
			// registration page is built and shown with a horizontal slide.
			if (codPais != 0) {
				Session.codPais = codPais;
				RegistroUsuario registroUsuario = MyGameObject.Instantiate<RegistroUsuario>();
				registroUsuario.create(numTelefono, esMigrado, nombre, apellido, correo);
				Navigation.navigateForwardTo(registroUsuario, Navigation.Effect.HorizontalSlide);
			}
		}
		/// <summary>
		/// Requests permissions for the number still in identificador. On success the number
		/// becomes both telefono and numeroPiloto, the login is recorded, the main menu opens, and
		/// the title and menu bar are refreshed.
		/// </summary>
		public void loginInfoCliente() {
			var requestPermisos = new RequestAutenticarInfoClientePermisos(Urls.getUrlPermisosEmpresasMobileConnect(identificador.Text),delegate() {
				Session.telefono = identificador.Text;
				Session.numeroPiloto = identificador.Text;
				AppEvents.registrarLogin(Session.telefono);
				Bootstrap.Script.navigateMain(MyGameObject.Instantiate<MenuPrincipalMain>());
				Bootstrap.Script.cargarTelefonoTitulo();
				Bootstrap.Script.reinitializeMenuBar();
			}, pantallaLoginMC.getEtiqueta("cargando").valor, true);
		}
		/// <summary>
		/// Exchanges an authorization code for tokens and calls loginInfoCliente only when the
		/// response is complete.
		/// </summary>
		private void getMCToken(string code) {
			// Declared before assignment so the callback below can read the request's rootObject
			// through the captured variable.
			RequestMobileConnectAuthorizationToken requestToken =  null;
			var headers = new Dictionary<string,string>();
			var clientIdMC =  MyHelpers.getClientIdMC();
			var clientSecretMC = MyHelpers.getClientSecretMC();
			// Basic credentials are Base64 of "id:secret" in UTF-8. For example, id "a" and secret
			// "b" give "a:b", which encodes to YTpi, so the header is "Basic YTpi".
			var authorization = clientIdMC + ":" + clientSecretMC;
			byte[] textBytes = System.Text.Encoding.UTF8.GetBytes (authorization);
			var authorizationBase64 = Convert.ToBase64String (textBytes);
			var authorizationValue = "Basic "+authorizationBase64;
			headers.Add("Authorization", authorizationValue);
			headers.Add("Content-Type", "application/x-www-form-urlencoded");

			// The form body carries the code, the authorization_code grant type and the same
			// redirectUri used for the authorization request.
			var content = new Dictionary<string, string>();
			content.Add("code", code);
			content.Add("grant_type", "authorization_code");
			content.Add("redirect_uri", this.redirectUri);
			requestToken = new RequestMobileConnectAuthorizationToken(MyHelpers.getTokenEndpointMC(Session.codPais),delegate() {
					var result = (RequestMobileConnectAuthorizationToken.RootObject)requestToken.rootObject;
					if (result != null) {
						// Access, token type and ID token must all be non-empty. Only then is the
						// session marked as a Mobile Connect login and the permissions request
						// started.
						if (!string.IsNullOrEmpty(result.access_token) && !string.IsNullOrEmpty(result.token_type) && !string.IsNullOrEmpty(result.id_token)) {
							Session.SesionConMC = true;
							this.loginInfoCliente();
						} else {
							MyMessageBox.Notification(pantalla.getEtiqueta("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
						}
					} else {
						// A null result, such as a response that could not be read, shows the same
						// authentication error as an incomplete one.
						MyMessageBox.Notification(pantalla.getEtiqueta("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
					}
				}, 
				content, 
				pantalla.getEtiqueta("cargando").valor,
				headers);
		}
	}
}
