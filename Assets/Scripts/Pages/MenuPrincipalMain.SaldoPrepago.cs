/*
 * Rebuilds the prepaid balance panel inside menuSaldos as a coroutine on the page. It waits until
 * no other redraw holds the saldosActivo flag and takes the flag. It then clears the panel and
 * draws either a plain notice or the total balance followed by one detail grid per valid bolsa.
 * Next come the purchase buttons and a list of submenu entries, each shown only when its label
 * text is non-blank and the company permission allows it. It finishes by recentring and refreshing
 * the panel, then releases the flag. The data comes from saldoPrepagoRoot, and
 * saldoPostpagoPrepagadoRootObject is also checked when a forced draw is requested.
 */
#pragma warning disable
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;
using Scripts.DataModels;
using Scripts.Controls;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;
using iBoxDB.LocalServer;
using static Scripts.JsonModels.Operacion.RequestSaldoPrepago;
using LitJson;

namespace Scripts.Pages
{
	public partial class MenuPrincipalMain : MyPage
	{

		/// <summary>
		/// forcedDraw means both data roots must already be loaded, otherwise a waiting placeholder
		/// is drawn instead. noCoincidencias replaces the whole balance section with the noBolsas
		/// notice, but the buttons and submenu entries below are still built.
		/// </summary>
		IEnumerator updateSaldoPrepago(bool forcedDraw, bool noCoincidencias = false)
		{
			while (saldosActivo) yield return null;
			// The flag is set only after the wait loop, so concurrent calls run one after another
			// and never interleave their children in menuSaldos. Every exit path must clear it
			// again, or later calls would spin forever in the loop above.
			saldosActivo = true;
			MyHelpers.clearMenuChildren(menuSaldos);

			//--Menu Saldos--//
			bool forceRedrawSaldoPrepago = false;
			// Yielding a non-instruction value makes Unity resume on the next frame, so the
			// cleared panel is processed before new children are instantiated.
			yield return true;

			if (forcedDraw)
			{
				// Only a forced draw insists on both roots. With forcedDraw false the code
				// continues with whatever is loaded, and a null saldoPrepagoRoot ends up as a
				// "0.00" total plus the noBolsas notice.
				if (saldoPrepagoRoot == null || saldoPostpagoPrepagadoRootObject == null)
				{
					createWaitingMenu(menuSaldos);
					StopCoroutine(updateSaldoPrepago(false, false));
					// Released before the early exit so that a later redraw, for example after the
					// data arrives, can get past the wait loop.
					saldosActivo = false;
					yield break;
				}
			}

			if (forceRedrawSaldoPrepago) MyHelpers.clearMenuChildren(menuSaldos);

			PantallaModel p = new PantallaModel(CodPantalla.saldoPrepago);
			if (noCoincidencias)
			{
				CybenoWhiteTextBox lbl = Instantiate<CybenoWhiteTextBox>();
				lbl.create(p.getEtiqueta("noBolsas").valor, ActualDimentions.x * 0.85f, 0f, 0f);
				lbl.FontColor = MyColors.barGray;
				lbl.AligmentMode = CCText.AlignmentMode.Center;
				lbl.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
				lbl.FontSize = 0.08f;
				// Height becomes the larger of the box height and the rendered text height, so
				// wrapped notice text is not clipped. For example, a box of 0.1 with text
				// rendering to 0.16 becomes 0.16 tall.
				lbl.ActualDimentions = new Vector3(lbl.ActualDimentions.x, Mathf.Max(lbl.ActualDimentions.y, lbl.ccTextYellowDimentions.y), lbl.ActualDimentions.z);
				menuSaldos.Add(lbl);

				EmptySpace linea = Instantiate<EmptySpace>();
				linea.ActualDimentions = new Vector3(menuSaldos.ActualDimentions.x, 0.005f, 0.08f);
				linea.setBackground(Helpers.RGBColor(233f, 233f, 231f), "Mobile/Particles/Alpha Blended");
				linea.MarginProperty.Bottom = 0.03f;
				linea.MarginProperty.Top = 0.07f;
				menuSaldos.Add(linea);
			}
			else
			{
				// Default shown when the root is missing: reading saldoTotal from a null root
				// throws, and the empty catch keeps this value.
				string saldoTotal = "0.00";

				try
				{
					saldoTotal = saldoPrepagoRoot.saldoTotal;
				}
				catch (Exception) { }

				HorizontalStack titulo = Instantiate<HorizontalStack>();
				titulo.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

				CybenoWhiteTextBox label = Instantiate<CybenoWhiteTextBox>();
				label.create(p.getEtiqueta("saldoDisponible").valor, menuSaldos.ActualDimentions.x * 0.45f);
				label.FontSize = 0.08f;
				label.AligmentMode = CCText.AlignmentMode.Left;
				label.FontColor = MyColors.blue;
				titulo.AddChildren(label);

				CybenoWhiteTextBox monto = Instantiate<CybenoWhiteTextBox>();
				monto.create(saldoTotal, menuSaldos.ActualDimentions.x * 0.45f);
				monto.AligmentMode = CCText.AlignmentMode.Left;
				monto.FontColor = MyColors.barGray;
				monto.FontSize = 0.08f;
				titulo.AddChildren(monto);
				titulo.MarginProperty.Bottom = 0.13f;
				titulo.MarginProperty.Top = 0.24f;
				menuSaldos.Add(titulo);

				EmptySpace linea = Instantiate<EmptySpace>();
				linea.ActualDimentions = new Vector3(menuSaldos.ActualDimentions.x, 0.005f, 0.08f);
				linea.setBackground(Helpers.RGBColor(233f, 233f, 231f), "Mobile/Particles/Alpha Blended");
				linea.MarginProperty.Bottom = 0.10f;
				menuSaldos.Add(linea);

				CybenoBlackTextBox titulos = Instantiate<CybenoBlackTextBox>();
				titulos.create(p.getEtiqueta("labelDetalleSaldo").valor, menuSaldos.ActualDimentions.x * 0.9f);
				titulos.MarginProperty.Bottom = 0.06f;
				titulos.FontSize = 0.10f;
				titulos.FontColor = MyColors.blue;
				menuSaldos.Add(titulos);

				// A bolsa counts only if its codBolsa is non-blank after trimming. Note that the
				// rendering loop below checks different fields, so a bolsa can pass here yet draw
				// nothing.
				bool tieneBolsas = false;
				if (saldoPrepagoRoot != null && saldoPrepagoRoot.bolsas != null)
				{
					foreach (Bolsa bolsa in saldoPrepagoRoot.bolsas)
					{
						if (bolsa.codBolsa != null && bolsa.codBolsa.Trim().Length > 0)
						{
							tieneBolsas = true;
							break;
						}
					}
				}

				VerticalStack wrapper = Instantiate<VerticalStack>();

				if (tieneBolsas == false)
				{
					CybenoBlackBoldTextBox boldLabel = Instantiate<CybenoBlackBoldTextBox>();
					boldLabel.create(p.getEtiqueta("noBolsas").valor, menuSaldos.ActualDimentions.x * 0.9f);
					boldLabel.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
					boldLabel.FontColor = MyColors.grayText;
					wrapper.AddChildren(boldLabel);
				}
				else
				{
					foreach (Bolsa bolsa in saldoPrepagoRoot.bolsas)
					{
						// Each bolsa is drawn only when description, balance and expiry date are
						// all non-blank after trimming. If every bolsa fails this test, the
						// wrapper stays empty and no noBolsas notice is shown either.
						if (bolsa.descBolsa != null && bolsa.descBolsa.Trim().Length > 0 && bolsa.saldo != null && bolsa.saldo.Trim().Length > 0 && bolsa.fecVencimiento != null && bolsa.fecVencimiento.Trim().Length > 0)
						{
							StaticGrid grid = Instantiate<StaticGrid>();
							// The first index of addChildren picks the column (0 for captions, 1
							// for values) and the second picks the row (0 for description, 1 for
							// balance, 2 for expiry).
							grid.create(2, 3);

							CybenoBlackTextBox labelText = Instantiate<CybenoBlackTextBox>();
							labelText.create(p.getEtiqueta("descripcionBolsa").valor, menuSaldos.ActualDimentions.x * 0.45f);
							labelText.AligmentMode = CCText.AlignmentMode.Left;
							labelText.FontColor = MyColors.blue;
							labelText.FontSize = 0.065f;
							// Width and height grow to the rendered text size if that is larger
							// than the requested 45% of panel width. Depth is fixed at 0.1 for all
							// six cells.
							labelText.ActualDimentions = new Vector3(Mathf.Max(labelText.ActualDimentions.x, labelText.ccTextYellowDimentions.x), Mathf.Max(labelText.ActualDimentions.y, labelText.ccTextYellowDimentions.y), 0.1f);
							grid.addChildren(0, 0, labelText);

							CybenoBlackTextBox valor = Instantiate<CybenoBlackTextBox>();
							valor.create(bolsa.descBolsa, menuSaldos.ActualDimentions.x * 0.45f);
							valor.AligmentMode = CCText.AlignmentMode.Left;
							valor.FontColor = MyColors.barGray;
							valor.FontSize = 0.065f;
							valor.ActualDimentions = new Vector3(Mathf.Max(valor.ActualDimentions.x, valor.ccTextYellowDimentions.x), Mathf.Max(valor.ActualDimentions.y, valor.ccTextYellowDimentions.y), 0.1f);
							grid.addChildren(1, 0, valor);

							labelText = Instantiate<CybenoBlackTextBox>();
							labelText.create(p.getEtiqueta("saldoBolsa").valor, menuSaldos.ActualDimentions.x * 0.45f);
							labelText.AligmentMode = CCText.AlignmentMode.Left;
							labelText.FontColor = MyColors.blue;
							labelText.FontSize = 0.065f;
							labelText.ActualDimentions = new Vector3(Mathf.Max(labelText.ActualDimentions.x, labelText.ccTextYellowDimentions.x), Mathf.Max(labelText.ActualDimentions.y, labelText.ccTextYellowDimentions.y), 0.1f);
							grid.addChildren(0, 1, labelText);

							valor = Instantiate<CybenoBlackTextBox>();
							valor.create(bolsa.saldo, menuSaldos.ActualDimentions.x * 0.45f);
							valor.AligmentMode = CCText.AlignmentMode.Left;
							valor.FontColor = MyColors.barGray;
							valor.FontSize = 0.065f;
							valor.ActualDimentions = new Vector3(Mathf.Max(valor.ActualDimentions.x, valor.ccTextYellowDimentions.x), Mathf.Max(valor.ActualDimentions.y, valor.ccTextYellowDimentions.y), 0.1f);
							grid.addChildren(1, 1, valor);

							labelText = Instantiate<CybenoBlackTextBox>();
							labelText.create(p.getEtiqueta("vencimientoBolsa").valor, menuSaldos.ActualDimentions.x * 0.45f);
							labelText.AligmentMode = CCText.AlignmentMode.Left;
							labelText.FontColor = MyColors.blue;
							labelText.FontSize = 0.065f;
							labelText.ActualDimentions = new Vector3(Mathf.Max(labelText.ActualDimentions.x, labelText.ccTextYellowDimentions.x), Mathf.Max(labelText.ActualDimentions.y, labelText.ccTextYellowDimentions.y), 0.1f);
							grid.addChildren(0, 2, labelText);

							valor = Instantiate<CybenoBlackTextBox>();
							valor.create(bolsa.fecVencimiento, menuSaldos.ActualDimentions.x * 0.45f);
							valor.AligmentMode = CCText.AlignmentMode.Left;
							valor.FontColor = MyColors.barGray;
							valor.FontSize = 0.065f;
							valor.ActualDimentions = new Vector3(Mathf.Max(valor.ActualDimentions.x, valor.ccTextYellowDimentions.x), Mathf.Max(valor.ActualDimentions.y, valor.ccTextYellowDimentions.y), 0.1f);
							grid.addChildren(1, 2, valor);

							wrapper.AddChildren(grid);

							linea = Instantiate<EmptySpace>();
							linea.ActualDimentions = new Vector3(menuSaldos.ActualDimentions.x, 0.005f, 0.08f);
							linea.setBackground(Helpers.RGBColor(233f, 233f, 231f), "Mobile/Particles/Alpha Blended");
							linea.MarginProperty.Bottom = 0.03f;
							linea.MarginProperty.Top = 0.03f;
							wrapper.AddChildren(linea);
						}
					}
				}

				// The wrapper takes the full panel width with a fixed height of 0.3, whatever
				// number of grids it holds. Its depth is kept.
				wrapper.ActualDimentions = new Vector3(menuSaldos.ActualDimentions.x, 0.3f, wrapper.ActualDimentions.z);
				menuSaldos.Add(wrapper);
			}

			//--Menu Botones--//
			HorizontalStack contendorBotones = Instantiate<HorizontalStack>();
			MyColorButton button = null;
			MyColorButton buttonC = null;

			// These three labels exist only to find a common sizing text for the buttons. They are
			// not the labels that end up shown on the buttons.
			List<EtiquetasModel> ets = new List<EtiquetasModel>()
				{
					new EtiquetasModel(CodPantalla.recargas, "compraSaldo"),
					new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo"),
					new EtiquetasModel(CodPantalla.compraPaquetes, "titulo")
				};
			string maxStrValue = string.Empty;
			// Max over strings uses the default string comparer, so it returns the label that
			// sorts last, which is not necessarily the longest one. Both buttons are created with
			// this same text so they start at the same size, and setText then swaps in the real
			// caption.
			maxStrValue = ets.Max(x => x.valor);

			//Compra saldo
			EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
			// Each button or entry needs two things: a non-blank label for its screen code and a
			// permission on the given key. The key here matches the label key, while the package
			// button below checks the "paquetes" key instead of its label key.
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo")) {
				button = Instantiate<MyColorButton>();
				button.create(maxStrValue, MyColorButton.ButtonColor.Green, menuSaldos.ActualDimentions.x * 0.28f);
				// Narrows the inner text box to 95% of the button width so the real caption wraps
				// inside the button instead of overflowing it.
				button.GetComponentInChildren<TextBox>().ActualDimentions = new Vector3(button.ActualDimentions.x * 0.95f, 0f, 0f);
				button.setText(etiqueta.valor);
				button.menuPlaceHolder = etiqueta;
				// The handler reads the target back from sender.menuPlaceHolder, which is why the
				// label model is stored on the button just above. The package button does not
				// store one, so its handler builds a fresh model instead.
				button.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					((EtiquetasModel)sender.menuPlaceHolder).GoToPage();
				};
				// Uniform margin of 2% of panel width on every side, matching the package button
				// so the two sit evenly in the row.
				button.MarginProperty = new MyGameObject.Margin(menuSaldos.ActualDimentions.x * 0.02f);
				contendorBotones.AddChildren(button);
			}

			etiqueta = new EtiquetasModel(CodPantalla.paquetes, "botonCompra");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("paquetes")) {
				buttonC = Instantiate<MyColorButton>();
				buttonC.create(maxStrValue, MyColorButton.ButtonColor.Green, menuSaldos.ActualDimentions.x * 0.28f);
				buttonC.GetComponentInChildren<TextBox>().ActualDimentions = new Vector3(buttonC.ActualDimentions.x * 0.95f, 0f, 0f);
				buttonC.setText(etiqueta.valor);
				buttonC.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					new EtiquetasModel(CodPantalla.paquetes, "botonCompra").GoToPage();
				};
				buttonC.MarginProperty = new MyGameObject.Margin(menuSaldos.ActualDimentions.x * 0.02f);
				contendorBotones.AddChildren(buttonC);
			}

			contendorBotones.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
			contendorBotones.MarginProperty.Bottom = Margins.MARGIN_TOP_FORMS;

			menuSaldos.Add(contendorBotones);
			SubMenuItem botonSubmenu;
			//Débidos automáticos
			etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "debitoautomatico");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("debitoautomatico")) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					// Unlike the other entries, this one navigates through the page's own
					// irMisFormasPago method rather than through GoToPage on the label.
					irMisFormasPago();
				};
				menuSaldos.Add(botonSubmenu);
			}
			//Pasa Saldo
			etiqueta = new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonPasaSaldo")) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					new EtiquetasModel(CodPantalla.saldoPrepago, "botonPasaSaldo").GoToPage();
				};
				menuSaldos.Add(botonSubmenu);
			}

			//RecargasSOS
			etiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "recargaSOS");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("recargaSOS")) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					new EtiquetasModel(CodPantalla.subMenuPage, "recargaSOS").GoToPage();
				};
				menuSaldos.Add(botonSubmenu);
			}

			//Smart Control
			etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "smartControl");
			// This entry has two extra conditions: the session country code must equal 503 and
			// balance portability must be enabled for the session.
			if (etiqueta.valor.Trim().Length > 0 && Session.codPais == 503 && PermisosEmpresas.tienePermisoEtiqueta("smartControl") && Session.aplicaPortabilidadSaldos) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					new EtiquetasModel(CodPantalla.menuPrincipal, "smartControl").GoToPage();
				};
				menuSaldos.Add(botonSubmenu);
			}

			//Recargas Recurrentes
			etiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "recargasRecurrentes");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("recargasRecurrentes")) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					// The request body is filled from session values when the entry is tapped, not
					// when the menu is drawn, so it reflects the session at tap time.
					RequestConsultarTarjetasAfiliadas.PostRootObject reqRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject();

					reqRootObject.canal = "ELREVAN";
                    reqRootObject.codArea = Session.codPais.ToString();
					reqRootObject.correoElectronico = Session.email;
					reqRootObject.numTelefono = Session.telefono;
					reqRootObject.token = Session.token;
					reqRootObject.version = Session.versionApps;

					// Country code 507 queries the affiliated-cards endpoint and passes its raw
					// root object to OpcionesSuscripcion. Every other country uses the PGP
					// endpoint and converts its cards into TarjetaTokenizadaModel items first.
					if (Session.codPais == 507)
					{
						RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
						// The variable is declared before it is assigned so that the completion
						// lambda can capture it and read rootObject once the response has been
						// stored. The last argument is the loading message taken from the
						// payment-forms screen labels.
						tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
						{
							OpcionesSuscripcion opcionesSuscripcion = Instantiate<OpcionesSuscripcion>();
							// The "as" cast yields null if rootObject holds a different type, and
							// that null is then passed straight into create.
							opcionesSuscripcion.create(false, null, tarjetasRegistradasRequest.rootObject as RequestConsultarTarjetasAfiliadas.RootObject);
							Navigation.navigateForwardTo(opcionesSuscripcion);

						}, JsonMapper.ToJson(reqRootObject), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
					}
					else
					{
						
						RequestConsultarTarjetasAfiliadasPGP requestTarjetasPGP = null;
						requestTarjetasPGP = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), new Action(() =>
						{
							RequestConsultarTarjetasAfiliadasPGP.RootObject rootObject = requestTarjetasPGP.rootObject as RequestConsultarTarjetasAfiliadasPGP.RootObject;
							List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();

							// A null or empty card list still opens OpcionesSuscripcion, just with
							// an empty list.
							if (rootObject.tarjetaRegistrada != null && rootObject.tarjetaRegistrada.Count > 0)
							{
								// Cards whose estado is null are dropped. For example, three
								// returned cards with one null estado produce two models.
								foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in rootObject.tarjetaRegistrada.Where(x => x.estado != null))
								{
									TarjetaTokenizadaModel tarjetaTokenizada = new TarjetaTokenizadaModel()
									{
										estado = tarjeta.estado,
										mascara = tarjeta.destoken,
										numeroTarjeta = tarjeta.num_tarjeta,
										tcppusuariotokenid = tarjeta.tcppusuariotokenid,
										tipoTarjeta = tarjeta.emisor,
										token = tarjeta.token
									};
									tarjetasTokenizadas.Add(tarjetaTokenizada);
								}
							}

							OpcionesSuscripcion opcionesSuscripcion = Instantiate<OpcionesSuscripcion>();
							opcionesSuscripcion.create(tarjetasTokenizadas, false);
							Navigation.navigateForwardTo(opcionesSuscripcion);

						}), JsonMapper.ToJson(reqRootObject), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);

					}
				};
				menuSaldos.Add(botonSubmenu);
			}


			//Ultimas recargas
			etiqueta = new EtiquetasModel(CodPantalla.recargas, "ultimasRecargas");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("ultimasRecargas")) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					new EtiquetasModel(CodPantalla.recargas, "ultimasRecargas").GoToPage();
				};
				menuSaldos.Add(botonSubmenu);
			}

			//Últimas Llamadas
			etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "ultimasLlamadas");
			if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("ultimasLlamadas")) {
				botonSubmenu = Instantiate<SubMenuItem>();
				botonSubmenu.create(etiqueta.valor);
				botonSubmenu.menuPlaceHolder = etiqueta;
				botonSubmenu.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					new EtiquetasModel(CodPantalla.menuPrincipal, "ultimasLlamadas").GoToPage();
				};
				menuSaldos.Add(botonSubmenu);
			}

			// Recentring and refreshing happen only after every child has been added, so the
			// layout covers the final set of items.
			menuSaldos.correctCenter(false);
			menuSaldos.refresh();
			// Clearing the flag here lets the next queued call of this coroutine get past its wait
			// loop.
			saldosActivo = false;
			yield return true;
		}
	}
}
