/*
 * Lets the user pick a country and then continue either as an existing client or as a new user.
 * AwakeContent builds the layout, fills a dropdown from PaisesModel.getPaises with a placeholder
 * option keyed "0", and wires three handlers. Choosing a country calls validarMigracion, which
 * asks the server for that country's migration URL. Its callback sets the shared evaluado,
 * actualizar and url fields, and the client button reads them to pick its next step: go to login,
 * validate first, or offer to open the URL. The top bar stays hidden while this page is shown.
 */
using System.Collections.Generic;
using Gui3D.Controls;
using Scripts.Controls;
using UnityEngine;
using Scripts.MyLibs.MyStyle;
using Scripts.MyLibs;
using Scripts.DataModels;
using System;
using Scripts.JsonModels.Operacion;
using Scripts.JsonModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.Data;
using System.Text.RegularExpressions;

namespace Scripts.Pages
{
	public class LoginPais : Page {
		/// <summary>
		/// Last urlMigracion returned by the server, where "0" means the country has no migration.
		/// The client button reads it only while actualizar is true, which is only after it has
		/// been set.
		/// </summary>
		private string url=string.Empty;


		private MyWebView mobileConnect;
		private string redirectUri;
		/// <summary>
		/// True when the server returned a migration URL other than "0" for the current country.
		/// The client button then offers the redirect instead of the login.
		/// </summary>
		private bool actualizar = false;
		/// <summary>
		/// True once a response with a non-null urlMigracion has arrived for the current selection.
		/// It is cleared on every new country choice and after showLoginUsuario.
		/// </summary>
		private bool evaluado = false;

		public LoginPais() : base(){

		}

		public override void activateAll ()
		{
			base.activateAll ();
			correctCenter();
		}

		public override void navigatedBackToPage ()
		{
			base.navigatedBackToPage ();

			// Hidden on every entry to the page and shown again in navigatedBackFromPage.
			Bootstrap.Script.topBar.Hidden = true;
			this.correctCenter();
		}


		public override void navigatedToPage ()
		{
			base.navigatedToPage ();

			Bootstrap.Script.topBar.Hidden = true;
			this.correctCenter();

		}

		public override void navigatedBackFromPage (bool destroy)
		{
			// The bar is restored before the base call so that the previous page gets it back.
			Bootstrap.Script.topBar.Hidden = false;
			base.navigatedBackFromPage(destroy);
		}


		public override void  correctCenter (bool animated = false)
		{
			// After the base centering, x and y are forced to 0 and only the depth z is kept, so
			// the page sits at the origin.
			base.correctCenter (animated);
			this.gameObject.transform.localPosition = new Vector3 (0,0,this.transform.localPosition.z);
		}

		public override void AwakeContent ()
		{
			this.init ("LoginPais");
			// Labels come from this screen model through getEtiqueta. A value of a single space
			// counts as missing and is replaced by a built-in default, and this check repeats for
			// every label below.
			PantallaModel pantalla = new PantallaModel(CodPantalla.loginPais);

			VerticalStack background = VerticalStack.Instantiate<VerticalStack>();
			background.ActualDimentions = Helpers.getScreenWorldDimentions();
			background.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

			VerticalStack backgroundPhone = VerticalStack.Instantiate<VerticalStack>();
			VerticalStack panel = VerticalStack.Instantiate<VerticalStack>();

			HorizontalStack horizontalTituloPaisPanel = HorizontalStack.Instantiate<HorizontalStack>();
			HorizontalStack menuPaisPanel = HorizontalStack.Instantiate<HorizontalStack>();

			Image menuPaisIcon = Image.Instantiate<Image>();
			CybenoWhiteTextBox tituloPanel = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
			tituloPanel.create(string.Empty, Helpers.getScreenWorldDimentions().x,0.05f);
			horizontalTituloPaisPanel.AddChildren (tituloPanel);
			// Both the title row and the phone background are made 0.1 taller than their current
			// height.
			horizontalTituloPaisPanel.ActualDimentions = new Vector3 (horizontalTituloPaisPanel.ActualDimentions.x,horizontalTituloPaisPanel.ActualDimentions.y+0.1f,horizontalTituloPaisPanel.ActualDimentions.z);
			backgroundPhone.ActualDimentions = new Vector3 (backgroundPhone.ActualDimentions.x,backgroundPhone.ActualDimentions.y+0.1f,backgroundPhone.ActualDimentions.z);
			backgroundPhone.AddChildren (horizontalTituloPaisPanel);

			panel.setBackground (new Color (255, 255, 255));

			EmptySpace logo = EmptySpace.Instantiate<EmptySpace> ();
			logo.ActualDimentions = Vector3.one * 0.29f;
			logo.setBackground ("Textures/ElrevanTextures/Icons/logoCybenoBlanco", true);
			logo.MarginProperty.Top = 0.027f;

			backgroundPhone.AddChildren (logo);

			List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption> ();

			Dictionary<int,PaisesModel> paisDictionary = new Dictionary<int,PaisesModel>();

			List<PaisesModel> paises = PaisesModel.getPaises();

			// Text for the placeholder option; its key "0" is never a codPais entry, so every
			// handler treats it as no selection.
			string textoDefecto = pantalla.getEtiqueta ("seleccionarPaisPlaceHolder").valor;
			if (textoDefecto.Equals (" ")) {
				textoDefecto = "Seleccionar país";
			}
			// The placeholder goes first, then one option per country, with the codPais number as
			// the key text.
			options.Add (new BaseDropDown.DropDownOption ("0", textoDefecto));
			foreach (PaisesModel p in paises) {
				options.Add (new BaseDropDown.DropDownOption (p.codPais + string.Empty, p.nombre));
				// Maps the dropdown key back to the country. Dictionary.Add throws if two
				// countries share a codPais.
				paisDictionary.Add (p.codPais,p);

				// A CatalogoActualizacion is built for each listed country and processCompleted is
				// called on it at once, while the page is being built.
				CatalogoActualizacion catalogo = new CatalogoActualizacion (p.codPais);
				catalogo.processCompleted();
			}

			CybenoBlackTextBox tituloPais = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
			string titulo = string.Empty;
			if (!pantalla.getEtiqueta ("cybenoTituloPais").valor.Equals (" ")) {
				titulo = pantalla.getEtiqueta ("cybenoTituloPais").valor;
			} else {
				titulo = "Bienvenido a Cybeno";
			}
			tituloPais.create(titulo,backgroundPhone.ActualDimentions.x,0);
			tituloPais.FontColor = new Color (255, 255, 255);
			tituloPais.AligmentMode=CCText.AlignmentMode.Center;
			tituloPais.FontSize = 0.09f;
			tituloPais.MarginProperty.Top = 0.2f;
			tituloPais.MarginProperty.Bottom = 0.2f;
			backgroundPhone.AddChildren (tituloPais);

			menuPaisIcon.ActualDimentions = Vector3.one * 0.01f;
			StaticGrid updownarrowContainer = StaticGrid.Instantiate<StaticGrid>();
			updownarrowContainer.create(2, 1);
			menuPaisIcon.createFromResources("Textures/ElrevanTextures/Icons/mundo",0.1f);
			menuPaisIcon.MarginProperty.Right = 0.02f;
			updownarrowContainer.addChildren(0, 0, menuPaisIcon);

			// The dropdown starts on the "0" placeholder, so the buttons reject taps until a real
			// country is picked.
			SingleSpriteDropDown pais = SingleSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(options, "0", null, BaseDropDown.ButtonConfiguration.RegularBlue);
			pais.labelColor = MyColors.grayText;
			pais.ActualDimentions = new Vector3(0.3f,0.13f,0);
			pais.setKey("0");
			updownarrowContainer.addChildren(1, 0, pais);
			updownarrowContainer.MarginProperty.Bottom = 0.495f;
			menuPaisPanel.AddChildren (updownarrowContainer);

			backgroundPhone.AddChildren (menuPaisPanel);
			string textoCybeno = string.Empty;
				textoCybeno = pantalla.getEtiqueta ("soyClienteCybeno").valor;
				if (textoCybeno.Equals (" ")) {
					textoCybeno = "Soy Cliente Cybeno";
				}
			MyColorButton botonClienteCybeno = MyColorButton.Instantiate<MyColorButton>();
			CybenoBoldWhiteTextBox textoBotonClienteCybeno = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
			textoBotonClienteCybeno.Text = textoCybeno;
			textoBotonClienteCybeno.FontSize = 0.065f;

			CybenoBoldWhiteTextBox textoActualizarApp = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
			// Holds the update caption. It and the client caption are children of the same button,
			// and validarMigracion empties one of them whenever it sets the other.
			textoActualizarApp.Text = " ";
			textoActualizarApp.FontSize = 0.065f;


			botonClienteCybeno.create(string.Empty,MyColorButton.ButtonColor.Blue,0.74f);
			botonClienteCybeno.MarginProperty.Top = 0.11f;
			botonClienteCybeno.AddChildren (textoBotonClienteCybeno);
			botonClienteCybeno.AddChildren (textoActualizarApp);
			panel.AddChildren (botonClienteCybeno);

			string textoUsuarioNuevo = pantalla.getEtiqueta ("usuarioCybenoNuevo").valor;
			// The server wording "No soy un cliente Cybeno" is also replaced, so both forms show
			// the same caption.
			if (textoUsuarioNuevo.Equals (" ") || textoUsuarioNuevo.Equals("No soy un cliente Cybeno")) {
				textoUsuarioNuevo = "No soy Cliente Cybeno";
			}
			MyColorButton botonUsuarioCybenoNuevo = MyColorButton.Instantiate<MyColorButton>();
			CybenoBoldWhiteTextBox textoBotonUsuarioNuevo = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
			textoBotonUsuarioNuevo.Text = textoUsuarioNuevo;
			textoBotonUsuarioNuevo.FontColor = MyColors.greenText;
			textoBotonUsuarioNuevo.FontSize = 0.065f;

			botonUsuarioCybenoNuevo.create(string.Empty,MyColorButton.ButtonColor.White,0.74f);
			botonUsuarioCybenoNuevo.setFontColor(MyColors.greenText);
			botonUsuarioCybenoNuevo.MarginProperty.Top = 0.07f;
			botonUsuarioCybenoNuevo.AddChildren (textoBotonUsuarioNuevo);
			panel.AddChildren (botonUsuarioCybenoNuevo);

			this.AddChildren (background);
			backgroundPhone.setBackground (MyColors.blue,"Mobile/Particles/Alpha Blended");
			background.AddChildren (backgroundPhone);
			background.AddChildren (panel);
			correctCenter ();

			// Three cases for a valid country. If it is already checked with no migration, go to
			// login. If it is not checked yet, call validarMigracion with tipoEvento 1 so that its
			// callback continues the flow. If a migration exists, ask before opening the URL.
			botonClienteCybeno.TapEvent += (MyGameObject sender, EventArgs e) => {
				if(pais.chosenKey!=null && paisDictionary.ContainsKey(int.Parse(pais.chosenKey))) {
					if(actualizar==false && evaluado==true){
						showLoginUsuario(pais);
					}else if(actualizar==false && evaluado == false){
						validarMigracion(paisDictionary, pais, textoBotonClienteCybeno, textoActualizarApp, pantalla,1);
					}else if(!url.ToString().Equals("0")){
						string mensajeAlert = pantalla.getEtiqueta ("avisoMigracion").valor;
						if (mensajeAlert.Equals (" ")) {
							string letra1 = "á";
							string letra2 = "í";
							mensajeAlert = "Ser" + letra1 + "s redirigido para descargar la app correspondiente a tu pa" + letra2 + "s.";
						}
						MyMessageBox.Notification(mensajeAlert, "Aceptar", "Cybeno", null).Callback += (bool response)=>{
							if (response)
							{
								// Splits the URL on "id=". For "a?id=b" this gives ["a?", "b"], so
								// "b" is passed to OpenApp along with the full URL.
								string[] subParts = Regex.Split(url.ToString(), "id=");
								MyHelpers.OpenApp(subParts[1].Trim(),url.ToString());
							}
						};
					}
				}else{
					string mensajeAlert = pantalla.getEtiqueta ("debeSeleccionarPais").valor;
					if (mensajeAlert.Equals (" ")) {
						string ab =	"í";
						mensajeAlert="Debe de seleccionar Pa"+ab+"s";
					}
					MyMessageBox.Notification(mensajeAlert, "Aceptar","Cybeno",null);
				}
			};

			// The new-user path skips the migration check. It only stores the country in Session
			// and moves forward.
			botonUsuarioCybenoNuevo.TapEvent += (MyGameObject sender, EventArgs e) => {
				if(pais.chosenKey!=null && paisDictionary.ContainsKey(int.Parse(pais.chosenKey))) {
					Session.codPais=int.Parse(pais.chosenKey);
					UsuarioNuevoSeleccionDTH page = UsuarioNuevoSeleccionDTH.Instantiate<UsuarioNuevoSeleccionDTH>();
					Navigation.navigateForwardTo(page, Navigation.Effect.Default);
				}else{
					string mensajeAlert = pantalla.getEtiqueta ("debeSeleccionarPais").valor;
					if (mensajeAlert.Equals (" ")) {
						string ab =	"í";
						mensajeAlert="Debe de seleccionar Pa"+ab+"s";
					}
					MyMessageBox.Notification(mensajeAlert, "Aceptar","Cybeno",null);
				}
			};

			// Picking a real country clears both flags and checks again with tipoEvento 0. The
			// callback then only updates the captions and leaves the next step to a tap.
			pais.ValueChangedEvent += (sender) => { 
				if(pais.chosenKey!=null && paisDictionary.ContainsKey(int.Parse(pais.chosenKey))) {
					evaluado = false;
					actualizar = false;
					validarMigracion(paisDictionary, pais, textoBotonClienteCybeno, textoActualizarApp, pantalla);
				}else if(int.Parse(pais.chosenKey)==0){
						textoCybeno = pantalla.getEtiqueta ("soyClienteCybeno").valor;
						if (textoCybeno.Equals (" ")) {
							textoCybeno = "Soy Cliente Cybeno";
						}
					textoBotonClienteCybeno.Text=textoCybeno;
					textoActualizarApp.Text=string.Empty;
					// evaluado is left as it was here; it is cleared and validarMigracion is called
					// again whenever a real country is picked.
					actualizar = false;
				}
			};

		}


		/// <summary>
		/// Stores the country in Session, then requests the migration URL from
		/// Urls.getMigrationUrlPlayStore. A tipoEvento of 1 means a tap started the call, so the
		/// callback goes on to the alert or the login. A tipoEvento of 0 means the dropdown started
		/// it, so the callback only updates the captions. A missing country key does nothing.
		/// </summary>
		public void validarMigracion(Dictionary<int,PaisesModel> paisDictionary, SingleSpriteDropDown pais, CybenoBoldWhiteTextBox textoBotonClienteCybeno, CybenoBoldWhiteTextBox textoActualizarApp,PantallaModel pantalla,int tipoEvento=0){
			if(pais.chosenKey!=null && paisDictionary.ContainsKey(int.Parse(pais.chosenKey))) {
				Session.codPais=int.Parse(pais.chosenKey);
				// Declared before it is assigned because the callback reads request.rootObject
				// through this captured variable.
				RequestUrlMigracion request=null;

				request = new RequestUrlMigracion( Urls.getMigrationUrlPlayStore(Session.codPais.ToString()),(()=>{
					RequestUrlMigracion.RootObject re=(RequestUrlMigracion.RootObject)request.rootObject;
					// When there is no usable response, no field changes. evaluado stays false, so
					// the next tap sends the request again.
					if(re!=null && re.urlPais.urlMigracion!=null){

						evaluado = true;

						string textoCybeno = pantalla.getEtiqueta ("soyClienteCybeno").valor;
						string textoActualizarMiApp = pantalla.getEtiqueta ("actualizarApp").valor;

						if (textoActualizarMiApp.Equals (" ")) {
							textoActualizarMiApp = "Actualizar Mi App";
						}

						if (textoCybeno.Equals (" ")) {
							textoCybeno = "Soy Cliente Cybeno";
						}

						// A real migration URL swaps the button to the update caption and sets
						// actualizar. On a tap, it also shows the redirect prompt straight away,
						// the same way the tap handler does.
						if(!re.urlPais.urlMigracion.ToString().Equals("0")){
							textoActualizarApp.Text = textoActualizarMiApp;
							textoBotonClienteCybeno.Text=string.Empty;
							actualizar = true;
							if(tipoEvento==1){
								string mensajeAlert = pantalla.getEtiqueta ("avisoMigracion").valor;
								if (mensajeAlert.Equals (" ")) {
									string letra1 = "á";
									string letra2 = "í";
									mensajeAlert = "Ser" + letra1 + "s redirigido para descargar la app correspondiente a tu pa" + letra2 + "s.";
								}
								MyMessageBox.Notification(mensajeAlert, "Aceptar","Cybeno",null).Callback += (bool response)=>{
									if (response)
									{
										string[] subParts = Regex.Split(re.urlPais.urlMigracion.ToString(), "id=");
										MyHelpers.OpenApp(subParts[1].Trim(),re.urlPais.urlMigracion.ToString());
									}
								};
							}
						}else{
							textoBotonClienteCybeno.Text=textoCybeno;
							textoActualizarApp.Text=string.Empty;
							actualizar = false;
							// Both flags were just set to false and true, so here only tipoEvento
							// decides whether the login opens.
							if(actualizar==false && evaluado==true && tipoEvento==1){
								showLoginUsuario(pais);
							}
						}
						// Saved after either branch so that later taps can use it without another
						// request.
						url = re.urlPais.urlMigracion;
					}
				}));
			}
		}

		/// <summary>
		/// Commits the chosen country and leaves this page. It calls initAppEvents and
		/// hideBars(false), removes the page through deleteLoginPais, and registers the download.
		/// It then clears both flags.
		/// </summary>
		private void showLoginUsuario(SingleSpriteDropDown pais){
			Session.codPais=int.Parse(pais.chosenKey);
			Bootstrap.Script.initAppEvents ();
			Bootstrap.Script.hideBars(false);
			Bootstrap.Script.deleteLoginPais();
			AppEvents.registrarDescarga();
			actualizar = false;
			evaluado = false;
		}

	}
}
