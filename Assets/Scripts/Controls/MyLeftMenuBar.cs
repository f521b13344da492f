using System.Collections.Generic;
using Gui3D.Controls;
using System;
using UnityEngine;
using iBoxDB.LocalServer;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;
using Scripts.DataModels;
using System.Linq;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.Controls
{
	/// <summary>
	/// Slide-in side menu. The horizontal stack holds the menu column plus a dismiss strip to its
	/// right, and slides along x between on-screen and off-screen.
	/// </summary>
	public class MyLeftMenuBar : MyGameObject
	{
		protected class MyLeftMenuBarPlaceHolder
		{
			public EtiquetasModel etiqueta { get; set; }
		}
		
		HorizontalStack horizontalStack;
		HorizontalStack bottomPanel;
		EmptySpace iconBuzonNotificaciones;
		
		protected bool isShown = false;
		private static MyMessageBox.CallbackEvent ws;
		
		static MyLeftMenuBar instance = null;
		
		
		
		
		
		
		/// <summary>
		/// Last menu built by create; null before the first call.
		/// </summary>
		public static MyLeftMenuBar Instance {
			get {
				return instance;
			}
		}
		
		public bool IsShown
		{
			get {
				return isShown;
			}
			set {
				// Opening is silently refused while any of these popups or pages exists in the
				// scene. Closing always goes ahead.
				if(value)
				{
					if(FindObjectOfType(typeof(PopupAlertaFacturas))!=null
					   ||FindObjectOfType(typeof(PopupEvaluarApp))!=null
					   ||FindObjectOfType(typeof(PopupModificarRecurrentes))!=null
					   ||FindObjectOfType(typeof(PopupNotificaciones))!=null
					   ||FindObjectOfType(typeof(PopupSaldoPostpago))!=null
					   ||FindObjectOfType(typeof(PopupTerminosCodigoCybeno))!=null
					   ||FindObjectOfType(typeof(CambiarUsuario))!=null
					   )
					{
						return;
					}
				}
				
				// Set before the tween so that checkUnread, run on completion, sees the final
				// state.
				isShown = value;
				
				
				float targetX = 0;
				if(isShown)
				{
				    // Aligns the menu's left edge with the screen's left edge. For a screen 4 wide
				    // and a menu 3 wide, open is x = -0.5 and closed is x = -3.5.
				    targetX = -Helpers.getScreenWorldDimentions().x/2 + ActualDimentions.x/2;
					// Checked on every open, because login state can change after the menu is
					// built.
					if(Session.logueado)
					{
						bottomPanel.Hidden = false;
						bottomPanel.activateAll();
					}
					else
					{
						bottomPanel.Hidden = true;
						bottomPanel.deactivateAll();
					}
				    // Snaps the stack to the closed x, so opening always slides in from
				    // off-screen.
				    correctCenter();
				}
				else
				{
					targetX = -Helpers.getScreenWorldDimentions().x/2 - ActualDimentions.x/2;
				}
				
				// The callback goes to Instance, the latest menu, after both opening and closing.
				// checkUnread does nothing while closed.
				iTween.MoveTo(horizontalStack.gameObject, iTween.Hash("x", targetX,
				                                                      "islocal", true,
				                                                      "time", .5f,
				                                                      "easetype", iTween.EaseType.easeOutExpo,
				                                                      "oncomplete", "checkUnread",
				                                                      "oncompletetarget", Instance.gameObject));
			}
		}

		/// <summary>
		/// No tween, so checkUnread is not triggered. The offset is applied to the current x, not
		/// to an absolute position.
		/// </summary>
		public void hideUnanimated()
		{
			if(!isShown) return;
			isShown = false;
			horizontalStack.gameObject.transform.localPosition = new Vector3(horizontalStack.gameObject.transform.localPosition.x - Helpers.getScreenWorldDimentions().x/2 - ActualDimentions.x/2, 
			                                                 				 horizontalStack.gameObject.transform.localPosition.y, 
			                                                 				 horizontalStack.gameObject.transform.localPosition.z);
		}
		
		/// <summary>
		/// Only while open, logged in, and with a mailbox icon. The icon shows the unread texture
		/// when any entry has leido "NO". A failed, empty or uncastable response shows the read
		/// icon.
		/// </summary>
		public void checkUnread()
		{
			if(isShown && iconBuzonNotificaciones!=null && Session.logueado)
			{
				RequestBuzonNotificaciones request = null;
				
				request = new RequestBuzonNotificaciones(
					Urls.getUrlBuzonNotificaciones(),
					delegate() {
						if(request!=null && request.rootObject!=null)
						{
							RequestBuzonNotificaciones.RootObject notifJSON = null;
							try
							{
								// A failed cast leaves notifJSON null and is handled like an empty
								// list.
								notifJSON = (RequestBuzonNotificaciones.RootObject)request.rootObject;
							}
							catch (Exception) {
							}
							if(notifJSON!=null && notifJSON.retorno != null && notifJSON.retorno.Count>0)
							{
								if(notifJSON.retorno.Any(x => "NO".Equals(x.leido)))
								{
									if(iconBuzonNotificaciones!=null)
										iconBuzonNotificaciones.setBackground("Textures/ElrevanTextures/Icons/iconBuzonNotificacionesSinLeer",true);
								}
								else
								{
									if(iconBuzonNotificaciones!=null)
										iconBuzonNotificaciones.setBackground("Textures/ElrevanTextures/Icons/iconBuzonNotificaciones",true);
								}
							}
							else
							{
								if(iconBuzonNotificaciones!=null)
									iconBuzonNotificaciones.setBackground("Textures/ElrevanTextures/Icons/iconBuzonNotificaciones",true);
							}
						}
						else
						{
							
							if(iconBuzonNotificaciones!=null)
								iconBuzonNotificaciones.setBackground("Textures/ElrevanTextures/Icons/iconBuzonNotificaciones",true);
						}
						// Keeps the icon on the TopOrthCamera layer after its background changes.
						Helpers.setLayerRecursively(iconBuzonNotificaciones.gameObject, "TopOrthCamera");
					},
					string.Empty
					);
			}
			
		}
		
		/// <summary>
		/// Replaces the static instance. The previous menu is not destroyed here.
		/// </summary>
		public static MyLeftMenuBar create(string titleStr, List<MyLeftMenuBarButton> buttonList)
		{

			instance = Instantiate<MyLeftMenuBar>();			
			instance.createProtected(titleStr,buttonList);
			
			instance.correctCenter();
			instance.transform.position = new Vector3(0,0,80);
			return instance;
		}
		
		public override Vector3 ActualDimentions { 
			get {
				
				return horizontalStack.ActualDimentions;
			}
			set {
				
				horizontalStack.ActualDimentions=value;
			}
		}	
		
		/// <summary>
		/// Always moves the stack to the closed x without touching isShown. The bottom panel sits
		/// 0.015 above the bottom screen edge seen by the top orthographic camera. With that edge
		/// at y = -3 and a panel 0.1 high, its centre lands at -2.935.
		/// </summary>
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter(animated);
			
			Helpers.setLayerRecursively(gameObject,LayerMask.NameToLayer("TopOrthCamera"));
			Vector3 pos = horizontalStack.transform.localPosition;
			pos.x = - Helpers.getScreenWorldDimentions().x/2 - ActualDimentions.x/2;
			horizontalStack.transform.localPosition = pos;
			
			pos = bottomPanel.transform.localPosition;
			Vector3 screen = BaseConfiguration.Script.TopOrthographicCamera.ScreenToWorldPoint (Vector3.zero);
			pos.y = screen.y + bottomPanel.ActualDimentions.y/2 + 0.015f;
			bottomPanel.transform.localPosition = pos;
		}
		
		
		
		protected void createProtected(string titleStr, List<MyLeftMenuBarButton> buttonList)
		{
			VerticalStack vs = Instantiate<VerticalStack>();
			horizontalStack = Instantiate<HorizontalStack>();
			vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			vs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
			// Menu column is 75% of the screen width and the full screen height.
			vs.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x*0.75f, Helpers.getScreenWorldDimentions().y,0.01f);
			
			HorizontalStack hs = Instantiate<HorizontalStack>();
			hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			EmptySpace logoCybeno = Instantiate<EmptySpace>();
			logoCybeno.MarginProperty.Top = 0.05f;
			logoCybeno.MarginProperty.Bottom = 0.15f;
			logoCybeno.MarginProperty.Left = 0.08f;
			logoCybeno.ActualDimentions = Vector3.one * 0.15f;
			logoCybeno.setBackground("Textures/ElrevanTextures/Icons/logoCybenoBlanco",true);
			hs.AddChildren(logoCybeno);
			hs.ActualDimentions = new Vector3(vs.ActualDimentions.x,hs.ActualDimentions.y,hs.ActualDimentions.z);
			
			vs.AddChildren(hs);
			
			int count = 0;
			foreach (MyLeftMenuBarButton button in buttonList)
			{
				++count;
				vs.AddChildren(button);
				button.TapEvent += delegate (MyGameObject sender, System.EventArgs e) {
					var menuPlaceHolder = sender.menuPlaceHolder;

					// The menu stays open only when the sender's menuPlaceHolder is true.
					if(!(bool)menuPlaceHolder){
						IsShown = false;

					}

					var page = Navigation.CurrentPage as MyPage;
					if (page != null)
					{
						page.refreshTopBar(true);
					}
				};
				
			}
			
			bottomPanel = Instantiate<HorizontalStack>();
			bottomPanel.ActualDimentions = new Vector3(vs.ActualDimentions.x,0.1f,1);
			bottomPanel.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
			// Set at build time; IsShown re-evaluates it on each open.
			bottomPanel.Hidden = !Session.logueado;

			// In ordenServicio mode only the logout icon is added.
			if(Session.esCybenoTv != esCybenoTvState.ordenServicio)
			{
				EmptySpace iconAgregar = Instantiate<EmptySpace>();
				// Height 0.1 × 0.8 = 0.08, so the width is about 0.1007.
				iconAgregar.ActualDimentions = new Vector3(1.2586207f*bottomPanel.ActualDimentions.y*0.8f, bottomPanel.ActualDimentions.y*0.8f);
				iconAgregar.setBackground("Textures/ElrevanTextures/Icons/iconAgregarAfiliado",true);
				iconAgregar.MarginProperty.Right = 0.05f;
				iconAgregar.createColiderBackground();
				iconAgregar.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					IsShown = false;
					// Business users without a tieneCuentaEnELREVAN account but with an MC session
					// request permission. Other such users are asked to register. Everyone else
					// goes to PIN validation.
					if(!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
					{
						if(Session.esUsuarioEmpresas){
							var solicitarCambio = Instantiate<SolicitaPermisoAsociarLineas>();
							solicitarCambio.create();
							Navigation.navigateForwardTo(solicitarCambio);
						}
						else{
							MyMessageBox mensaje = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
							mensaje.Callback+= delegate(bool response) {
								
								if(response)
								{
									RegistroUsuario pg = Instantiate<RegistroUsuario>();
									pg.create(Session.telefono, false, string.Empty, string.Empty,
									          string.Empty, true);
									Navigation.navigateForwardTo(pg);
								}
							};
						}
					}
					else{
						ValidarPinUsuario vd = Instantiate<ValidarPinUsuario>();
						vd.create(Session.email, string.Empty, Session.codPais, true, false, false, false);					
						Navigation.navigateForwardTo(vd);
					}
					StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
				};
				bottomPanel.AddChildren(iconAgregar);
				
				EtiquetasModel buzon = new EtiquetasModel(CodPantalla.menuPrincipal,"buzonNotificaciones");
				// Without a non-blank label and the permission, iconBuzonNotificaciones stays null
				// and checkUnread skips its request.
				if( buzon != null && buzon.valor!=null && buzon.valor.Trim().Length > 0 
				   && PermisosEmpresas.tienePermisoEtiqueta("buzonNotificaciones"))
				{
					iconBuzonNotificaciones = Instantiate<EmptySpace>();
					iconBuzonNotificaciones.ActualDimentions = Vector3.one*bottomPanel.ActualDimentions.y*0.8f;
					iconBuzonNotificaciones.setBackground("Textures/ElrevanTextures/Icons/iconBuzonNotificaciones",true);
					iconBuzonNotificaciones.createColiderBackground();
					iconBuzonNotificaciones.MarginProperty.Right = 0.05f;
					iconBuzonNotificaciones.TapEvent+= delegate(MyGameObject sender, EventArgs e) {
						IsShown = false;
						buzon.GoToPage();
						StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
					};
					bottomPanel.AddChildren(iconBuzonNotificaciones);
				}
				
				EmptySpace iconConfig = Instantiate<EmptySpace>();
				iconConfig.ActualDimentions = Vector3.one*bottomPanel.ActualDimentions.y*0.9f;
				iconConfig.setBackground("Textures/ElrevanTextures/Icons/iconConfiguracion",true);
				// The collider is built from this 0.8 size.
				iconConfig.ActualDimentions = Vector3.one*bottomPanel.ActualDimentions.y*0.8f;
				iconConfig.createColiderBackground();
				iconConfig.MarginProperty.Right = 0.05f;
				iconConfig.TapEvent+= delegate(MyGameObject sender, EventArgs e) {
					IsShown = false;
					Configuraciones pg = Instantiate<Configuraciones>();
					pg.create();
					Navigation.navigateForwardTo(pg);
					StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
				};
				bottomPanel.AddChildren(iconConfig);
				
				
				
				EmptySpace btnAyuda = Instantiate<EmptySpace>();
				btnAyuda.ActualDimentions = Vector3.one*bottomPanel.ActualDimentions.y*0.9f;
				btnAyuda.setBackground("Textures/ElrevanTextures/Icons/iconAyuda",true);
				btnAyuda.ActualDimentions = Vector3.one*bottomPanel.ActualDimentions.y*0.8f;
				btnAyuda.createColiderBackground();
				btnAyuda.MarginProperty.Right = 0.05f;
				btnAyuda.TapEvent+= delegate(MyGameObject sender, EventArgs e) {
					IsShown = false;
					Navigation.navigateToStack(3);
					((MyPage)Navigation.CurrentPage).refreshTopBar(false);
					StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
				};
				bottomPanel.AddChildren(btnAyuda);
			}
			
			EmptySpace btnLogout = Instantiate<EmptySpace>();
			btnLogout.ActualDimentions = Vector3.one*bottomPanel.ActualDimentions.y*0.8f;
			btnLogout.setBackground("Textures/ElrevanTextures/Icons/iconCerrarSesion",true);
			btnLogout.createColiderBackground();
			btnLogout.MarginProperty.Right = 0.02f;
			btnLogout.TapEvent+= delegate(MyGameObject sender, EventArgs e) 
			{
				// Resets the hamburger icon before closing. Logout happens only after the user
				// confirms.
				TopBar.hamburgerIcon.setBackground("Textures/ElrevanTextures/Icons/hamburger_icon",true);
				TopBar.hamburgerIcon.setBackgroundRendererSortingOrder(1);
				IsShown = false;
				MyMessageBox mb = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion,Session.codPais, "confirmarCerrarSesion").valor);
				mb.Callback+= delegate(bool response) {
					if(response)
					{
						// Runs on Coroutiner, since a coroutine started on this object stops if
						// the object is destroyed or deactivated.
						Scripts.Data.Coroutiner.StartCoroutine(Bootstrap.Script.logout());
					}
				};
				
			};
			bottomPanel.AddChildren(btnLogout);
			
			vs.AddChildren(bottomPanel);
			
			vs.setBackground(MyColors.green,"Mobile/Particles/Alpha Blended");
			horizontalStack.AddChildren(vs);
			
			Vector3 size = vs.ActualDimentions;
			size.x = 0.08f;
			EmptySpace sample = Instantiate<EmptySpace>();
			// The dismiss strip fills the screen width left after the column. Screen 4 and column
			// 3 give a strip 1 wide.
			size.x = Helpers.getScreenWorldDimentions().x - horizontalStack.ActualDimentions.x;
			sample.ActualDimentions = size;
			sample.createColiderBackground();
			
			// Closes on press rather than on tap.
			sample.MouseDownEvent+= delegate(MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) {
				IsShown = false;
			};
			
			horizontalStack.AddChildren(sample);
			
			AddChildren(horizontalStack);
			horizontalStack.createColiderBackground();
			
			// Bypasses the IsShown setter, so there is no popup check and no tween. correctCenter
			// below places the stack closed.
			isShown = false;
			
			correctCenter();
		}
	}
}
