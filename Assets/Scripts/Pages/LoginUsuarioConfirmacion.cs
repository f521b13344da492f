/*
 * Builds the login page shown after the user's email is already known, and handles the login
 * response. The page offers a password field, a terms link, a remember checkbox, a login button
 * and a password-recovery button. create must be called once after instantiation; it resets the
 * session's TV state and calls init before it builds anything. On login, the completion closure
 * sorts the response into one of five paths: DTH re-registration, error codes, an account list, a
 * full login, or a generic error. Each path writes its own subset of static Session fields and
 * opens the next page. The lifecycle overrides hide the shared top bar while this page is in
 * front.
 */
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using System.Net.NetworkInformation;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.JsonModels;
using UnityEngine.Serialization;
using Scripts.Data;
using Scripts.MyLibs;
using System;
using System.Collections.Generic;
using Scripts.MyLibs.MyStyle;
using iBoxDB.LocalServer;
using Scripts.Pages;

namespace Scripts.Pages
{
	/// <summary>
	/// Every entry path re-runs correctCenter, so the page always ends up at its parent's origin.
	/// The top bar becomes visible again only when the user navigates back away from this page.
	/// </summary>
	public class LoginUsuarioConfirmacion : Page
	{
		/// <summary>
		/// Assigned only in generarStackRegistro when the country shows registration. Whether it is
		/// null there decides the width of the second button, so it must be set before that check.
		/// </summary>
		private MyColorButton registroButton;
		public LoginUsuarioConfirmacion()
		{
		}
		
		public override void activateAll()
		{
			// Base activation runs first and the recentring follows, so correctCenter's zero x and
			// y is the position that stays.
			base.activateAll();
			
			correctCenter(false);

		}

		public override void navigatedBackToPage ()
		{
			// Hiding happens after the base call, so this page's setting is the last one applied
			// on return.
			base.navigatedBackToPage ();
			Bootstrap.Script.topBar.Hidden = true;
			correctCenter (false);
		}
		
		public override void navigatedToPage ()
		{
			// Same order as the back path: base first, then hide the bar and recentre.
			base.navigatedToPage ();
			Bootstrap.Script.topBar.Hidden = true;
			correctCenter (false);
		}
		
		public override void navigatedBackFromPage (bool destroy)
		{
			// The bar is made visible before the base handles leaving, including the destroy case.
			Bootstrap.Script.topBar.Hidden = false;
			base.navigatedBackFromPage (destroy);
		}

		public override void correctCenter (bool animated = false)
		{
			// The base centring runs first, then local x and y are forced to 0 while the current z
			// is kept. Depth ordering survives, whatever position the base computed.
			base.correctCenter (animated);
			this.gameObject.transform.localPosition = new Vector3 (0, 0, transform.localPosition.z);
			
			
		}

		/// <summary>
		/// correoRegistrado is the user for the login request and the target for password recovery.
		/// It is also checked to decide whether a remembered password may prefill the field.
		/// </summary>
		public void create(string correoRegistrado)
		{
			// Cleared first so a TV state left over from an earlier login cannot steer the
			// response branches below, which test Session.esCybenoTv.
			DataModels.Session.clearCybenoTvState();
			
			// All labels come from this screen's label set. Several lookups treat a value of
			// exactly one space as "not configured" and swap in a built-in Spanish default.
			PantallaModel pantalla = new PantallaModel(DataModels.CodPantalla.login);
			
			init(string.Empty);
			
			Form formulario = new Form();
			
			VerticalStack verticalStack = MyGameObject.Instantiate<VerticalStack>();
			// The outer stack spans the full screen in world units and stacks from the top. It
			// later receives the blue inner block and the button container.
			verticalStack.ActualDimentions = Helpers.getScreenWorldDimentions();
			verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			
			VerticalStack verticalStackInterno = MyGameObject.Instantiate<VerticalStack>();
			
			HorizontalStack barraDeArriba = MyGameObject.Instantiate<HorizontalStack>();
			HorizontalStack continteRegistro = MyGameObject.Instantiate<HorizontalStack>();
			
			// MENU HAMBURGUESA
			
			Image menuIcon = MyGameObject.Instantiate<Image>();
			menuIcon.createFromResources("Textures/ElrevanTextures/Icons/hamburger_icon", 0.09f);
			menuIcon.MarginProperty.Top = 0.0f;
			menuIcon.MarginProperty.Right = 0.05f;
			
			menuIcon.createColiderBackground ();
			// The collider is fixed at 0.2 units per axis, independent of the icon's drawn size,
			// to give a larger tap target.
			menuIcon.GetComponentInChildren<BoxCollider> ().size = Vector3.one * 0.2f;
			
			menuIcon.TapEvent += (sender , e ) => {
				MyLeftMenuBar.Instance.IsShown = true;
			};
			
			// LOGO CYBENO
			CybenoWhiteTextBox cybenoWhiteTextBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			// The logo width leaves room for the icon: screen width minus icon width minus its
			// left and right margins. For example, a 1.0 screen, an icon 0.09 wide, left margin 0
			// and right margin 0.05 give 0.86.
			cybenoWhiteTextBox.create(string.Empty, Helpers.getScreenWorldDimentions().x - menuIcon.ActualDimentions.x - menuIcon.MarginProperty.Left - menuIcon.MarginProperty.Right, 0.05f);

			barraDeArriba.AddChildren (cybenoWhiteTextBox);
			barraDeArriba.AddChildren (menuIcon);
			// Adds 0.1 to the bar height after both children are in, as vertical padding; x and z
			// keep their computed values.
			barraDeArriba.ActualDimentions = new Vector3 (barraDeArriba.ActualDimentions.x , barraDeArriba.ActualDimentions.y + 0.1f , barraDeArriba.ActualDimentions.z);
			
			verticalStackInterno.AddChildren (barraDeArriba);
			
			// Logo DTH
			Images verticalStackLogo = MyGameObject.Instantiate<Images>();
			verticalStackLogo.ActualDimentions = Vector3.one * 0.29f;
			verticalStackLogo.setBackground( "Textures/ElrevanTextures/Icons/logoCybenoBlanco" , true );
			
			verticalStackInterno.AddChildren (verticalStackLogo);
			
			string encabezado = pantalla.getEtiqueta ("cybenoTitulo").valor;
			// Only a single space triggers the default title; an empty string passes through
			// unchanged.
			if (encabezado.Equals (" "))
				encabezado = "Bienvenido a Cybeno";
			
			CybenoWhiteTextBox cybenoTitulo = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			cybenoTitulo.create(encabezado, verticalStackInterno.ActualDimentions.x);
			cybenoTitulo.FontColor = new Color(255 , 255 , 255);

			cybenoTitulo.AligmentMode = CCText.AlignmentMode.Center;
			cybenoTitulo.MarginProperty.Bottom = 0.2f;
			cybenoTitulo.MarginProperty.Top = 0.2f;
			cybenoTitulo.FontSize = 0.09f;
			StaticGrid staticGridImagenes = MyGameObject.Instantiate<StaticGrid>();
			// Two cells, filled below at (0,0) with the padlock and (1,0) with the password input.
			staticGridImagenes.create(2 , 1);

			EmptySpace emptySpace = MyGameObject.Instantiate<EmptySpace>();
			emptySpace.ActualDimentions = new Vector3(0.15f, 0.115f, 0f);
			
			emptySpace.setBackground ("Textures/ElrevanTextures/Icons/candado" , true);

			MyCybenoTextInput contrasena = MyGameObject.Instantiate<MyCybenoTextInput>();
			string contrasenaPlaceholder = pantalla.getEtiqueta ("contrasenaPlaceHolder").valor;
			if (contrasenaPlaceholder.Equals (" "))
				contrasenaPlaceholder = "Contraseña";
			// While the field shows the placeholder it is gray alphanumeric text. The first tap
			// clears it and switches to masked password mode with black text at font size 0.1.
			// Every tap clears the error state, even after the placeholder is gone.
			contrasena.TapEvent += (sender, e) => {
				if(contrasena.Text.Equals(contrasenaPlaceholder))
				{
					contrasena.Text = string.Empty;
					contrasena.InputTypeProperty = TextInput.InputType.Password;
					contrasena.FontColor = new Color(0, 0, 0);
					contrasena.FontSize = 0.1f;
				}
				contrasena.clearErrorState();
			};
			// Mirrors the tap handler: leaving an empty field restores the gray placeholder in
			// alphanumeric mode, so it reads as a hint instead of being masked.
			contrasena.LostFocus += (sender) => {
				if(contrasena.Text.Equals(string.Empty))
				{
					contrasena.InputTypeProperty = TextInput.InputType.AlphaNumeric;
					contrasena.FontSize = 0.06f;
					contrasena.Text = contrasenaPlaceholder;
					contrasena.FontColor = MyColors.grayInput;
				}
			};
			contrasena.create(MyCybenoTextInput.BackgroundColor.White);
			contrasena.FontColor = MyColors.grayInput;
			contrasena.ActualDimentions = new Vector3(0.26f, 0.15f, 0f);
			
			// These defaults are applied after create so they override it. The branch below then
			// chooses the real starting content.
			contrasena.InputTypeProperty = TextInput.InputType.Password;
			contrasena.Text = string.Empty;
			contrasena.FontSize = 0.06f;
			
			// Prefills only when remembering is on and the stored email equals this email exactly
			// (case-sensitive). The field was just emptied, so += leaves exactly the stored
			// password. Otherwise the placeholder is shown, which the tap handler recognises and
			// clears.
			if(Scripts.DataModels.Session.recordarContrasena && Session.email.Equals(correoRegistrado))
			{
				contrasena.InputTypeProperty = TextInput.InputType.Password;
				contrasena.Text += Scripts.DataModels.Session.contrasena;
			}
			else
			{
				contrasena.InputTypeProperty = TextInput.InputType.AlphaNumeric;
				contrasena.Text = contrasenaPlaceholder;
				
			}
			
			staticGridImagenes.addChildren (0, 0, emptySpace);
			staticGridImagenes.addChildren (1, 0, contrasena);
			
			//agregando paises
			
			Dictionary<int, PaisesModel> paisDictionary = new Dictionary<int, PaisesModel> ();
			
			// Keyed by codPais. Dictionary.Add throws ArgumentException if getPaises returns two
			// models with the same code. The terms tap closure uses the dictionary only as a
			// membership test.
			List<PaisesModel> paises = DataModels.PaisesModel.getPaises();
			foreach (PaisesModel model in paises) {
				paisDictionary.Add( model.codPais , model);
			}

			continteRegistro.AddChildren(staticGridImagenes);
			verticalStackInterno.AddChildren(cybenoTitulo);
			verticalStackInterno.AddChildren(continteRegistro);
			
			CybenoWhiteTextBox terminosCondiciones = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			terminosCondiciones.create(pantalla.getEtiqueta ("terminosCondiciones").valor, 0.65f);
			terminosCondiciones.FontSize = 0.055f;
			terminosCondiciones.AligmentMode = CCText.AlignmentMode.Center;
			terminosCondiciones.setBackground("Textures/ElrevanTextures/Other/subS" , true);
			terminosCondiciones.MarginProperty.Left = 0.13f;
			
			GameObject backgroundGo = terminosCondiciones.backgroundPlaneGo;
			// The background plane is reparented under the text box and placed 0.02 below it at
			// the box's own z, so it moves with the box.
			backgroundGo.transform.parent = terminosCondiciones.transform;
			backgroundGo.transform.localPosition = new Vector3(0, -0.02f, terminosCondiciones.transform.localPosition.z);
			
			terminosCondiciones.gameObject.AddComponent<BoxCollider>();
			// The collider takes the box's current width and height with 0.1 depth, so the whole
			// label is tappable.
			terminosCondiciones.gameObject.GetComponent<BoxCollider>().size = new Vector3(terminosCondiciones.ActualDimentions.x , terminosCondiciones.ActualDimentions.y , 0.1f);
			terminosCondiciones.MarginProperty.Top = 0.05f;
			
			
			terminosCondiciones.TapEvent += (sender, e) => {
				
				if(paisDictionary.ContainsKey(Scripts.DataModels.Session.codPais))
				{
					PaisesModel pais1 = new PaisesModel(Scripts.DataModels.Session.codPais);
					if(pais1 != null && pais1.url != null)
					{
						if(!pais1.url.StartsWith("http"))
						{
							pais1.url = "http://" + pais1.url;
						}
						Application.OpenURL(pais1.url);
					}
				}
				
			};

			verticalStackInterno.AddChildren(terminosCondiciones);
			
			//RECORDAR CONTRASEÑA
			StaticGrid staticGridRecordar = MyGameObject.Instantiate<StaticGrid>();
			staticGridRecordar.create(2 , 1);
			
			CybenoWhiteTextBox recordarTexto = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			recordarTexto.create( pantalla.getEtiqueta ("checkRecordar").valor, 0.6f, 0f, 0.04f);
			recordarTexto.AligmentMode = CCText.AlignmentMode.Right;
			
			recordarTexto.gameObject.AddComponent<BoxCollider>();
			
			recordarTexto.FontSize = 0.064f;
			recordarTexto.gameObject.GetComponent<BoxCollider>().size = new Vector3(cybenoTitulo.ActualDimentions.x , cybenoTitulo.ActualDimentions.y , 0.1f);
			
			staticGridRecordar.addChildren (0, 0, recordarTexto);
			
			MyCheckbox recordar = MyGameObject.Instantiate<MyCheckbox>();
			// Starts from the stored remember flag. The value saved back is read from IsChecked
			// only while a login response is handled.
			recordar.IsChecked = DataModels.Session.recordarContrasena;
			recordarTexto.TapEvent += (sender, e) => {
				
				// Tapping the label forwards to the checkbox's OnTap, so label and box toggle the
				// same state.
				recordar.OnTap();
				
			};
			
			
			staticGridRecordar.addChildren(1,0,recordar);
			staticGridRecordar.MarginProperty.Top = 0.03f;
			staticGridRecordar.MarginProperty.Bottom = 0.26f;
			verticalStackInterno.AddChildren(staticGridRecordar);
			
			// The inner block, with the top bar, logo, title, password row, terms and remember
			// row, gets a blue background using the alpha-blended particle shader.
			verticalStackInterno.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");
			
			verticalStack.AddChildren (verticalStackInterno);
			
			string requiredval = pantalla.getEtiqueta ("contrasenaUsuarioVacia").valor;
			if (requiredval.Equals (" "))
				requiredval = "Contraseña vacia";
			// The required check is attached to the password input; its message falls back to a
			// built-in text when the label is a single space.
			formulario.addValidator(contrasena, new RequiredValidator(requiredval));
			
			// argument validator
			formulario.addValidator(contrasena, new CustomValidator((delegate (){
				
				if(contrasena.Text.Equals("Número Cybeno o Email"))
				{
					//***ESPAÑOL***
					
					string msg = pantalla.getEtiqueta ("ingreseContrasenaUsuario").valor;
					if (msg.Equals (" "))
						msg = "Ingrese su Contraseña";
					
					MyMessageBox.Notification (msg , "Aceptar" ,"Cybeno");
					return false;
				}
				return true;
			}), string.Empty));
			
			string etiquetaVerificacion = pantalla.getEtiqueta ("ingresar").valor;
			if (etiquetaVerificacion.Equals (" "))
				etiquetaVerificacion = "Ingresar";
			
			StaticGrid grid = MyGameObject.Instantiate<StaticGrid>();
			// Only cells (0,0) and (0,1) are filled below, with the login and recovery buttons.
			grid.create(1,3);
			
			CybenoBoldWhiteTextBox cybenoBoldNormalTexto = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			cybenoBoldNormalTexto.Text = etiquetaVerificacion;
			MyColorButton registrarButton = MyGameObject.Instantiate<MyColorButton>();
			// The button is created with an empty caption; the bold text box added as its child
			// supplies the visible label.
			registrarButton.create("", MyColorButton.ButtonColor.Blue, 0.74f);
			
			registrarButton.MarginProperty.Top = 0.105f;
			registrarButton.MarginProperty.Bottom = 0.08f;
			registrarButton.AddChildren (cybenoBoldNormalTexto);
			grid.addChildren (0, 0, registrarButton);
			
			CybenoBoldWhiteTextBox cybenoBoldTargetTexto = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
			cybenoBoldTargetTexto.Text = pantalla.getEtiqueta ("olvidoContrasena").valor;
			cybenoBoldTargetTexto.FontSize = 0.065f;
			cybenoBoldTargetTexto.FontColor = MyColors.greenText;
			MyColorButton cybenoOlvideMiClaveButton = MyGameObject.Instantiate<MyColorButton>();
			cybenoOlvideMiClaveButton.create("", MyColorButton.ButtonColor.White, 0.74f);
			cybenoOlvideMiClaveButton.MarginProperty.Top = 0f;
			
			cybenoOlvideMiClaveButton.setFontColor(MyColors.greenText);
			
			cybenoOlvideMiClaveButton.AddChildren (cybenoBoldTargetTexto);
			
			// The question's answer arrives later through Callback. On yes, a recovery request is
			// sent for correoRegistrado and the session country. The success message depends on
			// whether correoRegistrado passes Bootstrap.IsValidEmail. The lines after the
			// subscription run at once on the same tap.
			cybenoOlvideMiClaveButton.TapEvent += (sender, e) => {
				MyMessageBox.Question(pantalla.getEtiqueta ("confirmacionRecordarContrasena").valor).Callback+=(response) => {
					if(response)
					{
						string usuario = correoRegistrado;
						new RequestRecuperarContrasena(Urls.getUrlRecuperarContrasena(usuario, DataModels.Session.codPais.ToString()), () => {
							
							if(Bootstrap.IsValidEmail(correoRegistrado))
							{
								MyMessageBox.Notification(pantalla.getEtiqueta("correoExitoso").valor, "Aceptar" ,"Cybeno");
							}
							else
							{
								MyMessageBox.Notification(pantalla.getEtiqueta("contrasenaExitosa").valor, "Aceptar" ,"Cybeno");
							}
						},
						                              pantalla.getEtiqueta("olvidoLoading").valor);
					}
				};
				
				string msg = formulario.getFirstErrorMessage();
				// Trim().Length > 0 skips blank messages, so no empty notification appears.
				if(msg.Trim().Length > 0)
					MyMessageBox.Notification(msg, "Aceptar" ,"Cybeno");
			};


			grid.addChildren (0, 1, cybenoOlvideMiClaveButton);
			
			registrarButton.TapEvent += (sender, e) => {
				
				// Sends only when every validator passes and the text is not the literal default
				// placeholder; otherwise the else branch reports the problem.
				if (formulario.isValid() && (!contrasena.Text.Equals("Contraseña")))
				{
					RequestLoginUsuario request = null;
					string tituloCargando = null;
					// On iPhone the loading title stays null; other platforms take it from the
					// label set.
					if (Platform.ActualRunningPlatform != Platform.RunningPlatform.Iphone)
						tituloCargando = pantalla.getEtiqueta("tituloMensajeCargando").valor;
					
					// request is declared before it is constructed so the completion closure can
					// read request.rootObject once the response arrives. The last argument is true
					// only on WP8.
					request = new RequestLoginUsuario(Urls.getUrlLogin(Scripts.DataModels.Session.codPais.ToString(),correoRegistrado,contrasena.Text, false), () => {
						
						RequestLoginUsuario.RootObject rootObj = (RequestLoginUsuario.RootObject)request.rootObject;
						// A missing response object ends handling with the generic errorResp text
						// plus the default result code.
						if(request == null || request.rootObject == null || rootObj == null)
						{
							MyMessageBox.Notification(new EtiquetasModel(Scripts.DataModels.CodPantalla.errores ,"errorResp").valor+" MSJ: "+Scripts.MyLibs.MyHelpers.codResultadoDefault, "Aceptar" ,"Cybeno");
							return;
						}
						
						// Names are copied only when user, nombre and apellido are all present.
						// Session.nombre joins them with a single space.
						if(rootObj.usuario != null && rootObj.usuario.nombre != null && rootObj.usuario.apellido != null)
						{
							Session.nombre = rootObj.usuario.nombre + " " + rootObj.usuario.apellido;
							Session.nombreSimple = rootObj.usuario.nombre;
							Session.apellido = rootObj.usuario.apellido;
						}
						
						// Code -9502 with at least one service order switches the session to
						// ordenServicio. The error branch below requires noCybenoTv, so this case
						// skips it and reaches the later branches.
						if(rootObj.cod_error == -9502 && rootObj.ordenesServicio != null && rootObj.ordenesServicio.Count > 0)
						{
							Session.esCybenoTv = esCybenoTvState.ordenServicio;
						}
						else if(rootObj.cod_error == -9502 && rootObj.usuario != null && rootObj.usuario.creado_por != null && rootObj.usuario.creado_por.Equals("DTH"))
						{
							
							// A -9502 user whose creado_por is "DTH", and who has no service
							// orders, enters DTH registration as a re-entry. Name, surname and
							// email are prefilled, with nulls turned into empty strings. The
							// registration page opens only after the id-types request completes,
							// and the return stops every other branch.
							FormsDataRegistroDTH form = FormsDataRegistroDTH.getNewForm();
							form.esReingreso = true;
							form.cuentaNombre = rootObj.usuario.nombre != null ? rootObj.usuario.nombre : string.Empty;
							form.cuentaApellido = rootObj.usuario.apellido != null ? rootObj.usuario.apellido : string.Empty;
							form.cuentaCorreo = rootObj.usuario.email != null ? rootObj.usuario.email : string.Empty;
							
							
							RequestObtenerTiposIdDTH requestIds = null;
							requestIds = new RequestObtenerTiposIdDTH(Urls.getUrlTiposId(false),() => {
								RequestObtenerTiposIdDTH.RootObject rootObj2 = requestIds.rootObject as RequestObtenerTiposIdDTH.RootObject;
								UsuarioNuevoRegistroDTH registroDTH1 = MyGameObject.Instantiate<UsuarioNuevoRegistroDTH>();
								registroDTH1.create(rootObj2);
								Navigation.navigateForwardTo( registroDTH1 , Navigation.Effect.Default );
							},
							                                              new EtiquetasModel(DataModels.CodPantalla.contratacionDTH, "cargandoIdentificaciones").valor);
							return;
						}
						
						// Runs for any non-zero code while the session is still in noCybenoTv.
						if(rootObj.cod_error != 0 && Session.esCybenoTv == esCybenoTvState.noCybenoTv) //Manejo de los codigos de error
						{
							// For -9405 and -9408, the user's name, surname and email are kept
							// only when non-blank, otherwise passed as null. Once the notice is
							// dismissed, registrarUsuario opens migrated registration with
							// correoRegistrado as its first argument.
							if(rootObj.cod_error == -9405 || rootObj.cod_error == -9408) //Suscribirse a Elrevan
							{
								string nombre = null;
								if(rootObj.usuario.nombre != null && rootObj.usuario.nombre.Trim().Length > 0)
								{
									nombre = rootObj.usuario.nombre;
								}
								
								string apellidos = null;
								if(rootObj.usuario.apellido != null && rootObj.usuario.apellido.Trim().Length > 0)
								{
									apellidos = rootObj.usuario.apellido;
								}
								
								string correo = null;
								if(rootObj.usuario.email != null && rootObj.usuario.email.Trim().Length > 0)
								{
									correo = rootObj.usuario.email;
								}
								
								MyMessageBox.Notification(rootObj.descripcionError + " MSJ: " + rootObj.cod_error, "Aceptar" ,"Cybeno").Callback+=(response) => {
									PaisesModel paisEnumeradoSeleccionado = new PaisesModel(Session.codPais);
									registrarUsuario(correoRegistrado, true, paisEnumeradoSeleccionado.codPais, nombre, apellidos, correo);
								};
							}
							else if(rootObj.cod_error == -9419 || rootObj.cod_error == -9418) //cambiar contraseña
							{
								// -9419 and -9418 open the password-change page after the notice,
								// but only when the permission check for that label passes.
								// Otherwise nothing is shown.
								if(PermisosEmpresas.tienePermisoEtiqueta("tituloCambiarContrasena"))
								{
									MyMessageBox.Notification(rootObj.descripcionError + " MSJ: " + rootObj.cod_error, "Aceptar" ,"Cybeno").Callback+=(response) => {
										CambioContrasena cambioContrasena = MyGameObject.Instantiate<CambioContrasena>();
										cambioContrasena.create(correoRegistrado, true);
										Navigation.navigateForwardTo( cambioContrasena , Navigation.Effect.HorizontalSlide );
									};
								}
							}
							else if(rootObj.cod_error == -9502) //piloto 9502
							{
								// Remaining -9502 case. On yes, the remember flag, email and (if
								// checked) password are stored, the enterprise flag is set from
								// tipo_usuario, and PIN validation opens.
								MyMessageBox.Question(pantalla.getEtiqueta ("deseaAgregarPiloto").valor).Callback+=(response) => {
									if(response)
									{
										DataModels.Session.recordarContrasena = recordar.IsChecked;
										DataModels.Session.email = correoRegistrado;
										if(recordar.IsChecked)
										{
											DataModels.Session.contrasena = contrasena.Text;
										}
										else
										{
											DataModels.Session.contrasena = string.Empty;
										}
										
										if(rootObj.usuario != null && rootObj.usuario.tipo_usuario != null && rootObj.usuario.tipo_usuario.Equals("EMPRESA"))
										{
											DataModels.Session.esUsuarioEmpresas = true;
										}
										else
										{
											DataModels.Session.esUsuarioEmpresas = false;
										}
										
										ValidarPinUsuario validarPin = MyGameObject.Instantiate<ValidarPinUsuario>();
										validarPin.create(correoRegistrado, string.Empty, Session.codPais, true, false, false, false);
										Navigation.navigateForwardTo( validarPin , Navigation.Effect.HorizontalSlide );
									}
								};
							}
							else
							{
								// Any other code shows its description and code; description "X"
								// with code -1 gives "X MSJ: -1".
								MyMessageBox.Notification(string.Format("{0} {1}",rootObj.descripcionError, "MSJ: " + rootObj.cod_error), "Aceptar" ,"Cybeno");
							}
							
							
						}
						else if(rootObj.retorno != null && rootObj.retorno.Count > 0)
						{
							// A response listing accounts in retorno is converted field by field
							// into the affiliated-numbers model for CambiarUsuario. The fixed
							// values mark it as a successful result.
							RequestObtenerNumerosAfiliados.RootObject rootObjectRetorno = new RequestObtenerNumerosAfiliados.RootObject();
							rootObjectRetorno.cod_error = 0;
							rootObjectRetorno.descripcionError = string.Empty;
							rootObjectRetorno.estado = "OK";
							rootObjectRetorno.fecha = string.Empty;
							rootObjectRetorno.retorno = new List<RequestObtenerNumerosAfiliados.Retorno>();
							foreach (RequestLoginUsuario.Retorno item in rootObj.retorno) {
								RequestObtenerNumerosAfiliados.Retorno retorno =  new RequestObtenerNumerosAfiliados.Retorno();
								
								retorno.area = item.area ;
								retorno.cod_categoria = item.cod_categoria ;
								retorno.cod_cliente = item.cod_cliente ;
								retorno.cod_cuenta = item.cod_cuenta ;
								retorno.cod_tipo = item.cod_tipo ;
								retorno.creado_el = item.creado_el ;
								retorno.creado_por = item.creado_por ;
								retorno.des_categoria = item.des_categoria ;
								retorno.des_segmento = item.des_segmento ;
								retorno.es_piloto = item.es_piloto ;
								retorno.estado = item.estado ;
								retorno.nombre_cliente = item.nombre_cliente;
								retorno.nombre_cuenta = item.nombre_cuenta ;
								retorno.num_abonado = item.num_abonado ;
								retorno.num_celular = item.num_celular ;
								retorno.numero_padre = item.numero_padre ;
								retorno.secusuarioid = item.secusuarioid ;
								retorno.secusuariovpnid = item.secusuariovpnid ;
								
								rootObjectRetorno.retorno.Add(retorno);
								
							}
							
							Scripts.DataModels.Session.email = correoRegistrado;
							Scripts.DataModels.Session.recordarContrasena = recordar.IsChecked;
							if(recordar.IsChecked)
							{
								Scripts.DataModels.Session.contrasena = contrasena.Text;
							}
							else
							{
								Scripts.DataModels.Session.contrasena = string.Empty;
							}
							
							if(rootObj.usuario != null && rootObj.usuario.tipo_usuario != null && rootObj.usuario.tipo_usuario.Equals("EMPRESA"))
							{
								DataModels.Session.esUsuarioEmpresas = true;
							}
							else
							{
								DataModels.Session.esUsuarioEmpresas = false;
							}
							
							PaisesModel paisEnumerado = new PaisesModel(Session.codPais);
							// Session.codPais is rewritten with the code of the model built from
							// it.
							Session.codPais = paisEnumerado.codPais;
							
							// Set after the loop, from the number of entries actually copied.
							rootObjectRetorno.registros = rootObjectRetorno.retorno.Count;
							
							CambiarUsuario cambiarUsuario = MyGameObject.Instantiate<CambiarUsuario>();
							// The built list, the email and the country are handed to
							// CambiarUsuario.create.
							cambiarUsuario.create(rootObjectRetorno, correoRegistrado, Session.codPais, true);
							
						}
						else if ( (Scripts.DataModels.Session.esCybenoTv == esCybenoTvState.noCybenoTv && rootObj.info != null && rootObj.usuario != null) || ( Scripts.DataModels.Session.esCybenoTv != esCybenoTvState.noCybenoTv ))
						{
							
							// Full-login branch. It is reached in noCybenoTv only when info and
							// usuario are both present; in any other TV state it runs regardless
							// of them.
							DataModels.Session.logueado = true;
							
							if(rootObj.info != null && rootObj.info.tipoClienteDTH != null)
							{
								// The type is upper-cased invariantly before comparison, so
								// "prepago" matches. PREPAGADO, HIBRIDO and PREPAGO switch to
								// loginDTH; every other value resets to noCybenoTv with an empty
								// type. This can replace an ordenServicio state set above and so
								// change the navigation target. A null info or type leaves the
								// state as it was.
								rootObj.info.tipoClienteDTH = rootObj.info.tipoClienteDTH.ToUpperInvariant();
								if(rootObj.info.tipoClienteDTH.Equals("PREPAGADO") || rootObj.info.tipoClienteDTH.Equals("HIBRIDO") || rootObj.info.tipoClienteDTH.Equals("PREPAGO") )
								{
									DataModels.Session.tipoClienteDTH = rootObj.info.tipoClienteDTH;
									DataModels.Session.esCybenoTv = esCybenoTvState.loginDTH;
								}
								else if(rootObj.info.tipoClienteDTH.Equals("POSTPAGADO") || rootObj.info.tipoClienteDTH.Equals("POSTPAGO") || rootObj.info.tipoClienteDTH.Equals("ELREVAN"))
								{
									DataModels.Session.tipoClienteDTH = string.Empty;
									DataModels.Session.esCybenoTv = esCybenoTvState.noCybenoTv;
								}
								else
								{
									DataModels.Session.tipoClienteDTH = string.Empty;
									DataModels.Session.esCybenoTv = esCybenoTvState.noCybenoTv;
								}
							}
							
							DataModels.Session.tieneCuentaEnELREVAN = true;
							
							DataModels.Session.email = correoRegistrado;
							DataModels.Session.recordarContrasena = recordar.IsChecked;
							PaisesModel paisEnumerado = new PaisesModel(Session.codPais);
							Session.codPais = paisEnumerado.codPais;
							if(rootObj.info != null)
							{
								DataModels.Session.telefono = rootObj.info.numTelefono;
							}
							
							if(DataModels.Session.esCybenoTv != esCybenoTvState.ordenServicio)
							{
								// The pilot number copies the phone, except in the service-order
								// state, where it is emptied.
								DataModels.Session.numeroPiloto = DataModels.Session.telefono;
							}
							else
							{
								DataModels.Session.numeroPiloto = string.Empty;
							}
							
							// Le inserto el pais y el numero a la tabla de numeros notificados
							
							NotificacionesModel numeroRegistrado = NotificacionesModel.numeroRegistrado(DataModels.Session.codPais.ToString());
							// numeroRegistrado is the stored row for this country.
							// numeroNotificado is a fresh model whose telefono is set only when
							// numeroPiloto parses as an int. A value with an inner dash, or one
							// above 2147483647, fails and leaves telefono untouched.
							NotificacionesModel numeroNotificado = new NotificacionesModel();
							
							numeroNotificado.codigo_pais = paisEnumerado.codPais;
							if(DataModels.Session.esCybenoTv != esCybenoTvState.ordenServicio)
							{
								int telefonoPiloto;
								if(int.TryParse(DataModels.Session.numeroPiloto, out telefonoPiloto))
									numeroNotificado.telefono = telefonoPiloto;
							}
							
							if(recordar.IsChecked)
							{
								DataModels.Session.contrasena = contrasena.Text;
							}
							else
							{
								DataModels.Session.contrasena = string.Empty;
							}
							
							if(rootObj.usuario != null && rootObj.usuario.tipo_usuario != null && rootObj.usuario.tipo_usuario.Equals("EMPRESA"))
							{
								DataModels.Session.esUsuarioEmpresas = true;
							}
							else
							{
								DataModels.Session.esUsuarioEmpresas = false;
							}
							
							// Defaults hold when info is null; the Session copies after the info
							// block always run.
							bool aplicaPortSaldos = false;
							bool esPospagoPrepago = false;
							bool aplicaBloqueo = false;
							bool aplicaTugo = false;
							bool aplicaPlanMedida = false;
							string costoPasaSaldo = string.Empty;
							
							if(rootObj.info != null)
							{
								if(rootObj.info.codUso != null && DataModels.Session.esCybenoTv != esCybenoTvState.ordenServicio)
								{
									// codUso must be numeric, because int.Parse throws
									// FormatException otherwise. It is skipped in the
									// service-order state.
									DataModels.Session.codEquipo = int.Parse(rootObj.info.codUso);
								}
								if(rootObj.info.token != null)
								{
									DataModels.Session.token = rootObj.info.token;
								}
								
								if(rootObj.info.codPrestacion != null)
								{
									DataModels.Session.codPrestacion = rootObj.info.codPrestacion;
								}
								if(rootObj.info.codPlan != null)
								{
									DataModels.Session.codPlan = rootObj.info.codPlan;
								}
								
								if(rootObj.info.numAbonado != null)
								{
									DataModels.Session.numAbonado = rootObj.info.numAbonado;
								}
								if(rootObj.info.codSituacion != null)
								{
									DataModels.Session.codSituacion = rootObj.info.codSituacion;
								}
								if(rootObj.info.codCliente != null)
								{
									DataModels.Session.codCliente = rootObj.info.codCliente;
								}
								if(rootObj.info.codCuenta != null)
								{
									DataModels.Session.codCuenta = rootObj.info.codCuenta;
								}
								
								DataModels.Session.descPlan = rootObj.info.desPlan;
								
								if(rootObj.info.aplicaPortSaldos != null)
									bool.TryParse(rootObj.info.aplicaPortSaldos,out aplicaPortSaldos);
								
								if(rootObj.info.pospagoPrep != null)
									bool.TryParse(rootObj.info.pospagoPrep,out esPospagoPrepago);
								
								if(rootObj.info.aplicaTugo != null)
									bool.TryParse(rootObj.info.aplicaTugo,out aplicaTugo);
								
								if(rootObj.info.aplicaPlanMedida != null)
									bool.TryParse(rootObj.info.aplicaPlanMedida,out aplicaPlanMedida);
								
								// The navigation-block flag is read only when the session country
								// code is 503.
								if(rootObj.info.aplicaBloqueoNav != null && Session.codPais == 503)
									bool.TryParse(rootObj.info.aplicaBloqueoNav,out aplicaBloqueo);
								
								// esFullStack is true only for the exact string "1"; null and any
								// other value give false.
								if(rootObj.info.esFullStack != null && rootObj.info.esFullStack.Equals("1"))
								{
									Session.esFullStack = true;
								}
								else
								{
									Session.esFullStack = false;
								}
								
								// Formatted with the invariant culture, so the decimal separator
								// is a dot on every device locale.
								costoPasaSaldo = rootObj.info.costoPasaSaldo.ToString(System.Globalization.CultureInfo.InvariantCulture);
								// Falls back to "-1" when the response carries no code.
								DataModels.Session.codBolsaPasoSaldo = (rootObj.info.codBolsaPasoSaldo != null) ? rootObj.info.codBolsaPasoSaldo : "-1";
								
								// Two decimals, so 5 becomes "5.00". This format uses the current
								// culture, so the separator follows the device locale.
								DataModels.Session.montoMinRecargaSOS = rootObj.info.montoMinRecargaSOS.ToString("0.00");
								DataModels.Session.montoMaxRecargaSOS = rootObj.info.montoMaxRecargaSOS.ToString("0.00");
								
							}
							Session.aplicaPortabilidadSaldos = aplicaPortSaldos;
							Session.esPostpagoPrepagado = esPospagoPrepago;
							Session.aplicaBloqueoNavegacion = aplicaBloqueo;
							Session.aplicaTugo = aplicaTugo;
							
							Session.costoPasaSaldo = costoPasaSaldo;
							Session.aplicaPlanMedida = aplicaPlanMedida;
							
							// Title, menu bar, login event and back index are refreshed only after
							// every Session field above has been written.
							Bootstrap.Script.cargarTelefonoTitulo();
							
							Bootstrap.Script.reinitializeMenuBar();
							
							AppEvents.registrarLogin(DataModels.Session.telefono);
							
							Bootstrap.Script.initBackIndex();
							
							// The main menu opens for every state except ordenServicio, which
							// opens the status page built from the full response.
							if(DataModels.Session.esCybenoTv != esCybenoTvState.ordenServicio)
							{
								//solo si es ELREVAN me tengo que ir a la home
								
								
								MenuPrincipalMain menuPrincipalMain = MyGameObject.Instantiate<MenuPrincipalMain>();
								menuPrincipalMain.correctCenter(false);
								
								Bootstrap.Script.navigateMain(menuPrincipalMain);
								
							}
							else if(DataModels.Session.esCybenoTv == esCybenoTvState.ordenServicio)
							{
								CybenoTvEstadoPage estadoPage = MyGameObject.Instantiate<CybenoTvEstadoPage>();
								estadoPage.create(rootObj);
								estadoPage.correctCenter(false);
								
								Bootstrap.Script.navigateMain(estadoPage);
							}
							
							// Bars and icon are shown again after the new main page is in place,
							// with the back icon following portalApp.
							Bootstrap.Script.hideBars(false);
							Bootstrap.Script.topBar.setBackIconVisible(Bootstrap.Script.portalApp);
							TopBar.icono.gameObject.SetActive(true);
							TopBar.icono.Hidden = false;
							
							// Catalogue update for the session country; the object is constructed
							// and not kept.
							new CatalogoActualizacion(Urls.getUrlActualizacion(DataModels.Session.codPais,"ELREVAN"), Session.codPais, null ,0);
							
							// Aqui llega la logica de mostrar el menu de mensajes
							Coroutiner.StartCoroutine(Bootstrap.Script.revisarPopupNotificacion());
							// Both notification checks run as coroutines, so login handling
							// returns without waiting for them.
							Coroutiner.StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
							
							Bootstrap.Script.topBar.setBackgroundCybenoLogo();
							
							// Asks about notifications only outside ordenServicio and off WP8. The
							// pilot phone must have parsed, the country's stored number must still
							// be 0, and the new model's notificacion must be -1. The answer stores
							// the pilot number and 1 or 0 into the stored row; on yes it also
							// sends the push-token activation.
							if(DataModels.Session.esCybenoTv != esCybenoTvState.ordenServicio && numeroNotificado.telefono != 0 && numeroRegistrado.telefono == 0 && numeroNotificado.notificacion == -1 && Platform.ActualRunningPlatform != Platform.RunningPlatform.WP8)
							{
								MyMessageBox.Question(new EtiquetasModel(CodPantalla.configuracion, Scripts.DataModels.Session.codPais, "preguntaNotificacion").valor).Callback+=(response) => {
									
									numeroRegistrado.telefono = int.Parse(DataModels.Session.numeroPiloto);
									
									numeroRegistrado.registrado = (response) ? 1 : 0;
									numeroRegistrado.insertOrUpdate();
									
									if(response)
									{
										new RequestEnvioPushToken(Urls.getUrlActivarTokenNotificaciones(DataModels.Session.codPais+"",DataModels.Session.telefono),null,null);
									}
								};
								
							}
							
							Bootstrap.Script.cargarTelefonoTitulo();
						}
						else
						{
							// Reached with a zero code and no account list when, in noCybenoTv,
							// info or usuario is missing; shows the generic error text.
							MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores ,"errorResp").valor+" MSJ: "+Scripts.MyLibs.MyHelpers.codResultadoDefault, "Aceptar" ,"Cybeno");
						}
					} , pantalla.getEtiqueta("botonEntrarLoading").valor, tituloCargando, Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8);
					
				}
				else
				{
					// The literal placeholder produces a fixed notice, then the form's first error
					// follows if any, so two notices can appear.
					if(contrasena.Text.Equals("Contraseña"))
					{
						MyMessageBox.Notification("Contraseña vacia", "Aceptar" ,"Cybeno");
					}
					
					string msg = formulario.getFirstErrorMessage();
					if(msg.Trim().Length > 0)
						MyMessageBox.Notification(msg, "Aceptar" ,"Cybeno");
				}
			};
			
			VerticalStack contenedorBotones = MyGameObject.Instantiate<VerticalStack>();
			// The container height is the page height minus both stacks' heights; width and depth
			// are the page's own.
			contenedorBotones.ActualDimentions = new Vector3(ActualDimentions.x, ActualDimentions.y - verticalStack.ActualDimentions.y - verticalStackInterno.ActualDimentions.y, ActualDimentions.z);
			contenedorBotones.AddChildren (grid);
			verticalStack.AddChildren (contenedorBotones);
			
			verticalStack.setBackground (Color.white);
			this.AddChildren (verticalStack);
			correctCenter (false);
			
			// Must stay last: every descendant added above is moved to the "AllOrthCameras" layer,
			// and anything added later would not be.
			Helpers.setLayerRecursively(gameObject, "AllOrthCameras");
		}
		
		private HorizontalStack generarStackRegistro(int codPais, Dictionary<int, PaisesModel> paisDictionary, PantallaModel pantalla, SingleSpriteDropDown pais)
		{
			// A non-blank loginMC title label for this country decides whether the second button
			// exists and how wide the first one is.
			bool tieneRegistroCliente = new EtiquetasModel(CodPantalla.loginMC, codPais, "titulo").valor.Trim().Length > 0;
			
			HorizontalStack referenciaTextoLogin = MyGameObject.Instantiate<HorizontalStack>();
			
			if(codPais != 0 && paisDictionary.ContainsKey(codPais) && paisDictionary[DataModels.Session.codPais].muestraRegistro == 1)
			{
				registroButton = MyGameObject.Instantiate<MyColorButton>();
				// With both buttons present each is 0.5 wide; alone, the button is 0.74 wide.
				registroButton.create(pantalla.getEtiqueta ("botonRegistro").valor, MyColorButton.ButtonColor.Green, (tieneRegistroCliente) ? 0.5f : 0.74f);
				registroButton.TapEvent += (sender, e) => {
					// The country is read at tap time from the dropdown's chosenKey. That key must
					// parse as an int present in the dictionary, or the tap throws.
					PaisesModel paisEnumerado = paisDictionary[int.Parse(pais.chosenKey)];
					
					registrarUsuario(string.Empty, false, paisEnumerado.codPais);
				};
				referenciaTextoLogin.AddChildren(registroButton);
			}
			
			if(tieneRegistroCliente)
			{
				MyColorButton boton = MyGameObject.Instantiate<MyColorButton>();
				boton.create(new EtiquetasModel(CodPantalla.loginMC, codPais, "titulo").valor, MyColorButton.ButtonColor.PurpleMC, (registroButton != null) ? 0.5f : 0.74f);
				boton.MarginProperty.Top = 0.06f;
				
				if(registroButton != null)
				{
					// Spacing of 0.02 is added only when it sits beside the registration button.
					boton.MarginProperty.Left = 0.02f;
				}

				boton.TapEvent += (sender, e) => {
					LoginMC paginaLoginMC = MyGameObject.Instantiate<LoginMC>();
					// LoginMC receives the dropdown's key as a string, unparsed.
					paginaLoginMC.create(pais.chosenKey);
					Navigation.navigateForwardTo( paginaLoginMC , Navigation.Effect.HorizontalSlide );
				};
				
				referenciaTextoLogin.AddChildren(boton);
			}
			
			return referenciaTextoLogin;
		}
		
		private void registrarUsuario(string numTelefono, bool esMigrado, int codPais, string nombre = null, string apellido = null, string correo = null)
		{
			// Does nothing for codPais 0. Otherwise Session.codPais is set before the page is
			// created, and RegistroUsuario gets the phone, the migrated flag and the optional name
			// fields, which are null when not supplied.
			if(codPais != 0)
			{
				Session.codPais = codPais;
				RegistroUsuario paginaRegistroCliente = MyGameObject.Instantiate<RegistroUsuario>();
				paginaRegistroCliente.create(numTelefono , esMigrado , nombre , apellido , correo);
				Navigation.navigateForwardTo( paginaRegistroCliente , Navigation.Effect.HorizontalSlide );
			}
		}
	}
}
