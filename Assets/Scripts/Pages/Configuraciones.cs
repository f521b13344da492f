/*
 * Builds a settings page from screen labels and wires up its actions. create() loads the screen
 * labels and the stored push-notification record, then fills a Menu with up to three titled
 * sections: restoring the app, changing the password and a push-notification switch. Each section
 * appears only when its permission, login and label checks pass. A tap on the switch sends an
 * activate or deactivate request, held in serv, whose completion runs callBackNotificaciones. That
 * callback flips the switch, updates the description and saves the record; Dispose releases the
 * request held last.
 */
using System;
using Gui3D;
using Gui3D.Controls;
using UnityEngine;
using Gui3D.Base;
using Scripts.DataModels;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.Data;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
	public class Configuraciones:  MyPage, IDisposable
	{
		/// <summary>
		/// Set only when the notification section is built; callBackNotificaciones reads and flips
		/// it, together with notificaDesc.
		/// </summary>
		MyCheckButton pushNotificationsCheckBox;
		CybenoBlackTextBox notificaDesc;
		/// <summary>
		/// Shared top margin for the description texts and the switch, so both columns of a section
		/// start at the same offset.
		/// </summary>
		readonly float padTop=.03f;//3%
		/// <summary>
		/// Holds the most recent activate or deactivate request; each tap replaces it, so
		/// callBackNotificaciones and Dispose see only the latest one.
		/// </summary>
		private RequestActivarDesactivarServicio serv;

		public Configuraciones() 
		{		}

		private PantallaModel pantalla; //pantalla de configuraciones
		private NotificacionesModel notificacion; //datos de telefono registrado en notificaciones


		/// <summary>
		/// The tap handlers and callBackNotificaciones read the fields filled here (pantalla,
		/// notificacion, the switch and its description), so this runs before any of them.
		/// </summary>
		public void create()
		{
			this.init( new EtiquetasModel(CodPantalla.barraNavegacion,"ayuda").valor );

			this.pantalla=new PantallaModel(CodPantalla.configuracion);
			// Loads the stored registration for the current country; concatenating string.Empty
			// turns Session.codPais into its string form for the lookup. Its telefono decides the
			// switch's starting state further down.
			notificacion =NotificacionesModel.numeroRegistrado(Session.codPais+string.Empty);

			// A single Menu stacks every section; it is sized to the page so the final
			// correctCenter can centre it.
			Menu menu = Menu.Instantiate<Menu>();
			menu.ActualDimentions = this.ActualDimentions;

			HorizontalStack configuracionesTitle = HorizontalStack.Instantiate<HorizontalStack>();
			configuracionesTitle.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
			configuracionesTitle.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			configuracionesTitle.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			CybenoWhiteTextBox textoConfiguraciones = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			textoConfiguraciones.create("Configuraciones", this.ActualDimentions.x,0, 0);
			textoConfiguraciones.FontSize=.08f;
			textoConfiguraciones.AligmentMode= CCText.AlignmentMode.Center;
			configuracionesTitle.AddChildren(textoConfiguraciones);
			// Adds .08 to the stack's height, the same as the title's font size, and keeps its
			// width and depth.
			configuracionesTitle.ActualDimentions = new Vector3(configuracionesTitle.ActualDimentions.x,configuracionesTitle.ActualDimentions.y+.08f,configuracionesTitle.ActualDimentions.z);
			configuracionesTitle.setBackground( MyColors.blue, "Mobile/Particles/Alpha Blended" );
			menu.Add( configuracionesTitle );

			// This grid variable is reused: each later section assigns a fresh two-column, one-row
			// grid before adding it, with the description in column 0 and the button or switch in
			// column 1. The first grid is added to the menu only when the restore permission is
			// granted.
			StaticGrid opcionEliminarCuenta= StaticGrid.Instantiate<StaticGrid>();
			opcionEliminarCuenta.create(2,1);
			opcionEliminarCuenta.MarginProperty.Top=.1f;
			opcionEliminarCuenta.MarginProperty.Bottom=.06f;
			    
			if(PermisosEmpresas.tienePermisoEtiqueta("restaurarApp"))
			{
				CybenoBlackTextBox restaurarApp= MyGameObject.Instantiate<CybenoBlackTextBox>();
                restaurarApp.create( pantalla.getEtiqueta("descripcion").valor ,this.ActualDimentions.x*.6f,.05f,.04f);
				restaurarApp.FontColor=MyColors.grayText;
				restaurarApp.MarginProperty.Top=padTop;
				opcionEliminarCuenta.addChildren( 0,0, restaurarApp) ;

				MyColorButton EliminarButtom = MyGameObject.Instantiate<MyColorButton>();
				EliminarButtom.create( pantalla.getEtiqueta("restaurarApp").valor, MyColorButton.ButtonColor.Green ,this.ActualDimentions.x*.35f );
				opcionEliminarCuenta.addChildren( 1,0, EliminarButtom) ;	

				menu.Add( opcionEliminarCuenta );

			    // Restoring asks for confirmation first; only a yes answer continues to the
			    // loading box and the rebuild.
			    EliminarButtom.TapEvent += (MyGameObject sender, EventArgs e) =>
				{
                    MyMessageBox.Question(pantalla.getEtiqueta("restaurarAppConf").valor).Callback += (bool response) =>
					{
						if(response)
						{	
							MyMessageBox msgBox = MyMessageBox.Loading(pantalla.getEtiqueta("restaurarAppLoading").valor );
							// The local database is deleted before the catalogue request starts.
							// The loading box stays open until the request's completion action
							// destroys it and shows the completion notice.
							SQLiteConnector.deleteDB();
							new Scripts.JsonModels.Actualizacion.CatalogoActualizacion(Urls.getUrlActualizacion(Session.codPais,"ELREVAN"),Session.codPais,
							                                                                                                        new Action(()=>{
							   msgBox.destroy();
							   MyMessageBox.Notification("Restauracion completada","Aceptar","Cybeno");
							                                                                                                        }),0);

						}
					};

						
				};

			}
			// Shown only when the label has text, a user is logged in and the permission is
			// granted; an empty label hides the whole section.
			if(pantalla.getEtiqueta("tituloCambiarContrasena").valor.Length>0 && Session.logueado && PermisosEmpresas.tienePermisoEtiqueta("tituloCambiarContrasena"))
			{
				
				opcionEliminarCuenta= StaticGrid.Instantiate<StaticGrid>();
				opcionEliminarCuenta.create(2,1);
				opcionEliminarCuenta.MarginProperty.Top=.1f;
				opcionEliminarCuenta.MarginProperty.Bottom=.06f;



				configuracionesTitle = HorizontalStack.Instantiate<HorizontalStack>();
				configuracionesTitle.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
				configuracionesTitle.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
				configuracionesTitle.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
				textoConfiguraciones = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				textoConfiguraciones.create( pantalla.getEtiqueta("tituloCambiarContrasena").valor, this.ActualDimentions.x,0, 0);
				textoConfiguraciones.FontSize=.08f;
				textoConfiguraciones.AligmentMode= CCText.AlignmentMode.Center;
				configuracionesTitle.AddChildren(textoConfiguraciones);
				configuracionesTitle.ActualDimentions = new Vector3(configuracionesTitle.ActualDimentions.x,configuracionesTitle.ActualDimentions.y+.08f,configuracionesTitle.ActualDimentions.z);
				configuracionesTitle.setBackground( MyColors.blue, "Mobile/Particles/Alpha Blended" );
				menu.Add( configuracionesTitle );

				CybenoBlackTextBox cambioContrasena= MyGameObject.Instantiate<CybenoBlackTextBox>();
				cambioContrasena.create(pantalla.getEtiqueta("descripcionCambiarContrasena").valor, Helpers.getScreenWorldDimentions().x*.6f, .05f, .04f);
				cambioContrasena.MarginProperty.Top=padTop;
				cambioContrasena.FontColor=MyColors.grayText;
				opcionEliminarCuenta.addChildren( 0,0, cambioContrasena) ;

				MyColorButton cambioContrasenaButton = MyGameObject.Instantiate<MyColorButton>();
				cambioContrasenaButton.create( pantalla.getEtiqueta("botonCambiarContrasena").valor, MyColorButton.ButtonColor.Green ,this.ActualDimentions.x*.35f );
				opcionEliminarCuenta.addChildren( 1,0, cambioContrasenaButton) ;	

				menu.Add( opcionEliminarCuenta );

				// Inside this handler the local pantalla is the new password page, not the field;
				// it is created for Session.email and pushed with a horizontal slide.
				cambioContrasenaButton.TapEvent += (sender, e) =>
				{

					var pantalla = MyGameObject.Instantiate<CambioContrasena>();
					pantalla.create(Session.email,false);
					Navigation.navigateForwardTo( pantalla, Navigation.Effect.HorizontalSlide );
				};
			}

			// Needs a non-empty title label and a logged-in user, and is skipped when running in
			// the Unity editor; when skipped, the switch and notificaDesc stay null.
			if(pantalla.getEtiqueta("tituloNotificaciones").valor.Length>0 && Session.logueado  && Platform.ActualRunningPlatform!=Platform.RunningPlatform.UnityEditor)
			{

				configuracionesTitle = HorizontalStack.Instantiate<HorizontalStack>();
				configuracionesTitle.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
				configuracionesTitle.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
				configuracionesTitle.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
				textoConfiguraciones = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				textoConfiguraciones.create( pantalla.getEtiqueta("tituloNotificaciones").valor, this.ActualDimentions.x,0, 0);
				textoConfiguraciones.FontSize=.08f;
				textoConfiguraciones.AligmentMode= CCText.AlignmentMode.Center;
				configuracionesTitle.AddChildren(textoConfiguraciones);
				configuracionesTitle.ActualDimentions = new Vector3(configuracionesTitle.ActualDimentions.x,configuracionesTitle.ActualDimentions.y+.08f,configuracionesTitle.ActualDimentions.z);
				configuracionesTitle.setBackground( MyColors.blue, "Mobile/Particles/Alpha Blended" );
				menu.Add( configuracionesTitle );

				opcionEliminarCuenta= StaticGrid.Instantiate<StaticGrid>();
				opcionEliminarCuenta.create(2,1);
				opcionEliminarCuenta.MarginProperty.Top=.06f;
				opcionEliminarCuenta.MarginProperty.Bottom=.07f;

				// notificaDesc gets its text only further down, once the stored registration has
				// chosen which label to show.
				notificaDesc= MyGameObject.Instantiate<CybenoBlackTextBox>();	
				notificaDesc.MarginProperty.Top=padTop;
				notificaDesc.FontColor=MyColors.grayText;
				opcionEliminarCuenta.addChildren( 0,0, notificaDesc) ;

				pushNotificationsCheckBox = MyGameObject.Instantiate<MyCheckButton>();
				pushNotificationsCheckBox.createSlider(.16f);
				// Clearing the slider's tap events before the handler below is added leaves that
				// handler as the only reaction to a tap.
				pushNotificationsCheckBox.clearTapEvents();
				pushNotificationsCheckBox.MarginProperty.Left=.14f;
				pushNotificationsCheckBox.MarginProperty.Top=padTop;
				pushNotificationsCheckBox.IsChecked = false;
				opcionEliminarCuenta.addChildren( 1,0, pushNotificationsCheckBox) ;	

				menu.Add( opcionEliminarCuenta );

				// A stored telefono other than zero counts as registered. The switch starts on,
				// and the description puts that number in place of @valor, so 71234567 appears
				// where @valor was. Otherwise the switch starts off with the generic description.
				if(notificacion.telefono!=0)
				{
					pushNotificationsCheckBox.IsChecked = true;
					notificaDesc.create( pantalla.getEtiqueta("notificacionesAsociadas").valor.Replace("@valor",notificacion.telefono.ToString()), Helpers.getScreenWorldDimentions().x*.7f, .05f, .01f);
				}
				else
				{
					pushNotificationsCheckBox.IsChecked = false;
					notificaDesc.create( pantalla.getEtiqueta("descripcionNotificaciones").valor, Helpers.getScreenWorldDimentions().x*.7f, .05f, .01f);
				}

				// The switch's current state picks the request: on sends deactivation for the
				// stored number, off sends activation for Session.telefono. Both call
				// callBackNotificaciones and show the loading label while waiting.
				pushNotificationsCheckBox.TapEvent += (sender, e) =>
				{

					if (pushNotificationsCheckBox.IsChecked)
					{
						this.serv= new RequestActivarDesactivarServicio(Urls.getUrlDesActivarTokenNotificaciones(Session.codPais+string.Empty,notificacion.telefono+string.Empty),new Action(callBackNotificaciones),pantalla.getEtiqueta("loading").valor);
					}
					else
					{
						this.serv= new RequestActivarDesactivarServicio(Urls.getUrlActivarTokenNotificaciones(Session.codPais+string.Empty,Session.telefono),new Action(callBackNotificaciones),pantalla.getEtiqueta("loading").valor);
					}
				};
			}

			this.AddChildren( menu );
			this.correctCenter(); // centra todos los elementos dentro de la pantalla
		}

		/// <summary>
		/// Runs when a notification request finishes and applies its result to the switch, the
		/// description and the stored record.
		/// </summary>
		public void callBackNotificaciones()
		{
			// With no request yet or no parsed root object, nothing changes and the switch keeps
			// its previous state.
			if(this.serv!=null && this.serv.rootObject!=null)
			{
				RequestActivarDesactivarServicio.RootObject root= (RequestActivarDesactivarServicio.RootObject)this.serv.rootObject;
				// Success means codResultado equals the string "0"; a null or any other code goes
				// to the branch that restores the stored state.
				if(root!=null && root.mensaje.codResultado!=null && root.mensaje.codResultado.Equals("0"))
				{
					pushNotificationsCheckBox.IsChecked = !pushNotificationsCheckBox.IsChecked;// activamos o desactivamos el boton
					if(pushNotificationsCheckBox.IsChecked)
					{
						// The description is recreated with zero side paddings and its grey colour
						// is set again after create.
						notificaDesc.create( pantalla.getEtiqueta("notificacionesAsociadas").valor.Replace("@valor",Session.telefono), Helpers.getScreenWorldDimentions().x*.7f,0,0);
						notificaDesc.FontColor=MyColors.grayText;
						// Session.telefono must be a plain integer here, otherwise int.Parse
						// throws a FormatException before the record is saved.
						notificacion.telefono=int.Parse(Session.telefono);
						notificacion.registrado=1;
						notificacion.codigo_pais=Session.codPais;
						notificacion.insertOrUpdate();
					}
					else
					{
						notificaDesc.create( pantalla.getEtiqueta("descripcionNotificaciones").valor, Helpers.getScreenWorldDimentions().x*.7f,0,0);
						notificaDesc.FontColor=MyColors.grayText;
						// Turned off: only registrado becomes 0, while telefono and codigo_pais
						// keep their stored values.
						notificacion.registrado=0;
						notificacion.insertOrUpdate();
					}
				}
				else//volvmos al estado anterior
				{
					// The tap does not move the switch (its tap handlers were cleared), so it is
					// set back to the stored state: on only while the number is registered.
					if(notificacion.registrado!=1)
					{
						pushNotificationsCheckBox.IsChecked=false;
					}
					else
					{
						pushNotificationsCheckBox.IsChecked=true;
					}		
				}
			}
		}

		/// <summary>
		/// Releases the request held in serv, if a tap created one.
		/// </summary>
		public void Dispose()
		{
			if(this.serv!=null){
				this.serv.Dispose();
			}
		}
	}
}
