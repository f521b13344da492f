/*
 * Builds the postpaid billing tab inside a Menu from a balance response, and a simpler
 * prepaid-balance view from a second response type. createToMenu adds rows to the menu in a fixed
 * order: the summary boxes, a bar chart of up to six bills with its legend, a row with the bill
 * alert toggle and pay button, an optional button for non-cyclic bills, and then one tappable
 * entry per bill. Each bill entry carries a FacturaDetalleRootObject in menuPlaceHolder.
 * ExpandirFactura fills that object's charges on the first tap and then hands it to ShowPopup.
 * Both public methods end by re-centring and refreshing the menu once all children are added.
 */
using System;
using System.Collections.Generic;
using static CCText;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using static Scripts.Pages.SaldoPostpago;
using UnityEngine;

namespace Scripts.Controls
{
	/// <summary>
	/// Holds only static builders; the private constructor below keeps it from being instantiated.
	/// </summary>
	public class MenuTabFacturas
	{
		private MenuTabFacturas()
		{
		}

		/// <summary>
		/// Builds every postpaid row into the given menu. A null response returns before anything
		/// is added, and the menu is then not refreshed either.
		/// </summary>
		public static void createToMenu(RequestSaldoPostpago.RootObject rootObject, Menu menu)
		{
			if (rootObject == null)
				return;

			// All label text for this tab is looked up by key on the postpaid balance screen
			// model.
			var pantallaModel = new PantallaModel(CodPantalla.saldoPostpago);

			var horizontalStack = MyGameObject.Instantiate<HorizontalStack>();
			horizontalStack.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;

			var verticalStack = MyGameObject.Instantiate<VerticalStack>();
			verticalStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

			// One variable is reused for every text box created below; each assignment creates a
			// new box before it is added to a stack.
			CybenoWhiteTextBox textBox = null;

			// The left summary box, with the pending balance in green, is built only when the
			// company has permission for the "labelPendiente" label.
			if (PermisosEmpresas.tienePermisoEtiqueta("labelPendiente"))
			{
				//Primer cuadro
				textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				textBox.create(pantallaModel.getEtiqueta("labelSaldo").valor, 0.08f);
				textBox.MarginProperty.Left = 0.08f;
				textBox.FontColor = MyColors.darkGrayText;
				verticalStack.AddChildren(textBox);

				textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				textBox.create(pantallaModel.getEtiqueta("labelPendiente").valor, 0.08f);
				textBox.MarginProperty.Left = 0.08f;
				// The negative top margin pulls the second caption line up against the first so
				// the two read as one caption.
				textBox.MarginProperty.Top = -0.03f;
				textBox.FontColor = MyColors.darkGrayText;
				verticalStack.AddChildren(textBox);

				textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				textBox.create(rootObject.saldoPagar, 0.10f);
				textBox.MarginProperty.Left = 0.08f;
				textBox.FontColor = MyColors.green;
				verticalStack.AddChildren(textBox);

				// The left box is 40% of the menu width and 0.5 high; the right column's two boxes
				// below take their height from this value.
				verticalStack.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.4f, 0.5f, 0.1f);
				verticalStack.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

				horizontalStack.AddChildren(verticalStack);
			}

			//Segundo cuadro
			var columnaDerecha = MyGameObject.Instantiate<VerticalStack>();

			var stack = MyGameObject.Instantiate<HorizontalStack>();
			stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			// Each right-hand box is half of verticalStack's height minus 0.005. With the 0.5 set
			// above, that is 0.245 per box; adding the 0.01 bottom margin on this box gives 0.245
			// + 0.01 + 0.245 = 0.5, matching the left box.
			stack.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.582f, verticalStack.ActualDimentions.y / 2f - 0.005f, 0.1f);
			stack.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");
			stack.MarginProperty.Bottom = 0.01f;

			var verticalStack1 = MyGameObject.Instantiate<VerticalStack>();
			verticalStack1.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			verticalStack1.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

			textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			textBox.create(pantallaModel.getEtiqueta("labelSaldo").valor, 0.08f);
			textBox.MarginProperty.Left = 0.08f;
			textBox.FontColor = MyColors.darkGrayText;
			verticalStack1.AddChildren(textBox);

			textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			textBox.create(pantallaModel.getEtiqueta("labelVencido").valor, 0.08f);
			textBox.MarginProperty.Left = 0.08f;
			textBox.MarginProperty.Top = -0.03f;
			textBox.FontColor = MyColors.darkGrayText;
			verticalStack1.AddChildren(textBox);
			// Stretching the inner column to the box height is what lets the Center vertical
			// alignment centre the captions inside the grey box.
			verticalStack1.ActualDimentions = new Vector3(verticalStack1.ActualDimentions.x, stack.ActualDimentions.y, 0.1f);
			stack.AddChildren(verticalStack1);

			verticalStack1 = MyGameObject.Instantiate<VerticalStack>();
			verticalStack1.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			verticalStack1.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Right;

			textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			// The overdue balance string is shown as received, in purple, in a right-aligned
			// column.
			textBox.create(rootObject.saldoMora, 0.10f);
			textBox.MarginProperty.Left = 0.08f;
			textBox.FontColor = MyColors.purple;
			verticalStack1.AddChildren(textBox);
			verticalStack1.ActualDimentions = new Vector3(verticalStack1.ActualDimentions.x, stack.ActualDimentions.y, 0.1f);
			stack.AddChildren(verticalStack1);

			columnaDerecha.AddChildren(stack);

			//Tercer cuadro 
			var stackPagado = MyGameObject.Instantiate<HorizontalStack>();
			stackPagado.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			// This uses the same formula as the overdue box above, so stack.ActualDimentions.y in
			// the lines below equals this box's height as well.
			stackPagado.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.582f, verticalStack.ActualDimentions.y / 2f - 0.005f, 0.1f);
			stackPagado.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

			verticalStack1 = MyGameObject.Instantiate<VerticalStack>();
			verticalStack1.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			verticalStack1.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

			textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			textBox.create(pantallaModel.getEtiqueta("labelSaldo").valor, 0.08f);
			textBox.MarginProperty.Left = 0.08f;
			textBox.FontColor = MyColors.darkGrayText;
			verticalStack1.AddChildren(textBox);

			textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			textBox.create(pantallaModel.getEtiqueta("labelPagado").valor, 0.08f);
			textBox.MarginProperty.Left = 0.08f;
			textBox.MarginProperty.Top = -0.03f;
			textBox.FontColor = MyColors.darkGrayText;
			verticalStack1.AddChildren(textBox);
			verticalStack1.ActualDimentions = new Vector3(verticalStack1.ActualDimentions.x, stack.ActualDimentions.y, 0.1f);
			stackPagado.AddChildren(verticalStack1);

			var montoPagado = 0f;
			var moneda = string.Empty;
			try
			{
				// A null or empty bill list throws here. The catch below then leaves the currency
				// empty and the paid amount at zero.
				moneda = rootObject.factura[0].moneda;
				// As on the postpaid balance page, the paid amount is monto minus saldo of the first
				// "FACTURA" or "FACTURA CICLO" bill; with none, it stays at zero.
				var factura = rootObject.factura.Find(x => x.tipoDocumento.Equals("FACTURA") || x.tipoDocumento.Equals("FACTURA CICLO"));
				// For example, monto "120.50" and saldo "20.50" give 100, which is displayed as
				// "100.00" after the currency.
				montoPagado = float.Parse(MyHelpers.obtenerNumeroRegExp(factura.monto), System.Globalization.CultureInfo.InvariantCulture) - float.Parse(MyHelpers.obtenerNumeroRegExp(factura.saldo), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception) { }

			// A saldo larger than monto would give a negative result, such as 100 − 120 = −20;
			// that result is shown as 0.00 instead.
			if (montoPagado < 0)
				montoPagado = 0;

			verticalStack1 = MyGameObject.Instantiate<VerticalStack>();
			verticalStack1.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;

			textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
			textBox.create(string.Format("{0} {1}", moneda, montoPagado.ToString("0.00")), 0.10f);
			textBox.MarginProperty.Left = 0.08f;
			textBox.FontColor = MyColors.facturasBlue;
			verticalStack1.AddChildren(textBox);
			verticalStack1.ActualDimentions = new Vector3(verticalStack1.ActualDimentions.x, stack.ActualDimentions.y, 0.1f);
			stackPagado.AddChildren(verticalStack1);

			columnaDerecha.AddChildren(stackPagado);
			columnaDerecha.MarginProperty.Left = 0.01f;

			horizontalStack.AddChildren(columnaDerecha);
			// The summary row is added to the menu before the chart, so it appears at the top of
			// the tab.
			menu.Add(horizontalStack);

			//Cuarto cuadro
			if (rootObject.factura != null && rootObject.factura.Count > 0)
			{
				var montos = new List<float>();
				var colores = new List<string>();
				var mesesLabel = new List<string>();
				var montosLabels = new List<string>();
				// conteo starts at 1 and rises only for bills that are actually charted, so the
				// break below stops the loop after six bars.
				var conteo = 1;
					
				foreach (var fac in rootObject.factura)
				{
					// Bills with a blank amount, issue date or status are skipped and do not count
					// toward the six.
					if (fac.monto == null || fac.monto.Trim().Length == 0 || fac.fechaEmision == null || fac.fechaEmision.Trim().Length == 0 || fac.estado == null || fac.estado.Trim().Length == 0)
						continue;
						
					var monto = MyHelpers.obtenerNumeroRegExp(fac.monto);
					var montoFloat = 0f;
					DateTime fecha = DateTime.MinValue;

					// Both conditions must pass: the date must match dd/MM/yyyy exactly, and the
					// amount must parse with the invariant culture. AssumeUniversal together with
					// AdjustToUniversal keeps the parsed value in UTC, so its Month is not shifted
					// by the local time zone.
					if (DateTime.TryParseExact(fac.fechaEmision, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out fecha) && float.TryParse(monto, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out montoFloat))
					{
						// Each accepted bill adds exactly one entry to each of the four lists, so
						// their indexes stay aligned. The month switch always matches because the
						// parsed month is 1 to 12.
						montos.Add(montoFloat);

						// The status is upper-cased with the invariant culture, so a status such
						// as "en mora" also maps to the purple bar; any unlisted status gets the
						// blue bar.
						switch(fac.estado.ToUpperInvariant())
						{
						case "NO PAGADA" :
						case "PAGO PARCIAL" :
							colores.Add("Materials/greenBar");
							break;
						case "VENCIDA":
						case "EN MORA":
						case "MORA PARCIAL" :
						case "PAGO PARCIAL (MORA)" :
							colores.Add("Materials/purpleBar");
							break;
						default :
							colores.Add("Materials/blueBar");
							break;
						}

						switch (fecha.Month)
						{
						case 1:
							mesesLabel.Add("Ene");
							break;
						case 2:
							mesesLabel.Add("Feb");
							break;
						case 3:
							mesesLabel.Add("Mar");
							break;
						case 4:
							mesesLabel.Add("Abr");
							break;
						case 5:
							mesesLabel.Add("May");
							break;
						case 6:
							mesesLabel.Add("Jun");
							break;
						case 7:
							mesesLabel.Add("Jul");
							break;
						case 8:
							mesesLabel.Add("Ago");
							break;
						case 9:
							mesesLabel.Add("Sep");
							break;
						case 10:
							mesesLabel.Add("Oct");
							break;
						case 11:
							mesesLabel.Add("Nov");
							break;
						case 12:
							mesesLabel.Add("Dic");
							break;
						}

						// The bar label replaces "@valor" with the raw amount string, not with the
						// parsed float.
						var montoLabel = pantallaModel.getEtiqueta("labelMontoBarra").valor.Replace("@valor", fac.monto);
						montosLabels.Add(montoLabel);

						conteo++;

						// For example, after the sixth accepted bill conteo becomes 7 and the loop
						// ends.
						if (conteo >= 7)
							break;
					}
				}

				// The four lists always have equal counts, so this is true exactly when at least
				// one bill was charted.
				if (montos.Count > 0 && colores.Count > 0 && mesesLabel.Count > 0 && montosLabels.Count > 0)
				{
					// All four lists are reversed together, so the last accepted bill becomes the
					// first bar and every amount keeps its colour and labels.
					montos.Reverse();
					colores.Reverse();
					mesesLabel.Reverse();
					montosLabels.Reverse();

					var barChart = MyGameObject.Instantiate<BarChart>();
					barChart.create(montos, colores, mesesLabel, montosLabels);
					barChart.MarginProperty.Top = 0.05f;
					menu.Add(barChart);

					//Quinto cuadro (legend)
					var stackLength = MyGameObject.Instantiate<HorizontalStack>();
					stackLength.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					stackLength.MarginProperty.Top = 0.04f;
					stackLength.MarginProperty.Bottom = 0.04f;

					var emptySpace = MyGameObject.Instantiate<EmptySpace>();
					emptySpace.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
					emptySpace.setBackground("Textures/ElrevanTextures/Button/mapKnob", true);
					emptySpace.MarginProperty.Right = 0.025f;
					stackLength.AddChildren(emptySpace);

					textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
					textBox.create(pantallaModel.getEtiqueta("graficaPagada").valor, 0.06f);
					textBox.FontColor = MyColors.barGray;
					textBox.MarginProperty.Right = 0.025f;
					stackLength.AddChildren(textBox);

					emptySpace = MyGameObject.Instantiate<EmptySpace>();
					emptySpace.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
					emptySpace.setBackground("Textures/ElrevanTextures/Button/mapKnobGreen", true);
					emptySpace.MarginProperty.Right = 0.025f;
					stackLength.AddChildren(emptySpace);

					textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
					textBox.create(pantallaModel.getEtiqueta("graficaNoPagada").valor, 0.06f);
					textBox.FontColor = MyColors.barGray;
					textBox.MarginProperty.Right = 0.025f;
					stackLength.AddChildren(textBox);

					emptySpace = MyGameObject.Instantiate<EmptySpace>();
					emptySpace.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
					emptySpace.setBackground("Textures/ElrevanTextures/Button/mapKnobPurple", true);
					emptySpace.MarginProperty.Right = 0.025f;
					stackLength.AddChildren(emptySpace);

					textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
					textBox.create(pantallaModel.getEtiqueta("graciasVencida").valor, 0.06f);
					textBox.FontColor = MyColors.barGray;
					textBox.MarginProperty.Right = 0.025f;
					stackLength.AddChildren(textBox);

					menu.Add(stackLength);
				}
			}

			//Sexto cuadro (Alerta de factura y pagar)
			horizontalStack = MyGameObject.Instantiate<HorizontalStack>();
			horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;

			if (PermisosEmpresas.tienePermisoEtiqueta("labelAlertaFacturas"))
			{
				var genericLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
				genericLabel.create(pantallaModel.getEtiqueta("labelAlertaFacturas").valor, 0.55f, 0f, 0f);
				genericLabel.FontSize = 0.06f;
				genericLabel.FontColor = MyColors.blueMenu;
				genericLabel.AligmentMode = AlignmentMode.Left;
				genericLabel.FontColor = MyColors.darkGrayText;
				genericLabel.MarginProperty.Left = 0.01f;

				var checkBtn = MyGameObject.Instantiate<MyCheckButton>();
				checkBtn.create();

				// The toggle starts unchecked only when the session alert id is exactly "0"; any
				// other value shows it as subscribed.
				if (Session.idAlertaFacturas.Equals("0"))
				{
					checkBtn.IsChecked = false;
				}
				else
				{
					checkBtn.IsChecked = true;
				}

				// Existing tap handlers are cleared before this one is attached, so tapping runs
				// only the subscribe/unsubscribe logic below.
				checkBtn.clearTapEvents();
				checkBtn.MarginProperty.Left = 0.04f;
				checkBtn.TapEvent += delegate
				{
					// When unchecked, the subscription popup is opened and its boolean result
					// becomes the toggle state.
					if (!checkBtn.IsChecked)
					{
						var popup = MyGameObject.Instantiate<PopupAlertaFacturas>();
						popup.create((result) => checkBtn.IsChecked = result);
					}
					else
					{
						// When checked, the user is asked to confirm cancellation. Answering no
						// changes nothing here.
						MyMessageBox.Question(new EtiquetasModel(CodPantalla.saldoPostpago, "preguntaCancelarAlertaFactura").valor).Callback += delegate (bool response)
						{
							if (response)
							{
								// The cancellation request is sent with id "0" and the "BAJA"
								// action. Only after the success notification is accepted do the
								// toggle and the session id both go back to unchecked and "0".
								new RequestSuscripcionAlertaFacturas(Urls.getUrlAlertaFactura("0", "BAJA"), () =>
								{
									MyMessageBox.Notification(new EtiquetasModel(CodPantalla.saldoPostpago, "labelDesactivacionServicio").valor, "Aceptar", "Cybeno", null).Callback += delegate
									{
										checkBtn.IsChecked = false;
										Session.idAlertaFacturas = "0";
									};
								}, new EtiquetasModel(CodPantalla.saldoPostpago, "labelGuardandoAlerta").valor);
							}
						};
					}
				};

				horizontalStack.AddChildren(checkBtn);
				horizontalStack.AddChildren(genericLabel);
			}

			EtiquetasModel etiquetaModel = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");

			// The pay button appears only when its label text is non-blank and the company has
			// permission for it; tapping navigates to the page linked to that label.
			if (etiquetaModel.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
			{
				var button = MyGameObject.Instantiate<MyImageButton>();
				button.create(etiquetaModel.valor, "Textures/ElrevanTextures/Icons/iconFlechaArriba", 0.5f);
				button.TapEvent += delegate
				{
					etiquetaModel.GoToPage();
				};
				button.MarginProperty.Left = 0.05f;

				horizontalStack.AddChildren(button);
			}

			// The row spans 95% of the menu width and keeps its computed height and depth.
			horizontalStack.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.95f, horizontalStack.ActualDimentions.y, horizontalStack.ActualDimentions.z);
			horizontalStack.MarginProperty.Bottom = 0.1f;
			horizontalStack.MarginProperty.Top = 0.1f;
			menu.Add(horizontalStack);

			//Séptimo cuadro
			var btnLabelModel = new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas");
			// The non-cyclic bills button follows the same rule: non-blank label text plus
			// permission.
			if (btnLabelModel.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("tituloFacturasNoCiclicas"))
			{
				var button = MyGameObject.Instantiate<MyColorButton>();
				button.create(btnLabelModel.valor, MyColorButton.ButtonColor.Green, 0.74f);
				button.TapEvent += delegate
				{
					new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas").GoToPage();
				};
				button.MarginProperty.Bottom = 0.1f;

				menu.Add(button);
			}
			
			//Facturas
			if (rootObject.factura != null && rootObject.factura.Count > 0)
			{
				foreach (var fac in rootObject.factura)
				{
					if (fac.monto == null || fac.monto.Trim().Length == 0 || fac.fechaEmision == null || fac.fechaEmision.Trim().Length == 0 || fac.estado == null || fac.estado.Trim().Length == 0)
						continue;

					DateTime fecha;
					if (DateTime.TryParseExact(fac.fechaEmision, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out fecha))
					{
						string mesStr = string.Empty;

						// The full Spanish month name plus the four-digit year forms the entry
						// title; for example, month 3 gives "Marzo" followed by the year.
						switch(fecha.Month)
						{
						case 1:
							mesStr = "Enero";
							break;
						case 2:
							mesStr = "Febrero";
							break;
						case 3:
							mesStr = "Marzo";
							break;
						case 4:
							mesStr = "Abril";
							break;
						case 5:
							mesStr = "Mayo";
							break;
						case 6:
							mesStr = "Junio";
							break;
						case 7:
							mesStr = "Julio";
							break;
						case 8:
							mesStr = "Agosto";
							break;
						case 9:
							mesStr = "Septiembre";
							break;
						case 10:
							mesStr = "Octubre";
							break;
						case 11:
							mesStr = "Noviembre";
							break;
						case 12:
							mesStr = "Diciembre";
							break;
						}

						var opPaquete = MyGameObject.Instantiate<OpcionPaquete>();
						opPaquete.create(string.Format("{0} {1}",mesStr,fecha.Year.ToString("0000")), MyColors.greenText);
						// The entry's default tap handling is cleared so that a tap only runs
						// ExpandirFactura, attached below.
						opPaquete.clearTapEvents();
						opPaquete.MarginProperty.Bottom = 0.10f;

						menu.Add(opPaquete);

						// The bill is stored on the entry with no charges yet; ExpandirFactura
						// fills cargos on the first tap.
						opPaquete.menuPlaceHolder = new FacturaDetalleRootObject()
						{
							factura = fac,
							cargos = null,
							mes = string.Format("{0} {1}", mesStr, fecha.Year.ToString("0000"))
						};
						
						opPaquete.TapEvent += ExpandirFactura;
					}
				}
			}

			//Actualizar los centros
			menu.correctCenter(false);
			menu.refresh();
		}

		/// <summary>
		/// Loads a bill's charges on the first tap, stores them in the entry's placeholder object,
		/// and on later taps opens the popup directly without another request.
		/// </summary>
		private static void ExpandirFactura(MyGameObject sender, EventArgs e)
		{
			var root = (FacturaDetalleRootObject)sender.menuPlaceHolder;

			if (root.cargos == null)
			{
				// The request is declared first so the completion lambda can read
				// request.rootObject after the constructor has assigned it.
				RequestConsultaCargos request = null;
				request = new RequestConsultaCargos(Urls.getUrlConsultaCargos(root.factura.numProceso), () =>
					{
						// If no data comes back, cargos stays null and nothing opens, so the next
						// tap sends the request again.
						if (request != null && request.rootObject != null)
						{
							root.cargos = (RequestConsultaCargos.RootObject)(request.rootObject);
							ShowPopup(root, (OpcionPaquete)sender);
						}
					}, new EtiquetasModel(CodPantalla.saldoPostpago, "labelCargandoDetalleFactura").valor);
			}
			else
			{
				ShowPopup(root, (OpcionPaquete)sender);
			}
		}

		/// <summary>
		/// Changes the entry's state before showing the detail popup, and changes it again when the
		/// popup calls back, so each opening is paired with one reverse change.
		/// </summary>
		private static void ShowPopup(FacturaDetalleRootObject rootObject, OpcionPaquete op)
		{
			op.changeState();
			var popup = MyGameObject.Instantiate<PopupSaldoPostpago>();
			popup.create(rootObject, () => op.changeState());
		}

		/// <summary>
		/// Builds the prepaid balance view. The response must not be null, because it is
		/// dereferenced at once; only its saldoPospagoPrep part may be null.
		/// </summary>
		public static void createPrepagadoToMenu(RequestSaldoPostpagoPrepagado.RootObject rootObject, Menu menu, float parentWidth)
		{
			var pantallaModel = new PantallaModel(CodPantalla.saldoPostpago);

			// Without prepaid data, only an explanatory label is shown, and the pay button below
			// is skipped as well.
			if (rootObject.saldoPospagoPrep == null)
			{
				var label = MyGameObject.Instantiate<CybenoBlackTextBox>();
				label.create(pantallaModel.getEtiqueta("etiquetaSinSaldoPrepagar").valor, parentWidth, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				label.AligmentMode = AlignmentMode.Left;
				label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				label.FontColor = MyColors.blueMenu;
				menu.Add(label);
			}
			else
			{
				var width = parentWidth;
				var grayInputColor = MyColors.grayInput;
				var stackFull = MyGameObject.Instantiate<HorizontalStack>();
				var col1Stack = MyGameObject.Instantiate<VerticalStack>();
				var textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				var grid = MyGameObject.Instantiate<StaticGrid>();
				var stack = MyGameObject.Instantiate<VerticalStack>();

				// The grid has two columns and one row: the captions go in column 0 and the amount
				// in column 1, each box 45% of parentWidth (0.5 × 0.9).
				grid.create(2, 1);

				textBox.create(pantallaModel.getEtiqueta("labelSaldo").valor, width * 0.5f * 0.9f, 0f, 0f);
				textBox.FontSize = 0.09f;
				textBox.MarginProperty.Left = 0.02f;
				textBox.MarginProperty.Top = 0.01f;
				textBox.FontColor = grayInputColor;
				stack.AddChildren(textBox);

				textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
				textBox.create(pantallaModel.getEtiqueta("labelSaldoAPrepagar").valor, width * 0.5f * 0.9f, 0f, 0f);
				textBox.FontSize = 0.08f;
				textBox.MarginProperty.Left = 0.02f;
				textBox.FontColor = grayInputColor;
				stack.AddChildren(textBox);

				grid.addChildren(0, 0, stack);

				textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();

				float monto = 0;

				// If the amount does not parse, it stays 0 and shows as "0.00". The parse uses the
				// invariant culture.
				float.TryParse(rootObject.saldoPospagoPrep.montoPagar, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out monto);

				// The amount is shown with the currency and two decimals, for example "12.5"
				// becomes "12.50".
				textBox.create(string.Format("{0} {1}", rootObject.saldoPospagoPrep.moneda, monto.ToString("0.00")), width * 0.5f * 0.9f, 0f, 0f);
				textBox.FontSize = 0.09f;
				textBox.FontColor = grayInputColor;
				textBox.MarginProperty.Right = 0.02f;
				textBox.MarginProperty.Top = -0.03f;
				textBox.AligmentMode = AlignmentMode.Right;

				grid.addChildren(1, 0, textBox);

				col1Stack.AddChildren(grid);

				DateTime fechaVencimiento;
				// The explanatory message appears only when both months and the due date are
				// non-blank and the due date parses. This uses DateTime.TryParse, which reads with
				// the current culture.
				if (rootObject.saldoPospagoPrep.mesDesde != null && rootObject.saldoPospagoPrep.mesDesde.Trim().Length > 0
					&& rootObject.saldoPospagoPrep.mesHasta != null && rootObject.saldoPospagoPrep.mesHasta.Trim().Length > 0
					&& rootObject.saldoPospagoPrep.fechaVencimiento != null && rootObject.saldoPospagoPrep.fechaVencimiento.Trim().Length > 0
					&& DateTime.TryParse(rootObject.saldoPospagoPrep.fechaVencimiento, out fechaVencimiento))
				{
					// Five labels are joined with spaces, each with its "@valor" filled in. The
					// fourth shows the due day and month zero-padded, so day 5 of month 3 gives
					// "05/03". The third uses the raw montoPagar string rather than the parsed
					// amount.
					var msg = string.Format("{0} {1} {2} {3} {4}",
						 pantallaModel.getEtiqueta("etiquetaInformacionSaldoPrepagado1").valor.Replace("@valor", Session.descPlan),
						 pantallaModel.getEtiqueta("etiquetaInformacionSaldoPrepagado2").valor.Replace("@valor", string.Format("{0} a {1}", rootObject.saldoPospagoPrep.mesDesde, rootObject.saldoPospagoPrep.mesHasta)),
						 pantallaModel.getEtiqueta("etiquetaInformacionSaldoPrepagado3").valor.Replace("@valor", string.Format("{0} {1}", rootObject.saldoPospagoPrep.moneda, rootObject.saldoPospagoPrep.montoPagar)),
						 pantallaModel.getEtiqueta("etiquetaInformacionSaldoPrepagado4").valor.Replace("@valor", string.Format("{0}/{1}", fechaVencimiento.Day.ToString("00"), fechaVencimiento.Month.ToString("00"))),
						 pantallaModel.getEtiqueta("etiquetaInformacionSaldoPrepagado5").valor.Replace("@valor", Session.codCliente));

					textBox = MyGameObject.Instantiate<CybenoWhiteTextBox>();
					textBox.create(msg, parentWidth * 0.9f, 0f, 0f);
					textBox.FontSize = 0.09f;
					textBox.FontColor = grayInputColor;
					textBox.MarginProperty.Left = 0.02f;
					textBox.MarginProperty.Top = 0.03f;
					// The box is made at least as tall as its ccText content before its collider
					// background is created, so the background covers the taller of the two.
					textBox.ActualDimentions = new Vector3(textBox.ActualDimentions.x, Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y), 0.1f);
					textBox.createColiderBackground();

					col1Stack.AddChildren(textBox);
				}

				// The column is 90% of the menu width, and 0.08 is added to its height as padding
				// under the grey background.
				col1Stack.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.9f, col1Stack.ActualDimentions.y + 0.08f, 0.1f);
				col1Stack.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

				stackFull.AddChildren(col1Stack);
				stackFull.MarginProperty.Bottom = 0.04f;

				menu.Add(stackFull);
			}

			EtiquetasModel etiquetaModel = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");

			// Besides non-blank label text and permission, the pay button needs prepaid data with
			// both an amount and a currency present.
			if (etiquetaModel.valor.Trim().Length > 0 && rootObject.saldoPospagoPrep != null && rootObject.saldoPospagoPrep.montoPagar != null
					&& rootObject.saldoPospagoPrep.moneda != null && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
			{
				var button = MyGameObject.Instantiate<MyColorButton>();
				button.create(etiquetaModel.valor, MyColorButton.ButtonColor.Green, 0.74f);
				button.TapEvent += delegate
				{
					etiquetaModel.GoToPage();
				};

				button.MarginProperty.Left = 0.05f;
				menu.Add(button);
			}

			//Actualizar los centros
			menu.correctCenter(false);
			menu.refresh();
		}
	}
}
