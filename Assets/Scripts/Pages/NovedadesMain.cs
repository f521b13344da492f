/*
 * Builds the news page: it picks the news items for the session's country (and team, when logged
 * in) and shows them as a 3D carousel, as a sliding or fading carousel, or as a single logo when
 * there is nothing to show. Both create and activateAll rebuild the content through getNovedades.
 * That method first clears every child, so repeated activations do not stack copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts;
using Scripts.JsonModels;

namespace Scripts.Pages
{
    public class NovedadesMain : MyPage
    {
        public NovedadesMain()
        {

        }

        /// <summary>
        /// Re-runs getNovedades on each activation, so the content follows the current session
        /// state, such as Session.logueado.
        /// </summary>
        public override void activateAll()
        {
            base.activateAll();
            getNovedades();
        }

        public void create()
        {
            // The page title is the navigation-bar label stored under "novedades".
            init(new EtiquetasModel(CodPantalla.barraNavegacion, "novedades").valor);
            
            getNovedades();
        }

		void getNovedades()
		{
			// Removes the previous menu and carousel; without this, each activation would add
			// another set on top.
			deleteAllChildren ();

			Menu menu = MyGameObject.Instantiate<Menu> ();
			menu.ActualDimentions = this.ActualDimentions;

			List<NovedadesModel> listaNovedadesOtros;
			List<NovedadesModel> listaNovedadesPersonalizados;

			//Si esta logueado se obtienen las novedades personalizadas
			if (Session.logueado)
			{
				listaNovedadesPersonalizados = NovedadesModel.getNovedades (Session.codPais, Session.codEquipo);
				listaNovedadesOtros = NovedadesModel.getNovedades (Session.codPais,0);
			}
			else {
				listaNovedadesPersonalizados = NovedadesModel.getNovedades (Session.codPais,0);
				listaNovedadesOtros = listaNovedadesPersonalizados;
			}

			//Si hay novedades personalizadas se muestran las personalizadas sino el resto y sino no se muestran novedades
			List<NovedadesModel> listaANavegar;
			// Example: logged in, with no team items but three country items, the three country
			// items are shown. With both lists empty, an empty list sends the code to the logo
			// branch.
			if(listaNovedadesPersonalizados.Count > 0)
				listaANavegar = listaNovedadesPersonalizados;
			else if(listaNovedadesOtros.Count > 0)
				listaANavegar = listaNovedadesOtros;
			else
				listaANavegar = new List<NovedadesModel> ();

			if (listaANavegar.Count > 0) 
			{
				// Only the first item's animacion picks the carousel type for the whole list.
				if (listaANavegar[0].animacion == (int)Animaciones.ANIMACION_3D) 
				{
					
					CarouselNovedadesELREVAN carousel = MyGameObject.Instantiate<CarouselNovedadesELREVAN > ();

					// Paths and links are kept as parallel lists: index i of one belongs with
					// index i of the other.
					List<string> listaImagenes = new List<string> ();
					List<string> listaLinks = new List<string> ();
					foreach (NovedadesModel novedad in listaANavegar) 
					{
						listaImagenes.Add (novedad.path);
						listaLinks.Add (novedad.vinculo);
					}

					carousel.create (listaImagenes, listaLinks);

					AddChildren (menu);
					AddChildren (carousel);

					correctCenter ();
					carousel.correctCenter ();

					Helpers.setChildrenLayer (this.gameObject, LayerMask.NameToLayer ("PerspectiveObjects"));
					Helpers.setChildrenLayer (carousel.gameObject, LayerMask.NameToLayer ("PerspectiveObjects"));

					// Sets the carousel at the perspective camera's position plus 35 on z, a fixed
					// depth offset from that camera.
					Vector3 posCarousel = BaseConfiguration.Script.perspectiveCamera.transform.position;
					posCarousel.z += 35;
					carousel.transform.position = posCarousel;

					carousel.imageCallback += delegate(MyGameObject obj) {
						
						// Each tapped image carries its link in menuPlaceHolder. Links containing
						// "/app" load a section inside the app; any other link goes to
						// Application.OpenURL.
						if(obj.menuPlaceHolder != null)
						{
							string url = obj.menuPlaceHolder as string;
							if(url.Contains("/app"))
							{
								Bootstrap.Script.loadSection(url);
							}
							else
							{
								Application.OpenURL(url);
							}
						}	
							
					};

				} 
				else 
				{
					CarouselSlider carousel = MyGameObject.Instantiate<CarouselSlider> ();
					if (listaANavegar[0].animacion == (int)Animaciones.ANIMACION_MOVIMIENTRO) 
					{
						carousel.sliderAnimation = CarouselSlider.AnimationType.Move;
					} 
					else 
					{
						carousel.sliderAnimation = CarouselSlider.AnimationType.Fade;
					}

					carousel.create (listaANavegar);

					AddChildren (carousel);
					AddChildren (menu);

					correctCenter ();

					// Keeps the menu's x and y but moves it to z -50, so it sits at a different
					// depth from the carousel.
					menu.transform.localPosition = new Vector3 (menu.transform.localPosition.x, menu.transform.localPosition.y, -50);
				}
			} 
			else
			{

				// With nothing to show, the menu holds only the logo, pushed down by a top margin
				// of 0.5.
				Images oImagen = MyGameObject.Instantiate<Images> ();
				oImagen.ActualDimentions = new Vector3 (1, 1, 0.1f);
				oImagen.setBackground ("Textures/logoCybeno");
				oImagen.MarginProperty.Top = 0.5f;
				menu.Add (oImagen);

				AddChildren (menu);
				correctCenter ();
			}
		}
    }
}
