/*
 * Builds the purchase-history page: a description and a two-column summary of one package, then
 * one block per history entry, or only a no-results message when the list is null or empty. create
 * is the only entry point. It reads label texts from a PantallaModel for the historialCompras
 * screen and stacks every control into a single Menu. Only after all content is built does it add
 * the menu to the page and call correctCenter(false). The package fields arrive as separate
 * strings, while each Retorno entry supplies its execution date, recurrence description and state.
 */
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.MyLibs.MyStyle;
using Scripts.DataModels;
using static Scripts.JsonModels.Actualizacion.RequestHistorialCompras;
using System.Collections.Generic;

namespace Scripts.Pages {
	public class HistorialComprasPage : MyPage {
		public HistorialComprasPage () : base () {}
		/// <summary>
		/// The four package strings are shown only when historial has at least one entry; a null
		/// subtipoPaquete drops its grid row, while the other three are always shown in that case.
		/// </summary>
		public void create (List<Retorno> historial, string nombrePaquete, string tipoPaquete, string subtipoPaquete, string costoPaquete) {
			PantallaModel pantalla = new PantallaModel (CodPantalla.historialCompras);
			
			Menu menu = MyGameObject.Instantiate<Menu>();
			// init gets its text from the paquetes screen's labels rather than from pantalla. The
			// menu's size is copied from the page only after this call, so it takes whatever
			// ActualDimentions the page has at that point.
			init (new EtiquetasModel (CodPantalla.paquetes, "botonComprasRecurrentes").valor);
			menu.ActualDimentions = this.ActualDimentions;
			
			EmptySpace space = MyGameObject.Instantiate<EmptySpace> ();
			// A spacer that is MARGIN_TOP_FORMS on every side pushes the first content down from
			// the top of the menu.
			space.ActualDimentions = UnityEngine.Vector3.one * Margins.MARGIN_TOP_FORMS;
			menu.Add (space);
			
            if (historial != null && historial.Count > 0) {
			    CybenoBlackTextBox textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
			    // Width is 90% of the page, the same total as the two 45% grid columns below, so
			    // the description and the summary line up.
			    textBox.create(pantalla.getEtiqueta ("labelDescripcionHistorialCompra").valor,
							   ActualDimentions.x * 0.9f, 0, 0);
				textBox.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				textBox.FontColor = MyColors.grayText;
				textBox.AligmentMode = CCText.AlignmentMode.Center;
				textBox.MarginProperty.Top = 0.05f;
				textBox.MarginProperty.Bottom = 0.05f;
			    menu.Add (textBox);
				
				// PAQUETE
				StaticGrid staticGrid = MyGameObject.Instantiate<StaticGrid>();
				// Two columns by four rows. The first addChildren argument picks the column (0 for
				// the blue label, 1 for the gray value) and the second picks the row, so package,
				// type, subtype and cost take rows 0 to 3.
				staticGrid.create (2, 4);
				CybenoBlackBoldTextBox labelBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelBox.create(pantalla.getEtiqueta ("labelPaquete").valor,
								ActualDimentions.x * 0.45f, 0, 0);
				labelBox.FontColor = MyColors.blue;
				staticGrid.addChildren (0, 0, labelBox);
				
				textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
				textBox.create(nombrePaquete,
							   ActualDimentions.x * 0.45f, 0, 0);
				textBox.FontColor = MyColors.grayText;
				staticGrid.addChildren (1, 0, textBox);
				
				// TIPO PAQUETE
				labelBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelBox.create(pantalla.getEtiqueta ("labelTipo").valor,
								ActualDimentions.x * 0.45f, 0, 0);
				labelBox.FontColor = MyColors.blue;
				staticGrid.addChildren (0, 1, labelBox);
				
				textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
				textBox.create(string.Format ("{0}", tipoPaquete),
							   ActualDimentions.x * 0.45f, 0, 0);
				textBox.FontColor = MyColors.grayText;
				staticGrid.addChildren (1, 1, textBox);
				
				// SUBTIPO PAQUETE
				if (subtipoPaquete != null) {
					labelBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox> ();
					labelBox.create (pantalla.getEtiqueta ("labelSubtipo").valor,
									 ActualDimentions.x * 0.45f, 0, 0);
					labelBox.FontColor = MyColors.blue;
					staticGrid.addChildren (0, 2, labelBox);

					textBox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
					textBox.create (subtipoPaquete,
									ActualDimentions.x * 0.45f, 0, 0);
					textBox.FontColor = MyColors.grayText;
					staticGrid.addChildren (1, 2, textBox);
				}
				
				// COSTO PAQUETE
				labelBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
				labelBox.create(pantalla.getEtiqueta ("labelCosto").valor,
								ActualDimentions.x * 0.45f, 0, 0);
				labelBox.FontColor = MyColors.blue;
				staticGrid.addChildren (0, 3, labelBox);
				
				textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
				textBox.create(string.Format ("{0}", costoPaquete),
							   ActualDimentions.x * 0.45f, 0, 0);
				textBox.FontColor = MyColors.grayText;
				staticGrid.addChildren (1, 3, textBox);
				
				staticGrid.MarginProperty.Bottom = 0.05f;
				menu.Add (staticGrid);
				
				foreach (Retorno item in historial) {
					HorizontalStack horizontalStack = MyGameObject.Instantiate<HorizontalStack>();
					horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					
					VerticalStack verticalStack = MyGameObject.Instantiate<VerticalStack>();
					
					System.DateTime date = System.DateTime.Now;
					try {
						System.DateTime.TryParse (item.fecha_ejecucion, out date);
					} catch (System.Exception) {}
					
					// FECHA
					CybenoBlackBoldTextBox labelFecha = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
					// Day and month are padded to two digits and the year is written in full, so
					// day 5 of month 3 shows as 05/03 after the label text.
					labelFecha.create(string.Format ("{0} {1:00}/{2:00}/{3}",
													 pantalla.getEtiqueta ("labelFechaEjecucion").valor,
													 date.Day, date.Month, date.Year),
					                  ActualDimentions.x * 0.8f, 0, 0);
					labelFecha.FontColor = MyColors.blue;
					verticalStack.AddChildren (labelFecha);

					// Pairs the recurrence and state labels with their values. Each cell is half
					// of the date label's actual width, so the two columns together match it.
					StaticGrid staticGrid2 = MyGameObject.Instantiate<StaticGrid>();
					staticGrid2.create(2, 2);
					
					// RECURRENCIA
					CybenoBlackBoldTextBox labelRecurrencia = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
					labelRecurrencia.create(pantalla.getEtiqueta ("labelRecurrencia").valor,
					                        labelFecha.ActualDimentions.x * 0.5f, 0, 0);
					labelRecurrencia.FontColor = MyColors.grayText;
					staticGrid2.addChildren (0, 0, labelRecurrencia);
					
					textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
					textBox.create(item.des_recurrencia,
					               labelFecha.ActualDimentions.x * 0.5f, 0, 0);
					staticGrid2.addChildren (1, 0, textBox);
					
					// ESTADO
					CybenoBlackBoldTextBox labelEstado = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
					labelEstado.create(pantalla.getEtiqueta ("labelEstado").valor,
					                   labelFecha.ActualDimentions.x * 0.5f, 0, 0);
					labelEstado.FontColor = MyColors.grayText;
					staticGrid2.addChildren (0, 1, labelEstado);
					
					textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
					textBox.create(item.estado,
					               labelFecha.ActualDimentions.x * 0.5f, 0, 0);
					staticGrid2.addChildren (1, 1, textBox);
					
					staticGrid2.MarginProperty.Bottom = 0.08f;
					verticalStack.AddChildren (staticGrid2);
					
					LollipopBar lollipop = MyGameObject.Instantiate<LollipopBar>();
					// The bar is created only after the vertical stack holds all its children, so
					// it receives the height of the whole entry.
					lollipop.create(verticalStack.ActualDimentions.y, -0.03f);
					horizontalStack.AddChildren (lollipop);
					
					verticalStack.MarginProperty.Left = 0.02f;
					horizontalStack.AddChildren (verticalStack);
					
					// Only the width is forced to 90% of the page; height and depth keep what the
					// stack computed from its children.
					horizontalStack.ActualDimentions
						= new UnityEngine.Vector3(ActualDimentions.x * 0.9f, horizontalStack.ActualDimentions.y,
												  horizontalStack.ActualDimentions.z);
					
					menu.Add (horizontalStack);
				}
			}
			else {
				CybenoBlackTextBox textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
				// Uses the full page width with the page side margins, unlike the 90% widths used
				// when there is history.
				textBox.create(pantalla.getEtiqueta ("noCoincidencias").valor,
				               ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				textBox.MarginProperty.Top = 0.08f;
				textBox.AligmentMode = CCText.AlignmentMode.Center;
				textBox.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				textBox.FontColor = MyColors.grayText;

				menu.Add (textBox);
			}
			
			AddChildren (menu);
			correctCenter (false);
		}
	}
}
