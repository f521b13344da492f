/*
 * Two coroutines rebuild tabs of the main menu page: one fills menuFacturas with a prepaid-balance
 * card and an optional payment button, the other fills menuCuenta from cuentaRoot. Each clears its
 * menu, yields a frame, and shows a waiting menu and ends if its data object is still null while
 * forcedDraw is true. The balance coroutine treats the saldoPospagoPrepagadoActivo field as a
 * lock, so a second run waits each frame until the running one resets it. After adding children,
 * each coroutine recentres and refreshes its menu.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using UnityEngine;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using System.Collections;
using System.Globalization;

namespace Scripts.Pages
{
	public partial class MenuPrincipalMain : MyPage
	{

		/// <summary>
		/// Builds menuFacturas from saldoPostpagoPrepagadoRootObject: a plain notice when there is
		/// no prepaid balance, otherwise a gray card with captions, the amount and an optional
		/// notice, then a payment button when allowed.
		/// </summary>
		IEnumerator updateSaldoPostpagoPrepagado(bool forcedDraw)
		{

			// Yields one frame per pass while another run holds the flag, so two runs never add
			// children to menuFacturas at the same time.
			while (saldoPospagoPrepagadoActivo)
			{
				yield return null;
			}

			saldoPospagoPrepagadoActivo = true;

			MyHelpers.clearMenuChildren(menuFacturas);

			// Gives one frame between clearing the menu and rebuilding it.
			yield return true;

			// The flag must be released before leaving here, or every later run would wait forever
			// in the loop above.
			if (saldoPostpagoPrepagadoRootObject == null && forcedDraw)
			{
				createWaitingMenu(menuFacturas);
				StopCoroutine(updateSaldoPostpagoPrepagado(false));
				saldoPospagoPrepagadoActivo = false;
				yield break;
			}

			// forceRedrawFacturas is a field set to true below, so every run after the first
			// clears menuFacturas a second time here.
			if (forceRedrawFacturas)
			{
				MyHelpers.clearMenuChildren(menuFacturas);
			}

			forceRedrawFacturas = true;

			var p = new PantallaModel(CodPantalla.saldoPostpago);

			// A null saldoPospagoPrep means there is no balance to prepay, so only the blue
			// explanatory label is added.
			if (saldoPostpagoPrepagadoRootObject.saldoPospagoPrep == null)
			{
				var label = Instantiate<CybenoBlackTextBox>();

				label.create(p.getEtiqueta("etiquetaSinSaldoPrepagar").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
				label.AligmentMode = CCText.AlignmentMode.Left;
				label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
				label.FontColor = MyColors.blueMenu;

				menuFacturas.Add(label);
			}
			else
			{
				UnityEngine.Color dataFontColor = MyColors.grayInput;

				HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
				VerticalStack leftVs = Instantiate<VerticalStack>();

				var whiteLabel = Instantiate<CybenoWhiteTextBox>();

				StaticGrid staticGrid = MyGameObject.Instantiate<StaticGrid>();
				VerticalStack vs = MyGameObject.Instantiate<VerticalStack>();

				// The grid takes the caption stack in cell (0,0) and the amount in cell (1,0).
				staticGrid.create(2, 1);

				// Width is 45% of the page width (.5 × .9), so two cells fit across the card.
				whiteLabel.create(p.getEtiqueta("labelSaldo").valor, ActualDimentions.x * .5f * .9f);
				whiteLabel.FontSize = .09f;
				whiteLabel.MarginProperty.Left = .02f;
				whiteLabel.MarginProperty.Top = .01f;
				whiteLabel.FontColor = dataFontColor;
				vs.AddChildren(whiteLabel);

				whiteLabel = Instantiate<CybenoWhiteTextBox>();

				whiteLabel.create(p.getEtiqueta("labelSaldoAPrepagar").valor, ActualDimentions.x * .5f * .9f);
				whiteLabel.FontSize = .08f;
				whiteLabel.MarginProperty.Left = .02f;
				whiteLabel.FontColor = dataFontColor;
				vs.AddChildren(whiteLabel);

				staticGrid.addChildren(0, 0, vs);

				whiteLabel = Instantiate<CybenoWhiteTextBox>();

				float montoPrepagar = 0f;
				// An unparsable or null amount stays 0 and is shown as "0.00". TryParse reads
				// the invariant culture.
				float.TryParse(saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.montoPagar, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out montoPrepagar);

				// Because AllowThousands is set, a value such as "1,234.5" parses to 1234.5 and is
				// shown with two decimals after the currency.
				whiteLabel.create(string.Format("{0} {1}",
				                                saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.moneda,
				                                montoPrepagar.ToString("0.00")),
				                  ActualDimentions.x * .5f * .9f);

				whiteLabel.FontSize = .09f;
				whiteLabel.FontColor = dataFontColor;
				whiteLabel.MarginProperty.Right = .02f;
				whiteLabel.MarginProperty.Top = -.03f;
				// The amount is right-aligned in its cell so it sits against the card's right
				// edge.
				whiteLabel.AligmentMode = CCText.AlignmentMode.Right;

				staticGrid.addChildren(1, 0, whiteLabel);
                                        
				leftVs.AddChildren(staticGrid);

				DateTime fechaVenc;
				// The notice needs all three fields to be non-blank and fechaVencimiento to parse
				// with the current culture; otherwise the card shows only the amounts.
				if (saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.mesDesde != null &&
				    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.mesDesde.Trim().Length > 0 &&
				    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.mesHasta != null &&
				    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.mesHasta.Trim().Length > 0 &&
				    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.fechaVencimiento != null &&
				    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.fechaVencimiento.Trim().Length > 0 &&
				    DateTime.TryParse(saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.fechaVencimiento, out fechaVenc))
				{
					// Each template's "@valor" is replaced by its own value; here the amount is
					// the raw montoPagar string, not the reformatted number, and the due date
					// keeps only day and month, each padded to two digits.
					string aviso = string.Format("{0} {1} {2} {3} {4}",
					                             p.getEtiqueta("etiquetaInformacionSaldoPrepagado1").valor.Replace("@valor", Session.descPlan),
					                             p.getEtiqueta("etiquetaInformacionSaldoPrepagado2").valor.Replace("@valor", string.Format("{0} a {1}", 
					                                                                                                               saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.mesDesde,
					                                                                                                               saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.mesHasta)),
					                             p.getEtiqueta("etiquetaInformacionSaldoPrepagado3").valor.Replace("@valor", string.Format("{0} {1}",
					                                                                                                               saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.moneda,
					                                                                                                               saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.montoPagar)),
					                             p.getEtiqueta("etiquetaInformacionSaldoPrepagado4").valor.Replace("@valor", string.Format("{0}/{1}",
					                                                                                                               fechaVenc.Day.ToString("00"),
					                                                                                                               fechaVenc.Month.ToString("00"))),
					                             p.getEtiqueta("etiquetaInformacionSaldoPrepagado5").valor.Replace("@valor", 
					                                                                                               Session.codCliente));
	
					whiteLabel = Instantiate<CybenoWhiteTextBox>();

                                        
					whiteLabel.create(aviso, ActualDimentions.x * .9f);
					whiteLabel.FontSize = .09f;
					whiteLabel.FontColor = dataFontColor;
					whiteLabel.MarginProperty.Left = .02f;
					whiteLabel.MarginProperty.Top = .03f;
					// Height becomes the larger of the box and its ccTextYellowDimentions text, so
					// the collider background added next covers wrapped text.
					whiteLabel.ActualDimentions = new Vector3(whiteLabel.ActualDimentions.x, Mathf.Max(whiteLabel.ActualDimentions.y, whiteLabel.ccTextYellowDimentions.y), .1f);
					whiteLabel.createColiderBackground();

					leftVs.AddChildren(whiteLabel);
				}

				// The card is 90% of the menu width and .08 taller than its content, leaving room
				// around the children before the background is drawn.
				leftVs.ActualDimentions = new Vector3(menuFacturas.ActualDimentions.x * .9f, leftVs.ActualDimentions.y + .08f, .1f);
				leftVs.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

				hs.AddChildren(leftVs);

				hs.MarginProperty.Bottom = .04f;

				menuFacturas.Add(hs);
			}

			// The button needs a non-blank label text, amount and currency data, and the
			// "pagoFactura" label permission.
			var et = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");

			if (et.valor.Trim().Length > 0 &&
			    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep != null &&
			    saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.montoPagar != null &&
			    	saldoPostpagoPrepagadoRootObject.saldoPospagoPrep.moneda != null && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
			{
				var button = Instantiate<MyColorButton>();

				button.create(et.valor, MyColorButton.ButtonColor.Green, .74f);

				button.TapEvent += delegate
				{
					// Tapping navigates to whatever page the label model points to.
					et.GoToPage();
				};

				button.MarginProperty.Left = .05f;
                        menuFacturas.Add(button);
			}
                 
			// Recentring and refreshing run only after every child is added, so the layout takes
			// the final content into account.
			menuFacturas.correctCenter(false);

			menuFacturas.refresh();

			// Releases the lock so a waiting run can start.
			saldoPospagoPrepagadoActivo = false;

			yield return true;
		}

		/// <summary>
		/// Rebuilds menuCuenta; unlike the balance coroutine it takes no lock, and
		/// MenuTabMiCuentaDTH.createToMenu draws the content.
		/// </summary>
		IEnumerator updateCuenta(bool forcedDraw)
		{
			MyHelpers.clearMenuChildren(menuCuenta);

			bool forceRedrawCuenta = false;

			yield return true;

			// With no account data yet and a forced draw, a waiting menu replaces the content.
			if (cuentaRoot == null && forcedDraw)
			{
				createWaitingMenu(menuCuenta);
				StopCoroutine(updateCuenta(false));
				yield break;
			}

			if (forceRedrawCuenta)
			{
				MyHelpers.clearMenuChildren(menuCuenta);
			}

			MenuTabMiCuentaDTH.createToMenu(cuentaRoot, menuCuenta);

			menuCuenta.correctCenter(false);

			menuCuenta.refresh();


			yield return true;

		}
           
	}
}
