/*
 * Builds the additional-services screen from a RootObject response. It stores any new session
 * token and sorts each listed service into either a chart entry with parsed amounts or a plain
 * named entry. It then stacks the resulting controls in a vertical column inside a menu. Chart
 * entries get a name, a consumed/included text, a percentage bar and an optional excess line.
 * Plain entries follow under a heading as ServicioAdicionalItem rows, and a grey notice replaces
 * both when no entry qualifies. create must run before the two donut handlers, since they read
 * labels through the screen model it sets.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestServiciosAdicionales;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
namespace Scripts.Pages
{
	public class ServiciosAdicionales : MyPage
	{
		/// <summary>
		/// A chart entry: the numbers parsed from the response, kept for the percentage, plus the
		/// display strings exactly as received, used for the visible text.
		/// </summary>
		private class graficas
		{
			public string nombre
			{
				get;
				set;
			}

			public float cantidadInicial
			{
				get;
				set;
			}

			public float cantidadConsumida
			{
				get;
				set;
			}

			public float cantidadExcedente
			{
				get;
				set;
			}

			public string formatoCantidadInicial
			{
				get;
				set;
			}

			public string formatoCantidadConsumida
			{
				get;
				set;
			}

			public string formatoCantidadExcedente
			{
				get;
				set;
			}
		}

		/// <summary>
		/// A service with no chart, of which only the name is kept and shown.
		/// </summary>
		private class consumosNormales
		{
			public string nombre
			{
				get;
				set;
			}
		}

		private readonly GameObject background;

		/// <summary>
		/// Screen model for this page's labels, looked up with getEtiqueta. It is assigned only in
		/// create, so any handler that reads it needs create to have run first.
		/// </summary>
		private PantallaModel p;

		public ServiciosAdicionales()
		{
		}

		/// <summary>
		/// Recenters through the base page, then keeps the background's x and y but pins its z to
		/// 25.
		/// </summary>
		public override void correctCenter(bool animated = false)
		{
			base.correctCenter(animated);
			if (this.background != null)
			{
				this.background.transform.localPosition = new Vector3(this.background.transform.localPosition.x, this.background.transform.localPosition.y, 25f);
			}
		}

		/// <summary>
		/// Builds the whole page in one pass. The title comes from the miCuenta screen's
		/// botonServicios label, not from p. The page is initialised before any child is added, and
		/// it is recentred only after the menu is attached.
		/// </summary>
		public void create(RootObject rootObject)
		{
			this.p = new PantallaModel(CodPantalla.serviciosAdicionales);
			base.init(new EtiquetasModel(CodPantalla.miCuenta, "botonServicios").valor);
			Menu menu = MyGameObject.Instantiate<Menu>();
			menu.ActualDimentions = base.ActualDimentions;
			VerticalStack verticalStack = MyGameObject.Instantiate<VerticalStack>();
			verticalStack.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			// The content column is 85% of the menu width. Text widths below use columna.x, which
			// is this same width.
			verticalStack.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.85f, verticalStack.ActualDimentions.y, verticalStack.ActualDimentions.z);
			verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
			verticalStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			Vector3 columna = new Vector3(verticalStack.ActualDimentions.x, 0.2f, 0f);
			// A null or blank token leaves the current Session.token untouched, and any other
			// value replaces it.
			if (rootObject.token != null && rootObject.token.Trim().Length > 0)
			{
				Session.token = rootObject.token;
			}
			List<ServiciosAdicionales.graficas> consumosConGrafica = new List<ServiciosAdicionales.graficas>();
			List<ServiciosAdicionales.consumosNormales> consumosSinGrafica = new List<ServiciosAdicionales.consumosNormales>();
			if (rootObject.listado != null && rootObject.listado.Count > 0)
			{
				foreach (Listado servicio in rootObject.listado)
				{
					float inicial = 0f;
					float consumida = 0f;
					float excedente = 0f;
					// An entry whose tipoConsumo is null or blank goes into neither list, so it
					// never appears on screen.
					if (servicio.tipoConsumo != null && servicio.tipoConsumo.Trim().Length > 0)
					{
						// The three amounts are parsed only when cantidadInicial is non-blank. A
						// value that fails to parse stays 0 instead of aborting the screen.
						// float.Parse uses the invariant culture, so the decimal separator does not
						// depend on the device.
						if (servicio.cantidadInicial != null && servicio.cantidadInicial.Trim().Length > 0)
						{
							try
							{
								inicial = float.Parse(servicio.cantidadInicial, CultureInfo.InvariantCulture);
							}
							catch (Exception)
							{
							}
							try
							{
								consumida = float.Parse(servicio.cantidadConsumida, CultureInfo.InvariantCulture);
							}
							catch (Exception)
							{
							}
							try
							{
								excedente = float.Parse(servicio.cantidadExcedente, CultureInfo.InvariantCulture);
							}
							catch (Exception)
							{
							}
						}
						// An entry becomes a chart only when its parsed initial amount is above
						// zero and both the consumed and initial format strings are non-blank. The
						// excess format is not required. For example, cantidadInicial "0", or a
						// missing formatoCantidadConsumida, makes the entry a plain item instead.
						if (inicial > 0f && servicio.formatoCantidadConsumida != null && servicio.formatoCantidadConsumida.Trim().Length > 0 && servicio.formatoCantidadInicial != null && servicio.formatoCantidadInicial.Trim().Length > 0)
						{
							ServiciosAdicionales.graficas graficas = new ServiciosAdicionales.graficas();
							graficas.nombre = servicio.tipoConsumo;
							graficas.cantidadInicial = inicial;
							graficas.cantidadExcedente = excedente;
							graficas.cantidadConsumida = consumida;
							graficas.formatoCantidadInicial = servicio.formatoCantidadInicial;
							graficas.formatoCantidadConsumida = servicio.formatoCantidadConsumida;
							graficas.formatoCantidadExcedente = servicio.formatoCantidadExcedente;
							consumosConGrafica.Add(graficas);
						}
						else
						{
							ServiciosAdicionales.consumosNormales item = new ServiciosAdicionales.consumosNormales
							{
								nombre = servicio.tipoConsumo
							};
							consumosSinGrafica.Add(item);
						}
					}
				}
			}
			// Both lists end up empty when listado is null or empty, or when every entry has a
			// blank tipoConsumo.
			if (consumosConGrafica.Count == 0 && consumosSinGrafica.Count == 0)
			{
				// The notice spans the full page width with the page margins, not the narrower
				// column width used by the chart rows.
				CybenoBlackTextBox cybenoBlackTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
				((TextBox)cybenoBlackTextBox).create(this.p.getEtiqueta("noServicios").valor, base.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				((TextBox)cybenoBlackTextBox).AligmentMode = CCText.AlignmentMode.Center;
				((TextBox)cybenoBlackTextBox).FontColor = MyColors.grayText;
				cybenoBlackTextBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				verticalStack.AddChildren(cybenoBlackTextBox);
			}
			else
			{
				foreach (ServiciosAdicionales.graficas grafica in consumosConGrafica)
				{
					// cantidadInicial is always above zero here, because only entries with an initial
					// amount above zero become charts, so the division cannot be by zero. For example,
					// 750 consumed of 1000 gives 75. Consumption above the included amount gives more
					// than 100. Math.Round uses banker's rounding, so 2.5 becomes 2.
					int percentage = (int)Math.Round((double)(grafica.cantidadConsumida / grafica.cantidadInicial * 100f), 0);
					// Each chart adds, in order: the service name, the consumed label, the
					// "consumed/included" text, the bar and, when there is one, the excess line.
					CybenoBlackTextBox nombreTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
					((TextBox)nombreTextBox).create(grafica.nombre, columna.x, 0f, 0f);
					nombreTextBox.MarginProperty.Top = 0.05f;
					nombreTextBox.MarginProperty.Bottom = 0.05f;
					verticalStack.AddChildren(nombreTextBox);
					CybenoBlackTextBox consumoTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
					((TextBox)consumoTextBox).create(this.p.getEtiqueta("consumidosLabel").valor.Trim(), verticalStack.ActualDimentions.x, 0f, 0f);
					((TextBox)consumoTextBox).AligmentMode = CCText.AlignmentMode.Center;
					((TextBox)consumoTextBox).FontColor = MyColors.grayText;
					verticalStack.AddChildren(consumoTextBox);
					consumoTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
					((TextBox)consumoTextBox).create(grafica.formatoCantidadConsumida + "/" + grafica.formatoCantidadInicial, verticalStack.ActualDimentions.x, 0f, 0f);
					((TextBox)consumoTextBox).AligmentMode = CCText.AlignmentMode.Center;
					consumoTextBox.MarginProperty.Top = 0.005f;
					((TextBox)consumoTextBox).FontSize = 0.075f;
					((TextBox)consumoTextBox).FontColor = MyColors.blue;
					verticalStack.AddChildren(consumoTextBox);
					PercentageBarELREVAN percentageBarELREVAN = MyGameObject.Instantiate<PercentageBarELREVAN>();
					// The rounded percentage drives the bar. A value such as 120 from
					// overconsumption is passed through as is.
					percentageBarELREVAN.create(percentage, MyColors.greenText, MyColors.barGray, true, true, true, true);
					((TextBox)percentageBarELREVAN.label).FontColor = Color.white;
					percentageBarELREVAN.MarginProperty.Top = 0.025f;
					verticalStack.AddChildren(percentageBarELREVAN);
					// The excess line needs both a parsed excess above zero and a non-empty format
					// string. It is right-aligned and, like the notice, uses the full page width
					// with page margins.
					if (grafica.cantidadExcedente > 0f && !string.IsNullOrEmpty(grafica.formatoCantidadExcedente))
					{
						CybenoBlackBoldTextBox cybenoBlackBoldTextBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
						((TextBox)cybenoBlackBoldTextBox).create(this.p.getEtiqueta("excedentesLabel").valor.Trim() + " " + grafica.formatoCantidadExcedente, base.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
						cybenoBlackBoldTextBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
						((TextBox)cybenoBlackBoldTextBox).AligmentMode = CCText.AlignmentMode.Right;
						((TextBox)cybenoBlackBoldTextBox).FontColor = MyColors.grayText;
						verticalStack.AddChildren(cybenoBlackBoldTextBox);
					}
				}
				// This heading sits inside the else branch, which always runs when consumosSinGrafica
				// has items, so the heading always precedes the plain items.
				if (consumosSinGrafica.Count > 0)
				{
					CybenoBlackTextBox otrosServiciosTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
					((TextBox)otrosServiciosTextBox).create(this.p.getEtiqueta("otrosServicios").valor, columna.x, 0f, 0f);
					otrosServiciosTextBox.MarginProperty.Bottom = 0.07f;
					verticalStack.AddChildren(otrosServiciosTextBox);
				}
			}
			// This loop sits outside the branch above. When the notice was shown, consumosSinGrafica is
			// empty and nothing is added.
			foreach (ServiciosAdicionales.consumosNormales consumoNormal in consumosSinGrafica)
			{
				// Each plain entry becomes a ServicioAdicionalItem built from its name alone. Its
				// styling is adjusted afterwards, from outside the item.
				ServicioAdicionalItem servicioAdicionalItem = MyGameObject.Instantiate<ServicioAdicionalItem>();
				servicioAdicionalItem.create(consumoNormal.nombre);
				// GetComponentInChildren returns the first matching text box found on the item or
				// its children. If none is found, the margin and colour change is skipped.
				CybenoBlackTextBox nombreItem = servicioAdicionalItem.gameObject.GetComponentInChildren<CybenoBlackTextBox>();
				if (nombreItem != null)
				{
					nombreItem.MarginProperty.Left = 0.08f;
					((TextBox)nombreItem).FontColor = MyColors.blue;
				}
				// The width is scaled to 90% after create has set it. The 0.1 left margin then
				// indents the row under the heading.
				servicioAdicionalItem.ActualDimentions = new Vector3(servicioAdicionalItem.ActualDimentions.x * 0.9f, servicioAdicionalItem.ActualDimentions.y, servicioAdicionalItem.ActualDimentions.z);
				servicioAdicionalItem.MarginProperty.Left = 0.1f;
				verticalStack.AddChildren(servicioAdicionalItem);
			}
			// The stack goes into the menu and the menu into the page. correctCenter comes last so
			// that it works on the finished layout.
			menu.Add(verticalStack);
			base.AddChildren(menu);
			this.correctCenter(false);
		}

		/// <summary>
		/// Completion handler for a donut animation. It expects sender.menuPlaceHolder to hold a
		/// graficas instance, otherwise the cast throws. It sets the final label to the consumed
		/// label plus the consumed format string.
		/// </summary>
		private void HandleOnAnimationCompleteEvent(DonutChart sender)
		{
			ServiciosAdicionales.graficas graficas = (ServiciosAdicionales.graficas)sender.menuPlaceHolder;
			sender.label.Text = this.p.getEtiqueta("consumidosLabel").valor.Trim() + " " + graficas.formatoCantidadConsumida;
		}

		/// <summary>
		/// Step handler for a donut animation: it shows the amount reached so far at the current
		/// percentage of the included amount.
		/// </summary>
		private void HandleDonutAnimationStepEvent(DonutChart sender, float percentage)
		{
			if (sender != null && sender.menuPlaceHolder != null)
			{
				ServiciosAdicionales.graficas graficas = (ServiciosAdicionales.graficas)sender.menuPlaceHolder;
				// numero is the numeric part of the included format and unidad is what remains, used
				// as the unit suffix.
				string numero = MyHelpers.obtenerNumeroRegExp(graficas.formatoCantidadInicial);
				string unidad = graficas.formatoCantidadInicial.Replace(numero, string.Empty);
				float cantidad = 0f;
				// The number is parsed with the invariant culture and accepts thousands
				// separators, so "1,000" reads as 1000. If parsing fails, the label keeps its
				// previous text.
				if (float.TryParse(numero, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidad))
				{
					// With percentage 50 and an included amount of 1000, cantidadAnimada is 500,
					// shown with two decimals as 500.00 followed by the unit.
					float cantidadAnimada = percentage * cantidad / 100f;
					sender.label.Text = this.p.getEtiqueta("consumidosLabel").valor.Trim() + " " + cantidadAnimada.ToString("#0.00") + " " + unidad;
				}
			}
		}
	}
}
