/*
 * Builds a data-sharing screen from a fetched info object: a general-info label, a modify button,
 * one collapsible entry per bonus and an optional FAQ item. create must run first, because it
 * stores rootObject and tipoAsociacion, which the tap handlers read later. Tapping modify fetches
 * the secondary numbers once, plus the client numbers for MULTIDISPOSITIVO, and caches them in
 * fields so later taps skip the requests; it then opens AsociacionPage with them. Tapping a bonus
 * entry runs expandirOpcion, which collapses the open entry and, for a different entry, fills that
 * entry's wrapper with active and pending tables from createTable and animates it open.
 * isAnimating, actualExpandido and wrapperExpandido are the shared state that keep at most one
 * entry open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gui3D.Controls;
using UnityEngine;
using Gui3D.Base;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using static CCText;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.Controls;

namespace Scripts.Pages.DataSharing
{
	public class MostrarDistribucionPage : MyPage
	{
		PantallaModel p;
		Menu menu;
		/// <summary>
		/// Set while an expand tween runs, so taps that arrive before it completes are ignored. It
		/// is cleared by the tween's completion callback or when the open entry is tapped again.
		/// </summary>
		bool isAnimating = false;
		/// <summary>
		/// The bonus header whose content is shown, or null when every entry is collapsed.
		/// </summary>
		OpcionPaquete actualExpandido;
		/// <summary>
		/// The content stack of the open entry, which sits under a temporary pivot while it is
		/// open.
		/// </summary>
		VerticalStack wrapperExpandido;
		AsociacionPage.TipoAsociacion tipoAsociacion;
		/// <summary>
		/// Cached number lists, null until the first successful tap on modify.
		/// listadoNumerosCliente is assigned only in the MULTIDISPOSITIVO branch, so it stays null
		/// for MULTIUSUARIO.
		/// </summary>
		RequestDataSharingNumerosSecundarios.RootObject listadoNumeros;
		RequestDataSharingNumerosSecundarios.RootObject listadoNumerosCliente;
		RequestDataSharingObtenerInfo.RootObject rootObject;

		public MostrarDistribucionPage ()
		{
		}

		public void create(RequestDataSharingObtenerInfo.RootObject rootObject)
		{
			this.rootObject = rootObject;
			// modalityId "1" selects MULTIDISPOSITIVO. Any other value, including an unexpected
			// one, selects MULTIUSUARIO.
			tipoAsociacion = rootObject.infoDataSharing.modalityId.Equals("1") ? AsociacionPage.TipoAsociacion.MULTIDISPOSITIVO : AsociacionPage.TipoAsociacion.MULTIUSUARIO;

			p = new PantallaModel(CodPantalla.dataSharing);
			init (new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing").valor);

			menu = MyGameObject.Instantiate<Menu>();
			menu.ActualDimentions = ActualDimentions;

			CybenoBlackTextBox label1 = MyGameObject.Instantiate<CybenoBlackTextBox>();
			label1.create (p.getEtiqueta ("informacionGeneral").valor, Helpers.getScreenWorldDimentions().x*0.9f, 0, 0);
			label1.FontColor = MyColors.grayText;
			label1.MarginProperty.Top = 0.05f;
			menu.Add (label1);

			MyColorButton buttonModificar = MyGameObject.Instantiate<MyColorButton> ();
			buttonModificar.create (p.getEtiqueta ("botonModificar").valor, MyColorButton.ButtonColor.Gray, 0.74f);	
			buttonModificar.MarginProperty.Top = 0.1f;
			buttonModificar.MarginProperty.Bottom = 0.1f;
			buttonModificar.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				// Navigation happens only inside the completion callbacks, so AsociacionPage is
				// never opened before the awaited lists have arrived.
				if (listadoNumeros == null)
				{
					RequestDataSharingNumerosSecundarios request = null; //Lo puse de esta manera para evitar error de variable no asignado
					request = new RequestDataSharingNumerosSecundarios(Urls.getUrlDataSharingObtenerNumerosSecundarios(), delegate {
						listadoNumeros = (RequestDataSharingNumerosSecundarios.RootObject)request.rootObject;
	
						if(tipoAsociacion == AsociacionPage.TipoAsociacion.MULTIDISPOSITIVO)
						{
							if( listadoNumerosCliente == null)
							{
								RequestDataSharingNumerosSecundarios requestNumerosCliente= null; //Lo puse de esta manera para evitar error de variable no asignado
								requestNumerosCliente = new RequestDataSharingNumerosSecundarios(Urls.getUrlDataSharingObtenerNumerosCliente(), delegate {
									listadoNumerosCliente = (RequestDataSharingNumerosSecundarios.RootObject)requestNumerosCliente.rootObject;
									gotoAsociacionPage();
								}, p.getEtiqueta("mensajeCargando").valor);
							}
							else
							{
								gotoAsociacionPage();
							}
						}
						else
						{
							gotoAsociacionPage();
						}

					}, p.getEtiqueta("mensajeCargando").valor);
				}
				else
				{
					gotoAsociacionPage();
				}
				
			};
			menu.Add (buttonModificar);
			
			OpcionPaquete subMenu = null;
			VerticalStack verticalStackWrapper = null;
			// Each bonus adds a header followed by an empty VerticalStack in the menu. The header
			// points to the stack, and the stack points to its bonus, which is the chain
			// expandirOpcion follows to find what to render.
			if(rootObject.infoDataSharing != null && rootObject.infoDataSharing.bonusList != null && rootObject.infoDataSharing.bonusList.Count > 0)
			{
				foreach( RequestDataSharingObtenerInfo.BonusList bonus in rootObject.infoDataSharing.bonusList)
				{
					subMenu = MyGameObject.Instantiate<OpcionPaquete> ();
					subMenu.create (p.getEtiqueta("labelBolsa").valor.Replace("@valor",String.Format("{0}",bonus.name)), MyColors.blue);
					// Removes any tap handlers already registered, so that a tap on the header
					// reaches only expandirOpcion.
					subMenu.clearTapEvents ();
					subMenu.TapEvent += new TapEventHandler (expandirOpcion);
					subMenu.MarginProperty.Top = 0.1f;
					menu.Add (subMenu);
					
					verticalStackWrapper = MyGameObject.Instantiate<VerticalStack> ();
					subMenu.menuPlaceHolder = verticalStackWrapper;
					verticalStackWrapper.menuPlaceHolder = bonus;
					menu.Add (verticalStackWrapper);
				}
			}
			
			TipoOpcionesModel faq = new TipoOpcionesModel ("Data Sharing", 2);
			// The FAQ item is added only when its label is not blank after trimming and the option
			// code is nonzero.
			if (p.getEtiqueta ("botonPreguntasFrecuentes").valor.Trim ().Length > 0 && faq != null && faq.codTipoOpcion != 0) {
				SubMenuItem itemFAQ = MyGameObject.Instantiate<SubMenuItem> ();
				itemFAQ.create (p.getEtiqueta ("botonPreguntasFrecuentes").valor, color: SubMenuItem.SubMenuItemColor.White);
				itemFAQ.TapEvent += delegate(MyGameObject sender, EventArgs e) {
					OpcionesModel opcionesModel = new OpcionesModel();
					opcionesModel.codOpcion = faq.codTipoOpcion;
					opcionesModel.etiqueta = faq.nombre;
					opcionesModel.descripcion = String.Empty;
					PantallaTipoFAQ pantallaTipoFAQ = MyGameObject.Instantiate<PantallaTipoFAQ> () as PantallaTipoFAQ;
					pantallaTipoFAQ.create (opcionesModel, PantallaTipoFAQ.tiposFaqs.DataSharing);
					Navigation.navigateForwardTo (pantallaTipoFAQ);
				};
				menu.Add (itemFAQ);
			}
			AddChildren (menu);
			this.correctCenter(false);
		}
		
		void expandirOpcion(MyGameObject sender, EventArgs e)
		{
			// Ignores taps while an expansion is still animating.
			if (isAnimating) return;
			isAnimating = true;
			// The open entry's header is switched back first, so only one header ever shows the
			// expanded state.
			if (actualExpandido != null && actualExpandido.state == OpcionPaquete.State.Expanded) 
			{
				actualExpandido.changeState();
			}
			
			// Tears down the previous content. The wrapper is moved back under the tapped header's
			// parent before the pivot is destroyed; otherwise DestroyImmediate on the pivot would
			// also destroy the wrapper, which the menu still holds. Its size and margin are zeroed
			// so the menu reflows as if the entry were empty.
			if (actualExpandido != null) 
			{
				GameObject pivot = wrapperExpandido.transform.parent.gameObject;
				wrapperExpandido.deleteAllChildren();
				wrapperExpandido.transform.parent = sender.transform.parent;
				if (wrapperExpandido.transform.FindChild ("BackgroundPlane"))
				{
					GameObject.DestroyImmediate (wrapperExpandido.transform.FindChild ("BackgroundPlane").gameObject);
				}
				wrapperExpandido.correctCenter(false);
				wrapperExpandido.ActualDimentions = Vector3.zero;
				wrapperExpandido.MarginProperty = new MyGameObject.Margin(0);
				menu.refresh();
				menu.correctCenter(false);
				correctCenter(false);
				
				GameObject.DestroyImmediate(pivot);
				wrapperExpandido = null;
			}
			
			// A different header opens its entry. A second tap on the same header falls to the
			// else branch, leaving it collapsed by the code above.
			if (actualExpandido != (OpcionPaquete)sender) 
			{
				actualExpandido = (OpcionPaquete)sender;
				VerticalStack verticalWrapper = (VerticalStack)sender.menuPlaceHolder;
				RequestDataSharingObtenerInfo.BonusList bonus = (RequestDataSharingObtenerInfo.BonusList)verticalWrapper.menuPlaceHolder;
				wrapperExpandido = verticalWrapper;
				HorizontalStack tableWrapper = MyGameObject.Instantiate<HorizontalStack> ();
				tableWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
				HorizontalStack leftTable = MyGameObject.Instantiate<HorizontalStack> ();
				leftTable.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
				leftTable.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			
				HorizontalStack rightTable = MyGameObject.Instantiate<HorizontalStack> ();
				rightTable.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
				rightTable.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
				
				tableWrapper.AddChildren(leftTable);
				tableWrapper.AddChildren(rightTable);
				
				// The left tab shows the active distributions and the right tab the pending ones.
				// Each switch toggles Hidden and the GameObject's active flag on both tables, then
				// recentres them.
				TabbedController tabbedController = MyGameObject.Instantiate<TabbedController> ();
				tabbedController.create (p.getEtiqueta ("tabDistribucionActiva").valor, p.getEtiqueta ("tabDistribucionPendiente").valor, menu.ActualDimentions.x*0.485f
			        , TabbedController.ActiveTab.Left, delegate(TabbedController.ActiveTab activeTab) {
			                	
					if (activeTab == TabbedController.ActiveTab.Left) {
			                		rightTable.Hidden = true;
						rightTable.gameObject.SetActive (false);
						leftTable.Hidden = false;
						leftTable.gameObject.SetActive (true);
							
					} else {
			                		rightTable.Hidden = false;
						rightTable.gameObject.SetActive (true);
						leftTable.Hidden = true;
						leftTable.gameObject.SetActive (false);
					}
					tableWrapper.correctCenter(false);
				});
				verticalWrapper.AddChildren(tabbedController);
				tabbedController.MarginProperty.Bottom = 0.04f;
				
				createTable (ref leftTable, bonus.active, true);
				createTable (ref rightTable, bonus.pending, false);
				
				// The container takes the larger of each table dimension, so switching tabs does
				// not resize it. For example, a left table of 1.2 by 0.8 and a right table of 1.0
				// by 1.1 give 1.2 by 1.1.
				tableWrapper.ActualDimentions = new Vector3 (Mathf.Max (leftTable.ActualDimentions.x, rightTable.ActualDimentions.x),
			                                             Mathf.Max (leftTable.ActualDimentions.y, rightTable.ActualDimentions.y), 1f);
				// Matches the initial tab, which is Left.
				rightTable.Hidden = true;
				
			
				verticalWrapper.AddChildren(tableWrapper);
				verticalWrapper.ActualDimentions = new Vector3 (menu.ActualDimentions.x*0.95f,verticalWrapper.ActualDimentions.y,verticalWrapper.ActualDimentions.z);
				
				verticalWrapper.MarginProperty.Bottom = 0.08f;
				verticalWrapper.setBackground(Helpers.RGBColor(141, 215, 77, 0), "Mobile/Particles/Alpha Blended");
				verticalWrapper.correctCenter(false);
				menu.refresh();
				menu.correctCenter(false);
				correctCenter(false);
				
				// The wrapper is parented to a pivot placed at the header's position and squashed
				// to zero height. The pivot is then scaled back to full height over 0.5 seconds,
				// so the content unfolds from the header.
				GameObject pivot = new GameObject("Pivot");
				pivot.transform.parent = verticalWrapper.transform.parent;
				pivot.transform.position = sender.transform.position;
				verticalWrapper.transform.parent = pivot.transform;
				pivot.transform.localScale = new Vector3(1,0,1);
				// Switches the header to its expanded state, which the next call checks before
				// collapsing it.
				actualExpandido.changeState();
				LeanTween.scaleY(pivot, 1f, 0.5f).setOnComplete(delegate() {
					isAnimating = false;
				});
			}
			else 
			{
				// Same header tapped again: its content was already removed above, so only the
				// state is cleared.
				isAnimating = false;
				actualExpandido = null;
			}
		}
		
		/// <summary>
		/// Adds to tableWrapper a vertical stack holding a header grid and a body grid of phone and
		/// amount rows. A null or empty list instead shows a gray message that depends on whether
		/// the list is the active or the pending one.
		/// </summary>
		private void createTable(ref HorizontalStack tableWrapper, List<RequestDataSharingObtenerInfo.Distributions> listado, bool active)
		{
			VerticalStack verticalWrapper = MyGameObject.Instantiate<VerticalStack> ();
			verticalWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			if( listado != null && listado.Count > 0)
			{
				// When the session's own phone appears exactly twice, rows with quota "0" and a
				// null or blank id are dropped. For example, own phone with quota "0" and id null
				// plus own phone with quota "5" keeps only the second row.
				if(listado.Count(x => x.phone.Equals(Session.telefono)) == 2)
				{
					listado = listado.Where(x => (!x.quota.Equals("0"))  || (x.quota.Equals("0") && x.id != null && x.id.Trim().Length > 0)).ToList();
				}
			int size  = listado.Count;
			StaticGrid grid = MyGameObject.Instantiate<StaticGrid> ();
			StaticGrid.ChildrenSetting rightChildrenSetting = new StaticGrid.ChildrenSetting();
			rightChildrenSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Right;
			grid.create (2,size+1);
			CybenoBoldWhiteTextBox label = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
			label.create (p.getEtiqueta("tablaLabelNumero").valor, 0.1f);
			label.FontSize = 0.08f;
			label.MarginProperty.Left = 0.06f;
			label.MarginProperty.Right = 0.06f;
			// The header widths are reused as cell widths in the body grid, so the separate grids
			// line up in columns.
			float labelW = label.ActualDimentions.x;
			grid.addChildren (0,0,label);
			label = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
			label.create (p.getEtiqueta("tablaLabelMonto").valor, 0.1f);
				label.FontSize = 0.08f;
			label.MarginProperty.Left = 0.06f;
			label.MarginProperty.Right = 0.06f;
			// The amount column is at least 0.25 wide: a header width of 0.18 becomes 0.25, while
			// 0.3 stays 0.3.
			float labelW2 = label.ActualDimentions.x < 0.25f ? 0.25f : label.ActualDimentions.x;
			grid.addChildren (1,0,label);
			grid.addChildrenSetting(1,0,rightChildrenSetting);
			
			verticalWrapper.AddChildren(grid);
			
			
			grid = MyGameObject.Instantiate<StaticGrid> ();
			 
			
			// The body grid has one row per remaining distribution; row i holds the phone in
			// column 0 and the amount in column 1.
			grid.create (2,size);
			 
			int i = 0;
			foreach(RequestDataSharingObtenerInfo.Distributions dist in listado)
			{
				CybenoWhiteTextBox field = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				field.create (dist.phone,labelW,0,0);
				field.MarginProperty.Left = 0.06f;
				field.MarginProperty.Right = 0.06f;
				grid.addChildren (0,i,field);
				field = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				// Amount text is quota and quotaType joined by a space, e.g. "500" and "MB" give
				// "500 MB".
				field.create (String.Format("{0} {1}",dist.quota,dist.quotaType),labelW2,0,0);
				field.AligmentMode = AlignmentMode.Right;
				field.MarginProperty.Left = 0.06f;
				field.MarginProperty.Right = 0.06f;
				
				grid.addChildren (1,i,field);
				
				i++;
			}
			
			verticalWrapper.AddChildren(grid);
			}
			else
			{
				CybenoBlackBoldTextBox label = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				label.create(active ? p.getEtiqueta("labelSinDistribucionActiva").valor : p.getEtiqueta("labelSinDistribucionPendiente").valor,0.06f);
				label.FontColor = MyColors.grayText;
				verticalWrapper.AddChildren(label);
			}
			tableWrapper.AddChildren(verticalWrapper);
		}

		private void gotoAsociacionPage()
		{
			AsociacionPage asociacionPage = MyGameObject.Instantiate<AsociacionPage> ();
			// rootObject is passed by ref, so AsociacionPage can replace this page's stored info
			// object. The client list is null unless it was fetched for MULTIDISPOSITIVO.
			asociacionPage.create (ref rootObject, tipoAsociacion, listadoNumeros, listadoNumerosCliente);			 
			Navigation.navigateForwardTo (asociacionPage);
		}

	}
}
