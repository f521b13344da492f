/*
 * Builds the packages menu page. create reads the screen's labels and adds one tappable item per
 * permitted label, in label order. HandleTapEvent routes each tap by the label's nombre. The
 * consultation tap starts a consumption request kept in the request field; its callback,
 * gotoPaquetesContratados, reads that field's result and opens the contracted-packages page, and
 * Dispose releases it. The recurring-purchases tap uses its own local request, whose callback
 * opens the subscription listing.
 */
using System;
using Scripts.DataModels;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.Pages;
using UnityEngine;
using MyEventArgs = System.EventArgs;
using Gui3D.Base;
using System.Collections.Generic;
using System.Linq;
using Scripts.MyLibs;
using Scripts.JsonModels.Operacion;
using Scripts.JsonModels.Actualizacion;


namespace Scripts.Pages
{
	public class PaquetesMenu : MyPage, IDisposable
	{
		/// <summary>
		/// Labels of the packages screen, loaded in create and later read by the tap handlers for
		/// their loading messages, so create must run before any tap.
		/// </summary>
		PantallaModel p;
		/// <summary>
		/// Most recent consumption request; each consultation tap replaces it,
		/// gotoPaquetesContratados reads its rootObject and Dispose releases it.
		/// </summary>
		RequestConsumoPaquetes request;

		public PaquetesMenu ()
		{
		}
		public void create(){
			p = new PantallaModel(CodPantalla.paquetes);
			EtiquetasModel eariFijo = new EtiquetasModel(CodPantalla.menuPrincipal, "paquetes");
			this.init(eariFijo.valor);


			Menu pMenu = MyGameObject.Instantiate<Menu> ();
			pMenu.ActualDimentions = this.ActualDimentions;


			EmptySpace eTopSpace = MyGameObject.Instantiate<EmptySpace> ();
			eTopSpace.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
			pMenu.Add (eTopSpace);

			SubMenuItem mi;

			List<EtiquetasModel> listOrder = p.etiquetas.OrderBy(e => e.orden).ToList();

			foreach(EtiquetasModel e in listOrder){
				// By operator precedence, the non-blank valor check applies only to botonCompra;
				// botonConsulta needs only its permission, and botonComprasRecurrentes is added
				// whenever present.
				if((e.valor.Trim().Length>0
					&& e.nombre.Equals("botonCompra") && PermisosEmpresas.tienePermisoEtiqueta("paquetes")) ||
						 (e.nombre.Equals("botonConsulta") && PermisosEmpresas.tienePermisoEtiqueta("botonConsulta")) ||
						 (e.nombre.Equals("botonComprasRecurrentes"))){
					mi = MyGameObject.Instantiate<SubMenuItem>();
					mi.create(e.valor, null, SubMenuItem.SubMenuItemColor.White, null);
					// HandleTapEvent casts this back to EtiquetasModel to decide what the tap
					// does.
					mi.menuPlaceHolder = e;
					mi.TapEvent+= HandleTapEvent;
					pMenu.Add (mi);	
				}
			}	

			this.AddChildren(pMenu);
			this.correctCenter (false);
		}



		void HandleTapEvent (MyGameObject sender, MyEventArgs e){
			EtiquetasModel eMenu = (EtiquetasModel)sender.menuPlaceHolder;


			if(eMenu.nombre.Equals("botonConsulta")){
				request = new RequestConsumoPaquetes(Urls.getUrlConsumoPaquete(),()=>gotoPaquetesContratados(),p.getEtiqueta("botonConsultaLoading").valor);
		
			}else if(eMenu.nombre.Equals("botonCompra") || eMenu.nombre.Equals("botonRegalarPaquetes")){
				eMenu.GoToPage();
			}else if(eMenu.nombre.Equals("botonComprasRecurrentes")){
				gotoSuscripcionPaquetes();
			}
		}

		void gotoSuscripcionPaquetes (){
			// Declared before assignment so the callback can read this same variable's rootObject;
			// the field p is reached as this.p because the lambda declares its own p.
			RequestSuscripcionPaquetes request = null;
			request = new RequestSuscripcionPaquetes(Urls.getUrlSuscripcionPaquetes(),
				()=>{
				RequestSuscripcionPaquetes.RootObject obj = (RequestSuscripcionPaquetes.RootObject)request.rootObject;
				ConsultaPaquetesRecurrentesPage p = MyGameObject.Instantiate<ConsultaPaquetesRecurrentesPage>();
				p.createListadoPaquetes(obj);
				Navigation.navigateForwardTo((Page)p, Navigation.Effect.HorizontalSlide);
			},this.p.getEtiqueta("comprasRecurrentesLoading").valor);
		}


		void gotoPaquetesContratados(){
			// A null request shows errorDef, a result that fails the cast shows errorResp, and a
			// result that fails isValid shows nothing.
			if(request!=null){
				try{
					RequestConsumoPaquetes.RootObject r = (RequestConsumoPaquetes.RootObject)request.rootObject;		

					if(PaquetesContratados.isValid(r)){
						PaquetesContratados pc = MyGameObject.Instantiate<PaquetesContratados>();
						pc.create(r);
						Navigation.navigateForwardTo((Page)pc, Navigation.Effect.HorizontalSlide);
					}
				}catch(Exception){
					MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
				}
			}else{
				MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " +MyHelpers.codResultadoDefault, "Aceptar", "Cybeno");
			}
		}

		public void Dispose(){
			if (request != null)
				request.Dispose ();
		}
	}
}
