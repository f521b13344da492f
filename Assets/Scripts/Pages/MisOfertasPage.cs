/*
 * Lists the personalized offers as tappable items in a scrolling menu, sorted by orden. Each tap
 * builds a MisOfertasDetallePage for that offer and slides forward to it. A null root, null list
 * or empty list shows a single no-matches label instead.
 */
using UnityEngine;
using System;
using System.Linq;

using Scripts.DataModels;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.Pages;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;

using Gui3D.Controls;
using Gui3D.Base;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.Pages{
	/// <summary>Página con la lista de ofertas personalizadas</summary>
	public class MisOfertasPage : MyPage
	{
		/// <summary>Crea la pagina de ofertas personalizadas</summary>
		/// <param name="rootObj">El objeto del retorno de la oferta</param>
		public void create(RequestOfertaPersonalizada.RootObject rootObj)
		{
			
			this.init(
				new EtiquetasModel(
					CodPantalla.menuPrincipal,
					DicNames.misOfertas
					).valor
			);
			
			Menu menu = MyGameObject.Instantiate<Menu>();
			menu.ActualDimentions = this.ActualDimentions;
			
			EmptySpace emptyspace = MyGameObject.Instantiate<EmptySpace>();
			emptyspace.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
			menu.Add(emptyspace);
			
			if(rootObj != null && rootObj.retorno != null && rootObj.retorno.Count > 0)
			{
				SubMenuItem smi;
				// OrderBy is a stable sort, so offers with equal orden keep their received order.
				foreach(RequestOfertaPersonalizada.Retorno f in rootObj.retorno.OrderBy(x=>x.orden))
				{
					smi = MyGameObject.Instantiate<SubMenuItem>();
					smi.create(f.nombre, null, SubMenuItem.SubMenuItemColor.White);
					// The offer is stored on the item and read back from sender, so each handler
					// opens its own offer.
					smi.menuPlaceHolder = f;
					smi.TapEvent+= delegate(MyGameObject sender, EventArgs e) {
						RequestOfertaPersonalizada.Retorno f1 = (RequestOfertaPersonalizada.Retorno) sender.menuPlaceHolder;
						// A new detail page is built on every tap, not when the list is created.
						MisOfertasDetallePage msdp = MyGameObject.Instantiate<MisOfertasDetallePage>();
						msdp.create(f1);
						Navigation.navigateForwardTo(
							msdp,
							Navigation.Effect.HorizontalSlide
						);
					};
					menu.Add(smi);
				}
			}
			else
			{
				// The no-matches text comes from the offer screen's labels, with page margins on
				// both sides.
				CybenoBlackTextBox noCoincidencias = MyGameObject.Instantiate<CybenoBlackTextBox>();
			    noCoincidencias.create(
					new EtiquetasModel(
						CodPantalla.ofertaPersonalizada,
						DicNames.noCoincidencias
					).valor,
					this.ActualDimentions.x,
					Margins.MARGIN_LEFT_PAGES,
					Margins.MARGIN_RIGHT_PAGES
				);
			    noCoincidencias.AligmentMode = CCText.AlignmentMode.Left;
			    noCoincidencias.MarginProperty.Top = 0.1f;
			    noCoincidencias.FontColor = MyColors.grayText;
				
			    menu.Add(noCoincidencias);
			}
			
			this.AddChildren(menu);
			
			this.correctCenter(false);
		}				
	}
}
