/*
 * Builds a page with two menu items, and each one fetches the groups list before navigating. The
 * distribution item requests with true and opens the single group directly, or a distribution list
 * otherwise. The assignment item requests with false and hands the whole response to the
 * assignment page. The screen labels in p supply the item texts, the destination titles and the
 * loading messages.
 */
using System;
using Scripts.DataModels;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.Pages;
using Scripts.MyLibs;
using UnityEngine;
using MyEventArgs = System.EventArgs;
using Scripts.JsonModels.Operacion;
using Gui3D.Base;

namespace Scripts.Pages
{
	public class PlanesAlaMedidaMain : MyPage
	{

		public PlanesAlaMedidaMain ()
		{
		}

		public void create(string tituloPagina){
			VerticalStack vertical = MyGameObject.Instantiate<VerticalStack>();
			vertical.ActualDimentions = this.ActualDimentions;
			vertical.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			vertical.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;

			PantallaModel p = new PantallaModel(CodPantalla.planesAlaMedida);

			EmptySpace eTopSpace = MyGameObject.Instantiate<EmptySpace> ();
			eTopSpace.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
			vertical.AddChildren (eTopSpace);


			// The title comes from the caller rather than from the screen labels.
			this.init(tituloPagina);

			SubMenuItem mi = MyGameObject.Instantiate<SubMenuItem>();
			mi.create(p.getEtiqueta("botonDistribucionSaldo").valor,null, SubMenuItem.SubMenuItemColor.White,null);
			mi.TapEvent+= delegate {
				// Declared before the constructor call so the completion callback can read this
				// variable's rootObject.
				RequestPlanesAlaMedidaObtenerGrupos request = null;
				request = new RequestPlanesAlaMedidaObtenerGrupos(Urls.getUrlPlanesAlaMedidaObtenerGrupos(true), delegate {
					RequestPlanesAlaMedidaObtenerGrupos.RootObject response = (RequestPlanesAlaMedidaObtenerGrupos.RootObject)request.rootObject;

					// Exactly one group skips the list and opens that group's page. A null, empty
					// or longer list goes to DistribucionSaldoPage, which receives the list as it
					// is, including null.
					if(response.grupoPlanMedida!=null && response.grupoPlanMedida.Count==1){
						GrupoPage pag = MyGameObject.Instantiate<GrupoPage>();
						pag.create(response.grupoPlanMedida[0]);
						Navigation.navigateForwardTo((Page)pag, Navigation.Effect.HorizontalSlide);
					}else{
						DistribucionSaldoPage distribucion = MyGameObject.Instantiate<DistribucionSaldoPage>();
						distribucion.create(p.getEtiqueta("botonDistribucionSaldo").valor, response.grupoPlanMedida);
						Navigation.navigateForwardTo((Page)distribucion, Navigation.Effect.HorizontalSlide);
					}
				}, p.getEtiqueta("mensajeCargando").valor);
			};
			vertical.AddChildren(mi);			

			mi = MyGameObject.Instantiate<SubMenuItem>();
			mi.create(p.getEtiqueta("botonAsignacionSaldo").valor,null, SubMenuItem.SubMenuItemColor.White,null);
			mi.TapEvent+= delegate {
				RequestPlanesAlaMedidaObtenerGrupos request = null;
				request = new RequestPlanesAlaMedidaObtenerGrupos(Urls.getUrlPlanesAlaMedidaObtenerGrupos(false), delegate {
					RequestPlanesAlaMedidaObtenerGrupos.RootObject response = (RequestPlanesAlaMedidaObtenerGrupos.RootObject)request.rootObject;

					// Unlike the distribution item, the whole response is passed on with no count
					// check.
					AsignacionSaldoPage pag = MyGameObject.Instantiate<AsignacionSaldoPage>();
					pag.create(p.getEtiqueta("botonAsignacionSaldo").valor, response);
					Navigation.navigateForwardTo((Page)pag, Navigation.Effect.HorizontalSlide);
				}, p.getEtiqueta("mensajeCargando").valor);
			};
			vertical.AddChildren(mi);	



			this.AddChildren(vertical);
			this.correctCenter (false);
		}
	}
}
