/*
 * Builds a page listing non-cyclic invoices from a RootObject response. create reads every label
 * text from one PantallaModel for the saldoPostpago screen and fills a Menu with a description.
 * Below it comes either a no-results message or a vertical scroll list with one card per invoice.
 * The menu is then added to the page. activateAll moves the title and description onto the layer
 * of the menu's child named Scrollable, so it only does that work once create has built the menu.
 */
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Data;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestSaldoPostpago;

namespace Scripts.Pages
{
	public class FacturasNoCiclicasPage : MyPage
	{
		public FacturasNoCiclicasPage() : base()
		{
		}
		
		/// <summary>
		/// Runs the base activation first, then relayers. It does nothing more while menu is null
		/// or has no child named Scrollable. The first Find only tests that the child exists.
		/// </summary>
		public override void activateAll()
		{
			base.activateAll();
			if (menu!=null && menu.transform.Find("Scrollable")) {
				var scrollable = menu.transform.Find("Scrollable").gameObject;
				if (title!=null) {
					Helpers.setLayerRecursively(title.gameObject, scrollable.layer);
				}
				if (descripcionLabel!=null) {
					Helpers.setLayerRecursively(descripcionLabel.gameObject, scrollable.layer);
				}
			}
		}

		/// <summary>
		/// Set only by create; holds the description and then either the message or the scroll
		/// list.
		/// </summary>
		private Menu menu;
		private readonly Title title;
		/// <summary>
		/// Kept so activateAll can move the description onto the scroll layer.
		/// </summary>
		private CybenoBlackTextBox descripcionLabel;

		/// <summary>
		/// Builds the whole page from one response. init sets the page title from the
		/// tituloFacturasNoCiclicas label, and every other visible label comes from the same
		/// pantallaModel by key.
		/// </summary>
		public void create(RootObject rootObject)	{
			PantallaModel pantallaModel= new PantallaModel(CodPantalla.saldoPostpago);
			init (pantallaModel.getEtiqueta("tituloFacturasNoCiclicas").valor);
			// Crear menu
			menu = MyGameObject.Instantiate<Menu>();
			menu.ActualDimentions = this.ActualDimentions;
			menu.VerticalAlignment = VerticalStack.VerticalAligmentOption.Top;
			// Reused for the description, the no-results message and every value cell in the
			// cards.
			CybenoBlackTextBox textBox;
			textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
			textBox.create(pantallaModel.getEtiqueta("descripcionFacturasNoCiclicas").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
			textBox.AligmentMode = CCText.AlignmentMode.Left;
			textBox.MarginProperty.Top = 0.05f;
			textBox.FontColor = MyColors.grayInput;
			menu.Add(textBox);

			// Height of the description, later subtracted from the page height to size the scroll
			// area.
			float menuFilterHeigth = textBox.ActualDimentions.y;

			this.descripcionLabel = textBox;


			// True once any invoice has all five checked fields non-blank after trimming;
			// tipoDocumento is not checked. One complete invoice is enough to choose the list
			// branch, and that branch then renders every invoice in the list.
			bool anyInvoicesFullfilled = false;
			if (rootObject.factura!=null && rootObject.factura.Count>0)	{
				foreach (var item in rootObject.factura) {
					if (item.fechaEmision!=null 	  && item.fechaEmision.Trim()		!="" 
						&& item.fechaVencimiento!=null&& item.fechaVencimiento.Trim()	!="" 
						&& item.monto!=null			  && item.monto.Trim()				!="" 
						&& item.estado!=null		  && item.estado.Trim()				!="" 
						&& item.numFactura!=null	  && item.numFactura.Trim()			!="") {
						anyInvoicesFullfilled = true;
						break;
					}
				}
			}
			// Reached when the list is null or empty, or when no invoice passes the field check.
			if (!anyInvoicesFullfilled	) {//Si no hay datos -> mostrar mensaje de "No se obtuvieron resultados"
				textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
				textBox.create(pantallaModel.getEtiqueta("labelNoFacturasNoCiclicas").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				textBox.AligmentMode = CCText.AlignmentMode.Left;
				textBox.MarginProperty.Top = 0.1f;
				textBox.FontColor = MyColors.blueMenu;
				menu.Add(textBox);
			}else{//Si hay datos -> mostrarlos
				VerticalStack stack = MyGameObject.Instantiate<VerticalStack>();
				stack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
				
				var scrollable = MyGameObject.Instantiate<Scrollable>();
				scrollable.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Vertical;
				
				// Card width in world units. Each row gives its label 30% and its value 70%, so
				// 0.36 and 0.84.
				float width = 1.2f;
				// Each invoice becomes a horizontal row holding a LollipopBar and a vertical
				// stack. The stack has six lines: a green emission-date heading, then label/value
				// rows for due date, amount, status, document number and document type.
				foreach (var item in rootObject.factura) {
					HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
					VerticalStack vs = MyGameObject.Instantiate<VerticalStack>();
					vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

					CybenoBlackBoldTextBox boldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
					// The heading joins the label, a colon and the date into one full-width text.
					boldTextBox.create(pantallaModel.getEtiqueta("emitidaTabla").valor + ": " + item.fechaEmision, width, 0, 0);
					boldTextBox.FontSize = 0.065f;
					boldTextBox.AligmentMode = CCText.AlignmentMode.Left;
					boldTextBox.FontColor = MyColors.greenText;
					boldTextBox.MarginProperty.Top = 0.03f;
					vs.AddChildren(boldTextBox);

					HorizontalStack hs2 = MyGameObject.Instantiate<HorizontalStack>();
					hs2.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
							
							boldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
							boldTextBox.create(pantallaModel.getEtiqueta("venceTabla").valor+":", width*0.3f, 0, 0);
							boldTextBox.FontSize = 0.065f;
							boldTextBox.FontColor = MyColors.grayText;
							boldTextBox.AligmentMode = CCText.AlignmentMode.Left;
							hs2.AddChildren(boldTextBox);
							
							textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
							textBox.create(item.fechaVencimiento, width*0.7f, 0, 0);
							textBox.FontSize = 0.065f;
							textBox.AligmentMode = CCText.AlignmentMode.Left;
							textBox.FontColor = MyColors.grayText;
							hs2.AddChildren(textBox);
					
					vs.AddChildren(hs2);


					hs2 = MyGameObject.Instantiate<HorizontalStack>();
					hs2.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
							
							boldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
							boldTextBox.create(pantallaModel.getEtiqueta("montoTabla").valor+":", width*0.3f, 0, 0);
							boldTextBox.FontSize = 0.065f;
							boldTextBox.FontColor = MyColors.grayText;
							boldTextBox.AligmentMode = CCText.AlignmentMode.Left;
							hs2.AddChildren(boldTextBox);
							
							textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
							textBox.create(item.monto, width*0.7f, 0, 0);
							textBox.FontSize = 0.065f;
							textBox.AligmentMode = CCText.AlignmentMode.Left;
							textBox.FontColor = MyColors.grayText;
							hs2.AddChildren(textBox);
					
					vs.AddChildren(hs2);
					
					
					hs2 = MyGameObject.Instantiate<HorizontalStack>();
					hs2.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
							
							boldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
							boldTextBox.create(pantallaModel.getEtiqueta("estadoTabla").valor+":", width*0.3f, 0, 0);
							boldTextBox.FontSize = 0.065f;
							boldTextBox.FontColor = MyColors.grayText;
							boldTextBox.AligmentMode = CCText.AlignmentMode.Left;
							hs2.AddChildren(boldTextBox);
							
							textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
							textBox.create(item.estado, width*0.7f, 0, 0);
							textBox.FontSize = 0.065f;
							textBox.AligmentMode = CCText.AlignmentMode.Left;
							textBox.FontColor = MyColors.grayText;
							hs2.AddChildren(textBox);
					
					vs.AddChildren(hs2);

					hs2 = MyGameObject.Instantiate<HorizontalStack>();
					hs2.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
							
							boldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
							boldTextBox.create(pantallaModel.getEtiqueta("numeroDocumentoTabla").valor+":", width*0.3f, 0,0);
							boldTextBox.FontSize = 0.065f;
							boldTextBox.FontColor = MyColors.grayText;
							boldTextBox.AligmentMode = CCText.AlignmentMode.Left;
							hs2.AddChildren(boldTextBox);
							
							textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
							textBox.create(item.numFactura, width*0.7f, 0,0);
							textBox.FontSize = 0.065f;
							textBox.AligmentMode = CCText.AlignmentMode.Left;
							textBox.FontColor = MyColors.grayText;
							// Grows the number box to the larger of its own size and
							// ccTextYellowDimentions on each axis, keeping depth. For example, a
							// width of 0.84 against 0.9 becomes 0.9.
							textBox.ActualDimentions = new Vector3(Mathf.Max(textBox.ActualDimentions.x, textBox.ccTextYellowDimentions.x), Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y), textBox.ActualDimentions.z);
							hs2.AddChildren(textBox);
					
					vs.AddChildren(hs2);

					hs2 = MyGameObject.Instantiate<HorizontalStack>();
					hs2.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
							
							boldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
							boldTextBox.create(pantallaModel.getEtiqueta("tipoDocumentoLabel").valor+":", width*0.3f, 0, 0);
							boldTextBox.FontSize = 0.065f;
							boldTextBox.FontColor = MyColors.grayText;
							boldTextBox.AligmentMode = CCText.AlignmentMode.Left;
							hs2.AddChildren(boldTextBox);
							
							textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
							textBox.create(item.tipoDocumento, width*0.7f, 0, 0);
							textBox.FontSize = 0.065f;
							textBox.AligmentMode = CCText.AlignmentMode.Left;
							textBox.FontColor = MyColors.grayText;
							hs2.AddChildren(textBox);
					
					vs.AddChildren(hs2);


					// Created after all six lines are added, so its height equals the finished
					// card height vs.ActualDimentions.y.
					var lollipopChild = MyGameObject.Instantiate<LollipopBar>();
					lollipopChild.create(vs.ActualDimentions.y, -0.03f);
					
					hs.AddChildren(lollipopChild);

					// Set after the bar has read the card height.
					vs.MarginProperty.Left = 0.02f;

					hs.AddChildren(vs);

					stack.AddChildren(hs);
				}

				scrollable.AddChildren(stack);


				Vector3 newDims = scrollable.ActualDimentions;
				// The scroll area takes 90% of the page height left below the description. For
				// example, a page height of 5 with a description of 0.5 gives (5 − 0.5) × 0.9 =
				// 4.05.
				newDims.y = (ActualDimentions.y - menuFilterHeigth) * 0.9f;
				scrollable.ActualDimentions = newDims;
				scrollable.MarginProperty.Top = 0.1f;
				scrollable.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;

				// The inner stack takes the same dimensions as the scroll area it sits in.
				stack.ActualDimentions = scrollable.ActualDimentions;
				
				menu.Add(scrollable);
			}

			// Attached only after the menu is fully filled; correctCenter then repositions the
			// page content.
			this.AddChildren(menu);

			this.correctCenter(false);
			
			
		}
		
	}
}
