/*
 * Builds a login page that signs the user in with an OpenID Connect authorization-code flow keyed
 * to a typed phone number, then loads the client's permissions and moves to the main menu. create
 * lays out the page and wires its tap handlers; the enter button validates the number and opens a
 * web view on the authorization endpoint, and the web view's completion handler checks the
 * returned state before calling getMCToken. getMCToken exchanges the code for tokens using HTTP
 * Basic client credentials and, when all three tokens come back, calls loginInfoCliente, which
 * fills Session and may ask about notifications. codPais, redirectUri and noMovil are set in
 * create and read later by these callbacks, so create must run before any of them. A help icon
 * toggles a tooltip that hides the number input while it is shown.
 */
using System;
using System.Collections.Generic;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Pages
{
	public class LoginMC : MyPage
	{
		/// <summary>
		/// Screen model for the loginMC screen; every label, error and loading text on the page is
		/// read from it through getEtiqueta.
		/// </summary>
		PantallaModel pantalla;
		/// <summary>
		/// Holds the phone-number grid; it is hidden while the tooltip is shown so the two do not
		/// overlap.
		/// </summary>
		public VerticalStack middleWrapper;
		/// <summary>
		/// Created fresh each time the tooltip is opened and destroyed when it closes, so it only
		/// refers to a live object while mostrandoToolTip is true.
		/// </summary>
		VerticalStack toolTip;
		/// <summary>
		/// Country code parsed in create; it picks the required number length and the endpoint,
		/// portal and notification settings used later.
		/// </summary>
		int codPais;
		public bool mostrandoToolTip = false;
		/// <summary>
		/// Web view for the authorization page, created on the first enter tap and destroyed and
		/// set back to null once it reports a result.
		/// </summary>
		MyWebView mobileConnect;
		/// <summary>
		/// Kept so the token request in getMCToken sends the same redirect_uri as the authorization
		/// request, which the authorization-code exchange requires.
		/// </summary>
		string redirectUri;
		/// <summary>
		/// Its text is the phone number used in the login hint, the permissions URL and the Session
		/// fields.
		/// </summary>
		MyCybenoTextInput noMovil;

		public LoginMC ()
		{
			
		}

		public override void activateAll ()
		{
			base.activateAll ();
			correctCenter ();
		}

		public override void navigatedBackToPage ()
		{
			base.navigatedBackToPage ();
			correctCenter (false);
		}

		public override void navigatedToPage ()
		{
			base.navigatedToPage ();
			correctCenter (false);
		}

		/// <summary>
		/// Every entry point (activation, navigating to or back to the page) ends here, so after
		/// the base centering the page is always pinned at local z 800.
		/// </summary>
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter (animated);
			this.gameObject.transform.localPosition = new Vector3 (0, 0, 800f);
		}

		/// <summary>
		/// codigoPais must be an integer string, since int.Parse throws FormatException otherwise;
		/// the string form is also kept for the login hint and parsed again into Session.codPais on
		/// success.
		/// </summary>
		public void create (string codigoPais)
		{
			codPais = int.Parse (codigoPais);
			pantalla = new PantallaModel (CodPantalla.loginMC);
			init (pantalla.getEtiqueta ("titulo").valor);
			Form formulario = new Form ();

			VerticalStack formWrapper = Instantiate<VerticalStack> ();
			formWrapper.ActualDimentions = Helpers.getScreenWorldDimentions ();
			formWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			VerticalStack topWrapper = Instantiate<VerticalStack> ();
			// The top region takes 70% of the page height and bottomWrapper gets the rest; for a
			// page 2.0 high that is 1.4 and 0.6.
			topWrapper.ActualDimentions = new Vector3 (ActualDimentions.x, ActualDimentions.y * 0.7f, ActualDimentions.z);
			topWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			HorizontalStack menuWrapper = Instantiate<HorizontalStack> ();


			Image menu = Instantiate<Image> ();
			menu.createFromResources ("Textures/ElrevanTextures/Icons/hamburger_icon", 0.09f);
			menu.MarginProperty.Top = 0f;
			menu.MarginProperty.Right = 0.05f;
			menu.createColiderBackground ();
			// The tap collider is set to 0.2 units on each side, independent of the 0.09 image
			// size.
			menu.GetComponentInChildren<BoxCollider> ().size = Vector3.one * 0.2f;
			menu.TapEvent += (sender, e) => {
				MyLeftMenuBar.Instance.IsShown = true;
			};

			CybenoWhiteTextBox textoTituloMenu = Instantiate<CybenoWhiteTextBox> ();
			// The blank title is as wide as the screen minus the icon and its horizontal margins,
			// which pushes the icon to the right edge of the row.
			textoTituloMenu.create (" ", Helpers.getScreenWorldDimentions ().x - menu.ActualDimentions.x - menu.MarginProperty.Left - menu.MarginProperty.Right, 0.05f, 0);

			menuWrapper.AddChildren (textoTituloMenu);
			menuWrapper.AddChildren (menu);
			menuWrapper.ActualDimentions = new Vector3 (menuWrapper.ActualDimentions.x, menuWrapper.ActualDimentions.y + 0.1f, menuWrapper.ActualDimentions.z);

			topWrapper.AddChildren (menuWrapper);

			Images logo = Instantiate<Images> ();
			logo.ActualDimentions = new Vector3 (0.4f, 0.4f, 0);
			logo.setBackground ("Textures/ElrevanTextures/Icons/logoCybenoBlanco", true);
			topWrapper.AddChildren (logo);

			HorizontalStack subtitulo = Instantiate<HorizontalStack> ();
			subtitulo.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
			subtitulo.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;

			CybenoWhiteTextBox accesoSeguro = Instantiate<CybenoWhiteTextBox> ();
			accesoSeguro.create (pantalla.getEtiqueta ("accesoSeguro").valor, ActualDimentions.x * 0.45f, 0, 0);
			accesoSeguro.AligmentMode = CCText.AlignmentMode.Center;
			accesoSeguro.MarginProperty.Top = 0.011f;

			EmptySpace help = Instantiate<EmptySpace> ();
			// The collider is created while the icon is a square of the text's height; the size is
			// then overridden to 0.104.
			help.ActualDimentions = new Vector3 (accesoSeguro.ActualDimentions.y, accesoSeguro.ActualDimentions.y, 0.1f);
			help.setBackground ("Textures/ElrevanTextures/Icons/iconAyuda", true);
			help.createColiderBackground ();
			help.ActualDimentions = new Vector3 (0.104f, 0.104f, 0.1f);
			help.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Center;
			help.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Center;
			help.Hidden = false;
			help.menuPlaceHolder = help.gameObject;
			// Toggle: when the tooltip is open, this shows the number input again and destroys the
			// tooltip; otherwise it hides the input and builds a new tooltip. The same close block
			// is repeated in both buttons.
			help.TapEvent += (sender, e) => {
				if (mostrandoToolTip) {
					middleWrapper.Hidden = false;
					toolTip.deleteAllChildren ();
					toolTip.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
					GameObject.Destroy (toolTip.gameObject);
					mostrandoToolTip = false;
					correctCenter ();
				} else {
					middleWrapper.Hidden = true;
					correctCenter ();
					mostrandoToolTip = true;

					toolTip = Instantiate<VerticalStack> ();

					CybenoWhiteTextBox texto1 = Instantiate<CybenoWhiteTextBox> ();
					texto1.create (pantalla.getEtiqueta ("paso1MobileConnect").valor, ActualDimentions.x * 0.65f, 0.02f, 0);
					texto1.MarginProperty.Top = 0.05f;
					texto1.FontSize = 0.05f;
					texto1.FontColor = Color.black;
					toolTip.AddChildren (texto1);

					CybenoWhiteTextBox texto2 = Instantiate<CybenoWhiteTextBox> ();
					texto2.create (pantalla.getEtiqueta ("paso2MobileConnect").valor, ActualDimentions.x * 0.65f, 0.02f, 0);
					texto2.FontSize = 0.05f;
					texto2.FontColor = Color.black;
					toolTip.AddChildren (texto2);

					CybenoWhiteTextBox texto3 = Instantiate<CybenoWhiteTextBox> ();
					texto3.create (pantalla.getEtiqueta ("paso3MobileConnect").valor, ActualDimentions.x * 0.65f, 0.02f, 0);
					texto3.FontSize = 0.05f;
					texto3.FontColor = Color.black;
					toolTip.AddChildren (texto3);

					// The tooltip is 75% of the page width and 1.75 times the stacked height of
					// its three texts.
					toolTip.ActualDimentions = new Vector3 (ActualDimentions.x * 0.75f, toolTip.ActualDimentions.y * 1.75f, 0.01f);
					toolTip.setBackground ("Textures/ElrevanTextures/Backgrounds/backgroundToolTip", false);
					// The tooltip is shifted left by half the icon width, and its centre is placed
					// half its own height plus a quarter icon height plus 0.01 below the icon
					// centre, so its top edge sits just under the icon.
					toolTip.transform.position = new Vector3 (toolTip.transform.position.x - sender.ActualDimentions.x * 0.5f, sender.transform.position.y - toolTip.ActualDimentions.y * 0.5f - sender.ActualDimentions.y * 0.25f - 0.01f, toolTip.transform.position.z);
					toolTip.correctCenter (true);
					toolTip.transform.parent = this.transform;

					texto1.transform.position = new Vector3 (texto1.transform.position.x, texto1.transform.position.y, 1f);
					texto2.transform.position = new Vector3 (texto2.transform.position.x, texto2.transform.position.y, 1f);
					texto3.transform.position = new Vector3 (texto3.transform.position.x, texto3.transform.position.y, 1f);

					// The page's own layer call at the end of create ran before this tooltip
					// existed, so its objects are moved to the TopOrthCamera layer here.
					Helpers.setLayerRecursively (texto1.gameObject, "TopOrthCamera");
					Helpers.setLayerRecursively (texto2.gameObject, "TopOrthCamera");
					Helpers.setLayerRecursively (texto3.gameObject, "TopOrthCamera");
					Helpers.setLayerRecursively (toolTip.gameObject, "TopOrthCamera");
				}
			};

			subtitulo.AddChildren (accesoSeguro);
			subtitulo.AddChildren (help);
			subtitulo.MarginProperty.Top = 0.1f;
			subtitulo.MarginProperty.Bottom = subtitulo.MarginProperty.Top;


			topWrapper.AddChildren (subtitulo);

			middleWrapper = Instantiate<VerticalStack> ();

			StaticGrid numeros = Instantiate<StaticGrid> ();
			// A 2-by-3 grid, of which only the cells at (0,0) and (1,0) are filled: the label and
			// the input with its hint.
			numeros.create (2, 3);

			// The variable is reused for the number label; the earlier text box stays in
			// subtitulo.
			accesoSeguro = Instantiate<CybenoWhiteTextBox> ();
			accesoSeguro.create (pantalla.getEtiqueta ("noMovil").valor, 0.2f, 0, 0);

			accesoSeguro.MarginProperty.Bottom = 0.069f;
			numeros.addChildren (0, 0, accesoSeguro);

			VerticalStack numerosWrapper = Instantiate<VerticalStack> ();
			numerosWrapper.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;


			noMovil = Instantiate<MyCybenoTextInput> ();
			noMovil.create (MyCybenoTextInput.BackgroundColor.White);
			noMovil.FontColor = Scripts.MyLibs.MyStyle.MyColors.grayInput;
			noMovil.InputTypeProperty = TextInput.InputType.Numeric;
			// Tapping the input clears the error highlight left by a failed validation.
			noMovil.TapEvent += (sender, e) => {
				noMovil.clearErrorState ();
			};

			numerosWrapper.AddChildren (noMovil);

			CybenoWhiteTextBox smsLabel = Instantiate<CybenoWhiteTextBox> ();
			smsLabel.create (pantalla.getEtiqueta ("smsLabel").valor, noMovil.ActualDimentions.x, 0, 0);
			smsLabel.FontSize = 0.05f;
			smsLabel.AligmentMode = CCText.AlignmentMode.Left;
			smsLabel.MarginProperty.Top = 0.03f;	
			numerosWrapper.AddChildren (smsLabel);
			numeros.addChildren (1, 0, numerosWrapper);
			middleWrapper.AddChildren (numeros);

			topWrapper.AddChildren (middleWrapper);
			topWrapper.setBackground (MyStyle.MyColors.blue, "Mobile/Particles/Alpha Blended");

			formWrapper.AddChildren (topWrapper);

			// The number must be non-empty and exactly PaisesModel.maxNumeroPorPais(codPais)
			// characters long; if that returns 9, an 8-digit entry fails with
			// errorLongitudIncorrecta, and the first failing message is shown by the else branch
			// of the enter handler.
			formulario.addValidator (noMovil, new RequiredValidator (pantalla.getEtiqueta ("noMovilVacio").valor));
			formulario.addValidator (noMovil, new CustomValidator (
				delegate() {
					if (noMovil.Text.Length == PaisesModel.maxNumeroPorPais (codPais)) {
						return true;
					}
					return false;
				}, pantalla.getEtiqueta ("errorLongitudIncorrecta").valor));

			VerticalStack botonesWrapper = Instantiate<VerticalStack> ();

			MyColorButton botonEntrar = Instantiate<MyColorButton> ();
			botonEntrar.create (pantalla.getEtiqueta ("botonEntrar").valor, MyColorButton.ButtonColor.Blue, 0.74f);
			botonEntrar.TapEvent += (sender, e) => {
				// The tooltip is closed first so the input is visible again whatever the outcome.
				if (mostrandoToolTip) {
					middleWrapper.Hidden = false;
					toolTip.deleteAllChildren ();
					toolTip.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
					GameObject.Destroy (toolTip.gameObject);
					mostrandoToolTip = false;

					correctCenter ();
				}
				if (formulario.isValid ()) {
					string authorizationEndpoint = string.Empty;										
					authorizationEndpoint = MyHelpers.getAuthorizationEndpointMC (codPais);

					// With no endpoint for this country, only a notification is shown and no web
					// view is opened.
					if (String.IsNullOrEmpty (authorizationEndpoint)) {
						MyMessageBox.Notification (pantalla.getEtiqueta (string.Empty).valor, "Aceptar", "Cybeno");
					} else {

						MyMessageBox msg = null;
						msg = MyMessageBox.Loading (pantalla.getEtiqueta ("cargando").valor);

						// state and nonce are new GUIDs in "N" format (32 hex digits, no hyphens);
						// the closure keeps stateArgument so the state returned on redirect can be
						// compared with it, and the nonce is only sent.
						string stateArgument = Guid.NewGuid ().ToString ("N");
						string nonce = Guid.NewGuid ().ToString ("N");

						redirectUri = MyHelpers.getRedirectUrlMC ();
						
						// Only the redirect URI is escaped; the other values are appended as they
						// are, and the login hint joins the country code and the typed number with
						// no separator, so "44" and "7000" give MSISDN%3A447000.
						authorizationEndpoint += "/?redirect_uri=" + System.Uri.EscapeDataString (redirectUri) +
						"&client_id=" + MyHelpers.getClientIdMC () +
						"&response_type=code&scope=openid%20phone&acr_values=2&state=" + stateArgument +
						"&nonce=" + nonce + "&login_hint=MSISDN%3A" + codigoPais + noMovil.Text;

						// The web view is reused while it exists and is only created when the
						// field is null.
						if (mobileConnect == null) {
							GameObject mcObj = new GameObject ("MyWebView");
							mcObj.transform.parent = this.transform;
							mobileConnect = mcObj.AddComponent<MyWebView> ();
						}
						// Acts only on a non-null result object: it closes the loading box,
						// destroys the web view, then reads the returned string. Any string
						// containing "code" takes the first branch, even if it also contains the
						// unknown-user text; there the state must equal stateArgument and the code
						// must be non-empty before the token exchange. An unknown user is sent to
						// the country's user portal, and any other result shows the authentication
						// error.
						mobileConnect.OnCompleted += (object webViewSender, Sharer.CompletedEventArgs webViewEventArgs) => {
							if (webViewEventArgs != null) {
								if (webViewEventArgs.Object != null) {
									if (msg != null)
										msg.destroy ();
									string md = (string)webViewEventArgs.Object;
									if (mobileConnect != null) {
										GameObject.Destroy (mobileConnect.transform.gameObject);
										mobileConnect = null;
									}
									
									if (!String.IsNullOrEmpty (md)) {
										if (md.Contains ("code")) {
											string code = MyHelpers.getCodeMobileConnect (md);
											string state = MyHelpers.getStateMobileConnect (md);
											if (state.Equals (stateArgument) && !String.IsNullOrEmpty (code)) {
												Session.codPais = int.Parse (codigoPais);
												getMCToken (code);
											} else {
												MyMessageBox.Notification (pantalla.getEtiqueta ("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");

											}      
										} else if (md.Contains ("Unknown%20user")) {
											Application.OpenURL (MyHelpers.getUserPortalMC(codPais));
										} else {
											MyMessageBox.Notification (pantalla.getEtiqueta ("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
										}
									} else {
										MyMessageBox.Notification (pantalla.getEtiqueta ("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
									}
								}
							}
						};
						// The redirect URL is set before Init, which loads the authorization
						// endpoint in the web view.
						mobileConnect.setRedirectURL (redirectUri);
						mobileConnect.Init (mobileConnect.gameObject.name, authorizationEndpoint, string.Empty);
					}
				} else {
					MyMessageBox.Notification (formulario.getFirstErrorMessage (), "Aceptar", "Cybeno");
				}
			};

			botonEntrar.MarginProperty.Bottom = 0.025f;
			botonesWrapper.AddChildren (botonEntrar);

			MyColorButton botonUsuarioPasswd = Instantiate<MyColorButton> ();
			botonUsuarioPasswd.create (pantalla.getEtiqueta ("botonUsuarioContrasena").valor, MyColorButton.ButtonColor.Green, 0.74f);
			botonUsuarioPasswd.TapEvent += (sender, e) => {
				if (mostrandoToolTip) {
					middleWrapper.Hidden = false;
					toolTip.deleteAllChildren ();
					toolTip.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
					GameObject.Destroy (toolTip.gameObject);
					mostrandoToolTip = false;
					correctCenter ();
				}
				Navigation.navigateBackward (Navigation.Effect.HorizontalSlide);
			};
			botonUsuarioPasswd.MarginProperty.Top = 0.025f;
			botonesWrapper.AddChildren (botonUsuarioPasswd);

			VerticalStack bottomWrapper = Instantiate<VerticalStack> ();
			bottomWrapper.ActualDimentions = new Vector3 (ActualDimentions.x, ActualDimentions.y - topWrapper.ActualDimentions.y, ActualDimentions.z);

			bottomWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
			bottomWrapper.AddChildren (botonesWrapper);

			formWrapper.AddChildren (bottomWrapper);

			this.AddChildren (formWrapper);

			correctCenter ();

			Helpers.setLayerRecursively (this.gameObject, "TopOrthCamera");

		}

		/// <summary>
		/// Exchanges the authorization code for tokens. The client id and secret are joined as
		/// "id:secret", UTF-8 encoded and Base64 encoded into a Basic Authorization header; for id
		/// "a" and secret "b" that is "a:b", giving "Basic YTpi".
		/// </summary>
		private void getMCToken (string code)
		{
			RequestMobileConnectAuthorizationToken requestToken = null;

			Dictionary<string, string> headersTokenEndpount = new Dictionary<string, string> ();
			string clientIdMC = MyHelpers.getClientIdMC ();

			string clientSecretMC = MyHelpers.getClientSecretMC ();
			string vmcredentials = clientIdMC + ":" + clientSecretMC;
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes (vmcredentials);
			string vmcredentialsBase64 = System.Convert.ToBase64String (bytes);
			string vmauthorization = "Basic " + vmcredentialsBase64;

			headersTokenEndpount.Add ("Authorization", vmauthorization);
			headersTokenEndpount.Add ("Content-Type", "application/x-www-form-urlencoded");

			// Form fields for the code exchange; redirect_uri repeats the value stored when the
			// authorization URL was built.
			Dictionary<string, string> postToSendList = new Dictionary<string, string> ();
			postToSendList.Add ("code", code);
			postToSendList.Add ("grant_type", "authorization_code");
			postToSendList.Add ("redirect_uri", redirectUri);
			// The callback reads the parsed response through the captured requestToken variable.
			// Login continues only if access_token, token_type and id_token are all non-empty; a
			// null response or any missing token shows the authentication error.
			requestToken = new RequestMobileConnectAuthorizationToken (MyHelpers.getTokenEndpointMC (codPais), delegate() {
								
				RequestMobileConnectAuthorizationToken.RootObject rootObject = (RequestMobileConnectAuthorizationToken.RootObject)requestToken.rootObject;
				if (rootObject != null) {
					
					if (!string.IsNullOrEmpty (rootObject.access_token)
						&& !string.IsNullOrEmpty (rootObject.token_type) && !string.IsNullOrEmpty (rootObject.id_token)) {
						Session.SesionConMC = true;
						loginInfoCliente ();
					} else {
						MyMessageBox.Notification (pantalla.getEtiqueta ("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
					}

				} else {
					MyMessageBox.Notification (pantalla.getEtiqueta ("problemaAutenticacionMC").valor, "Aceptar", "Cybeno");
				}

			}, postToSendList, pantalla.getEtiqueta ("cargando").valor, headersTokenEndpount);
		}

		/// <summary>
		/// Requests the client's permissions for the typed number; in the callback, Session gets
		/// the country code and the number as both telefono and numeroPiloto, the login is
		/// recorded, and the app navigates to the main menu and refreshes the title and menu bar.
		/// </summary>
		public void loginInfoCliente ()
		{
			new RequestAutenticarInfoClientePermisos (Urls.getUrlPermisosEmpresasMobileConnect (noMovil.Text), delegate() {

								
				Session.codPais = codPais;
				Session.telefono= noMovil.Text;

				Session.numeroPiloto = noMovil.Text;

				AppEvents.registrarLogin (Session.telefono);
			
				/* Navegar a menú principal.*/
				Bootstrap.Script.navigateMain (MyGameObject.Instantiate<MenuPrincipalMain> ());

				Bootstrap.Script.cargarTelefonoTitulo ();
				Bootstrap.Script.reinitializeMenuBar ();

				// The notification question is asked only when the stored record for this country
				// has telefono 0, a new NotificacionesModel has notificacion -1, and the platform
				// is not iPhone.
				NotificacionesModel notificaciones = NotificacionesModel.numeroRegistrado (codPais + string.Empty);
				NotificacionesModel remu = new NotificacionesModel ();
				if (notificaciones.telefono == 0 && remu.notificacion == -1 && Platform.ActualRunningPlatform != Platform.RunningPlatform.Iphone) {
					// Either answer stores the number and registrado as 1 or 0; only a yes also
					// sends the push-token activation request.
					MyMessageBox.Question (new EtiquetasModel (CodPantalla.configuracion, codPais, "preguntaNotificacion").valor).Callback += delegate(bool response) {
						notificaciones.telefono = int.Parse (Session.numeroPiloto);
						notificaciones.registrado = (response) ? 1 : 0;
						notificaciones.insertOrUpdate ();
						if (response) {
							new RequestEnvioPushToken (Urls.getUrlActivarTokenNotificaciones (Session.codPais + string.Empty, Session.telefono), null, null);
							
						}
					}; 
				}

			}, pantalla.getEtiqueta ("cargando").valor, true);
		}
	}
}
