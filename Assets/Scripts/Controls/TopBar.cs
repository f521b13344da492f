/*
 * Builds the blue top navigation bar: a back/logo icon on the left, a phone-number row above the
 * page title in the middle, and a hamburger icon on the right. Pages update it through
 * setPageTitle and setBackIconVisible. The back tap either asks to quit the app or navigates
 * backward. Tapping the number starts a chain that ends in a number-change popup fed with server
 * responses, validated in createPopupCambioNumero. Several parts are static, so the latest
 * AwakeContent call decides what they point to.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;
using UnityEngine;

namespace Scripts.Controls
{
	public class TopBar : MyGameObject
	{
		private HorizontalStack horizontalStack;
		/// <summary>
		/// Static members are shared by every TopBar; each AwakeContent overwrites telefono, icono
		/// and hamburgerIcon with the newest instance's objects.
		/// </summary>
		public static CybenoBoldWhiteTextBox telefono{ get; set;}

		public static EmptySpace icono{ get; set;}
		public static StaticGrid gridOfertas;
		public static CybenoWhiteTextBox labelOfertas;
		private CybenoWhiteTextBox pageTitleTextBox;
		private EmptySpace backIcon;
		private BoxCollider backIconCollider;
		public static Image alert_icon;
		public static Image hamburgerIcon = null;

		private float updateTopBar = 0f;

		public TopBar ()
		{
		
		}

		override public Vector3 ActualDimentions {
			get {
				return horizontalStack.ActualDimentions;
			}
		}

		override public void correctCenter(bool animated = false){
			base.correctCenter (animated);
		}

		/// <summary>
		/// Either request may be null. Each response root is passed on only if it passes the checks
		/// below, otherwise null, and CambiarUsuario is then created with whatever survived.
		/// </summary>
		private void createPopupCambioNumero(RequestObtenerOrdenesServicioDTH rqOrdenes, RequestObtenerNumerosAfiliados rqAfiliados){
			RequestObtenerNumerosAfiliados.RootObject rootAfiliados = null;
			if (rqAfiliados != null && rqAfiliados.rootObject != null) {
				rootAfiliados = rqAfiliados.rootObject as RequestObtenerNumerosAfiliados.RootObject;
			}
			// An affiliates response is dropped when missing, when cod_error is negative or when
			// retorno is null.
			if (rootAfiliados==null || rootAfiliados.cod_error < 0 || rootAfiliados.retorno == null) {
				rootAfiliados=null;
			}
			RequestObtenerOrdenesServicioDTH.RootObject rootOrdenes=null;
			if(rqOrdenes!=null && rqOrdenes.rootObject!=null)
				rootOrdenes = rqOrdenes.rootObject as RequestObtenerOrdenesServicioDTH.RootObject;
			// An orders response is kept only when mensaje.codResultado is exactly "0".
			if(rootOrdenes==null || rootOrdenes.mensaje==null || rootOrdenes.mensaje.codResultado==null || !rootOrdenes.mensaje.codResultado.Equals("0"))
				rootOrdenes=null;
			CambiarUsuario nuevoCambiarUsuario = MyGameObject.Instantiate<CambiarUsuario> ();
			nuevoCambiarUsuario.create (rootAfiliados, Session.email, Session.codPais, false, rootOrdenes);
		}

		/// <summary>
		/// Children are added left to right as back icon, label-and-number column, hamburger, and
		/// then the whole bar is stretched to the screen width.
		/// </summary>
		override public void AwakeContent ()
		{
			horizontalStack = Instantiate<HorizontalStack> ();
			horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			horizontalStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;


			backIcon = Instantiate<EmptySpace> ();
			backIcon.ActualDimentions = Vector3.one * 0.15f;
			backIcon.setBackground ("Textures/ElrevanTextures/Icons/logoCybenoBlanco",true);
			backIcon.MarginProperty.Left = 0.08f;
			backIcon.createColiderBackground ();
			// Back icon's collider is enlarged to 0.2 × 0.2, keeping its depth, so the tap area is
			// bigger than the 0.15 image.
			backIconCollider = backIcon.GetComponentInChildren<BoxCollider> ();
			backIconCollider.size = new Vector3 (0.2f, 0.2f, backIconCollider.size.z);
			backIcon.TapEvent += backIconTapped;

			hamburgerIcon = Instantiate<Image> ();
			hamburgerIcon.createFromResources ("Textures/ElrevanTextures/Icons/hamburger_icon",0.09f);
			hamburgerIcon.MarginProperty.Top = 0f;
			hamburgerIcon.MarginProperty.Right = 0.05f;
			hamburgerIcon.createColiderBackground ();
			hamburgerIcon.GetComponentInChildren<BoxCollider> ().size = Vector3.one*.2f;
			// Hamburger tap starts the offers-notification refresh coroutine and opens the left
			// menu at the same moment.
			hamburgerIcon.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
				MyLeftMenuBar.Instance.IsShown = true;
			};

			HorizontalStack numberHorizontalStack = Instantiate<HorizontalStack>();
			telefono = Instantiate<CybenoBoldWhiteTextBox> ();
			telefono.create (" ", .4f);
			telefono.FontSize = 0.08f;
			telefono.AligmentMode = CCText.AlignmentMode.Center;

			numberHorizontalStack.AddChildren (telefono);
			icono = Instantiate<EmptySpace>();
			// Phone icon is a square 0.9 times the phone font size: 0.08 × 0.9 = 0.072.
			icono.ActualDimentions = new Vector3(telefono.FontSize*.9f,telefono.FontSize*.9f);
			icono.setBackground("Textures/ElrevanTextures/Icons/iconTelefonoCirculo",true);
			numberHorizontalStack.AddChildren(icono);
			numberHorizontalStack.correctCenter();
			numberHorizontalStack.createColiderBackground();
			numberHorizontalStack.TapEvent += editarTelefono;

			VerticalStack labelAndNumber = Instantiate<VerticalStack> ();
			labelAndNumber.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			labelAndNumber.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;

			HorizontalStack labelAndNumberHorizontalStack = Instantiate<HorizontalStack> ();
			labelAndNumberHorizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			labelAndNumberHorizontalStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;

			pageTitleTextBox = Instantiate<CybenoWhiteTextBox> ();
			// Title gets the screen width left after the back icon and hamburger widths and their
			// margins, so it fills the space between them.
			pageTitleTextBox.create (" ", Helpers.getScreenWorldDimentions ().x - backIcon.ActualDimentions.x - backIcon.MarginProperty.Left - backIcon.MarginProperty.Right - hamburgerIcon.ActualDimentions.x - hamburgerIcon.MarginProperty.Left - hamburgerIcon.MarginProperty.Right);
			pageTitleTextBox.FontSize = telefono.FontSize;
			pageTitleTextBox.AligmentMode = CCText.AlignmentMode.Center;
			// Title height is forced to the back icon's 0.15 height.
			pageTitleTextBox.ActualDimentions = new Vector3 (pageTitleTextBox.ActualDimentions.x, backIcon.ActualDimentions.y, pageTitleTextBox.ActualDimentions.z);
			labelAndNumberHorizontalStack.AddChildren (pageTitleTextBox);

			labelAndNumber.AddChildren (numberHorizontalStack);
			labelAndNumber.AddChildren (labelAndNumberHorizontalStack);
			// Column height gets 0.1 extra, and depth is set to 0.1.
			labelAndNumber.ActualDimentions = new Vector3 (labelAndNumber.ActualDimentions.x, labelAndNumber.ActualDimentions.y+.1f,.1f);

			horizontalStack.AddChildren (backIcon);
			horizontalStack.AddChildren (labelAndNumber);
			horizontalStack.AddChildren (hamburgerIcon);
			horizontalStack.ActualDimentions = new Vector3 (Helpers.getScreenWorldDimentions ().x, horizontalStack.ActualDimentions.y, horizontalStack.ActualDimentions.z);
			horizontalStack.setBackground (MyColors.blue, "Mobile/Particles/Alpha Blended");
			AddChildren (horizontalStack);

			correctCenter ();
		}
			
		/// <summary>
		/// Besides the title text, the phone icon is shown only while Session.logueado is true.
		/// </summary>
		public void setPageTitle (string text)
		{
			pageTitleTextBox.Text = text;
			icono.gameObject.SetActive (Session.logueado);
		}

		public void setBackIconVisible (bool visible)
		{
			// Hiding deactivates the collider's game object so the icon no longer takes taps, and
			// shows the logo texture instead of the back arrow.
			backIconCollider.gameObject.SetActive (visible);
			if (visible)
				backIcon.setBackground ("Textures/ElrevanTextures/Icons/backIcon",true);
			else
				backIcon.setBackground ("Textures/ElrevanTextures/Icons/logoCybenoBlanco",true);
		}

		public void setBackgroundCybenoLogo(){
			backIcon.setBackground ("Textures/ElrevanTextures/Icons/logoCybenoBlanco",true);
		}

		/// <summary>
		/// Static handler, so it reads only Session, Navigation and scene state rather than any
		/// TopBar fields.
		/// </summary>
		static void backIconTapped (MyGameObject sender, EventArgs e)
		{
			// At the root of navigation while logged in, a back tap asks for confirmation and
			// quits the application only on a yes.
			if (Session.logueado && Navigation.CurrentNavigationStack.Count == 0) {
				EtiquetasModel eti = new EtiquetasModel(CodPantalla.barraNavegacion,"cerrarApp");
				MyMessageBox box = MyMessageBox.Question (eti.valor);
				box.Callback += delegate(bool response) {
					if (response) {
						Application.Quit ();
					}
				};
			} else if (FindObjectOfType (typeof(GraficasNivelDos)) != null) {
				Navigation.navigateBackward (Navigation.Effect.Default);
			} else {
				Navigation.navigateBackward ();
			}
		}

		void editarTelefono (MyGameObject sender, EventArgs e)
		{
			// Returns early if a CambiarUsuario popup is already open, so repeated taps don't
			// stack popups, and also when nobody is logged in.
			if (FindObjectOfType<CambiarUsuario> () != null)
				return;
			if (!Session.logueado){
				return;
			}
			// For sessions with SesionConMC set but the account flag false, business users go to
			// the line-association permission page and others are asked whether to register.
			if (Session.SesionConMC && !Session.tieneCuentaEnELREVAN) {
				if (Session.esUsuarioEmpresas) {
					SolicitaPermisoAsociarLineas solicitaPermiso = MyGameObject.Instantiate<SolicitaPermisoAsociarLineas> ();
					solicitaPermiso.create ();
					Navigation.navigateForwardTo (solicitaPermiso);
				} else {
					MyMessageBox box = MyMessageBox.Question (new EtiquetasModel (CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
					box.Callback += delegate(bool response) {
						if (response) {
              						RegistroUsuario pageRegistro = MyGameObject.Instantiate<RegistroUsuario> ();
							pageRegistro.create (Session.telefono, false);
							Navigation.navigateForwardTo (pageRegistro);
						}
					};
				}
			} else if (string.IsNullOrEmpty (Session.numeroPiloto)) {
				// Without a pilot number only service orders are fetched, and the popup is built
				// with no affiliates data. Each request variable is declared before assignment so
				// its completion delegate can read that same request through the captured
				// variable.
				RequestObtenerOrdenesServicioDTH requestOrdenes = null;
				requestOrdenes = new RequestObtenerOrdenesServicioDTH (Urls.getUrlOrdenesDeServicioDTH (Session.email, !(Session.esCybenoTv == esCybenoTvState.ordenServicio)), delegate {createPopupCambioNumero(requestOrdenes,null);}, new EtiquetasModel(CodPantalla.ElegirPiloto,"labelCargando").valor, true);
			} else {
				// With a pilot number the calls are chained: affiliated numbers first, then in its
				// completion the service orders, and finally the popup receives both requests.
				RequestObtenerNumerosAfiliados requestActualizacion = null;
				requestActualizacion = new RequestObtenerNumerosAfiliados (Urls.getUrlObtenerNumeros (Session.email, Session.codPais.ToString ()), delegate {
					RequestObtenerOrdenesServicioDTH requestOrdenes = null;
					requestOrdenes =  new RequestObtenerOrdenesServicioDTH (Urls.getUrlOrdenesDeServicioDTH (Session.email, true), delegate {createPopupCambioNumero(requestOrdenes,requestActualizacion);}, new EtiquetasModel(CodPantalla.ElegirPiloto,"labelCargando").valor,true);
				},new EtiquetasModel(CodPantalla.ElegirPiloto,"labelCargando").valor);
			}
		}
	}
}
