/*
 * Builds the main dashboard page in one pass and starts the background loads that fill it. The
 * page has a header row, a row of tabs, a set of menu panels and a footer; which of these exist
 * depends on Session values such as esCybenoTv, codEquipo and tipoClienteDTH. The header row holds
 * an optional chat link and a refresh area. The tabs are consumption, plus account, invoices and
 * balances or operations. There is one Menu panel per tab, and the footer appears only for clients
 * whose tipoClienteDTH is not "PREPAGO". Tap handlers, request callbacks and update coroutines all
 * share the page fields: the root objects, the tab and menu references, the footer widgets,
 * selectedTab, isUpdate and updateLabel. Widgets are created before the handlers and requests that
 * use them. Every panel except consumption is hidden at the end, and a tab requested by
 * PopupNotificaciones may then be opened.
 */
using Gui3D.Base;
using Gui3D.Controls;
using LitJson;
using Scripts.Controls;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Scripts.Pages
{
    public partial class MenuPrincipalMain : MyPage
    {
        /// <summary>
        /// Runs top to bottom: page title, header row, tab row, menu panels, footer, then the first
        /// data requests and the final tab selection. Later steps read the fields assigned by
        /// earlier ones: the menu heights depend on the header, tab and footer sizes, and the tap
        /// handlers test facturasTab, saldosTab and cuentaTab for null. Reordering the steps can
        /// leave those values unset when they are read.
        /// </summary>
        public override void AwakeContent()
        {
            // The page title is the "titulo" label of the menuPrincipal screen, passed to init
            // before any child widget is created.
            init(new PantallaModel(CodPantalla.menuPrincipal).getEtiqueta("titulo").valor);
         
            
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();
   
            VerticalStack root = MyGameObject.Instantiate<VerticalStack>();

            // Timestamps in updateLabel are formatted with this culture. It starts as the
            // invariant culture and is replaced by the Spanish specific culture when
            // CreateSpecificCulture succeeds. If that call throws, the empty catch keeps the
            // invariant value.
            culture = CultureInfo.InvariantCulture;
            try
            {
                culture = CultureInfo.CreateSpecificCulture("es");
            }
            catch (Exception)
            { }


            // The root stack takes the page's full size. Tabs and headers use 95% of its width: a
            // root 2.0 wide gives menuWidth 1.9.
            root.ActualDimentions = this.ActualDimentions;
			root.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

			CybenoBlackTextBox titleConsumos;
			float menuWidth = root.ActualDimentions.x * 0.95f;

			HorizontalStack updateContainer = MyGameObject.Instantiate<HorizontalStack>();
			// The footer fields are reset to null on every build. Later code tests them
			// (consumosFooter != null, desFooter1 != null), and those tests must reflect only what
			// this build created.
			consumosFooter = null;
			VerticalStack vstackFooter = null;

			footerDescription1 = null;
			desFooter1 = null;
			txtFooter1 = null;
			MyColorButton pagoFacturaBtn = null;

			txtFooter2 = null;
			desFooter2 = null;
			footerDescription2 = null;

			// The footer is skipped only when tipoClienteDTH is exactly "PREPAGO". Equals is
			// called on the session value, so that value must be non-null here.
			showFooter = !Session.tipoClienteDTH.Equals("PREPAGO");

			if (showFooter)
			{
				consumosFooter = MyGameObject.Instantiate<HorizontalStack>();
				vstackFooter = MyGameObject.Instantiate<VerticalStack>();
				footerDescription1 = MyGameObject.Instantiate<HorizontalStack>();
				desFooter1 = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
				txtFooter1 = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
				pagoFacturaBtn = null;

				// The footer spans the full screen world width and is 0.24 high. Its left column
				// takes 60% of that width, and each description row is 0.12 high, so two rows fill
				// the column exactly.
				consumosFooter.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x, 0.24f);
				vstackFooter.ActualDimentions = new Vector3(consumosFooter.ActualDimentions.x * 0.6f, consumosFooter.ActualDimentions.y);
				footerDescription1.ActualDimentions = new Vector3(vstackFooter.ActualDimentions.x, 0.12f);
				footerDescription1.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
				footerDescription1.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

				consumosFooter.AddChildren(vstackFooter);
				vstackFooter.AddChildren(footerDescription1);
				footerDescription1.AddChildren(txtFooter1);
				footerDescription1.AddChildren(desFooter1);

				// A second footer row is added only when the "vencimientoFooter" label has text
				// and codEquipo is not 3. That row starts hidden, and desFooter2 is created with
				// fixed initial text.
				string fechaVencimiento = new EtiquetasModel(CodPantalla.menuPrincipal, "vencimientoFooter").valor.Trim();
				if (fechaVencimiento.Length > 0 && Session.codEquipo != 3)
				{
					footerDescription2 = MyGameObject.Instantiate<HorizontalStack>();
					txtFooter2 = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
					txtFooter2.MarginProperty.Right = 0.02f;
					txtFooter2.FontColor = MyColors.grayInput;
					txtFooter2.create(fechaVencimiento, 0.065f);

					footerDescription2.AddChildren(txtFooter2);
					footerDescription2.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
					footerDescription2.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
					footerDescription2.ActualDimentions = new Vector3(vstackFooter.ActualDimentions.x, 0.12f);

					desFooter2 = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
					desFooter2.create("00/00/0000", 0.065f);
					desFooter2.FontColor = Helpers.RGBColor(145, 77, 147);
					desFooter2.ActualDimentions = new Vector3(footerDescription2.ActualDimentions.x * 0.4f, footerDescription2.ActualDimentions.y);

					footerDescription2.AddChildren(desFooter2);
					vstackFooter.AddChildren(footerDescription2);
					footerDescription2.Hidden = true;
				}
				else
				{
					// With only one description row, that row is aligned to the bottom of the
					// column instead of the center.
					footerDescription1.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;
				}

                consumosFooter.setBackground(Helpers.RGBColor(233, 235, 229));
				// Both widgets of the first row start hidden. The label text is assigned by one of
				// the branches below, which depend on the client type.
				desFooter1.Hidden = true;
				txtFooter1.Hidden = true;

				txtFooter1.create("  ", 0.065f);
				txtFooter1.FontColor = MyColors.grayInput;
				txtFooter1.MarginProperty.Right = 0.02f;

				desFooter1.create("0.00", 0.065f);
                desFooter1.FontColor = Helpers.RGBColor(145, 77, 147);
				// The value box takes half the row width; the label text uses the rest.
				desFooter1.ActualDimentions = new Vector3(footerDescription1.ActualDimentions.x * 0.5f, footerDescription1.ActualDimentions.y);

				//POSTPAGO
				if (Session.esCybenoTv == esCybenoTvState.loginDTH && "PREPAGADO".Equals(Session.tipoClienteDTH))
				{
					// DTH "PREPAGADO" clients see the next-invoice label. A payment-methods button
					// is added only when its own label is non-empty, and tapping it navigates to
					// that label's page.
					string labelPadding = new EtiquetasModel(CodPantalla.menuPrincipal, "proximaFacturaFooter").valor.Trim();
					txtFooter1.Text = labelPadding;

					string labelBtnPagoFactura = new EtiquetasModel(CodPantalla.menuPrincipal, "botonMisFormasDePago").valor.Trim();
					if (labelBtnPagoFactura.Length > 0)
					{
						pagoFacturaBtn = MyGameObject.Instantiate<MyColorButton>();
						pagoFacturaBtn.create(labelBtnPagoFactura, MyColorButton.ButtonColor.Blue, 0.44f);
						pagoFacturaBtn.createColiderBackground();
						pagoFacturaBtn.TapEvent += delegate (MyGameObject sender, EventArgs e)
						{
							new EtiquetasModel(CodPantalla.menuPrincipal, "botonMisFormasDePago").GoToPage();
						};

						consumosFooter.AddChildren(pagoFacturaBtn);
					}
				}
				else if (Session.esCybenoTv == esCybenoTvState.loginDTH && "HIBRIDO".Equals(Session.tipoClienteDTH) || Session.codEquipo == 10 || Session.codEquipo == 2)
				{
					// The invoice button needs both a non-empty due-date label and the
					// "pagoFactura" permission. Without them, the else clears desFooter1,
					// txtFooter2 and desFooter2, so the balance callbacks that test desFooter1 for
					// null skip the footer.
					if (fechaVencimiento.Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
					{
						string labelPadding = new EtiquetasModel(CodPantalla.menuPrincipal, "proximaFacturaFooter").valor.Trim();
						txtFooter1.Text = labelPadding;

						string labelBtnPagoFactura = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura").valor.Trim();
						if (labelBtnPagoFactura.Length > 0)
						{
							pagoFacturaBtn = MyGameObject.Instantiate<MyColorButton>();
							pagoFacturaBtn.create(labelBtnPagoFactura, MyColorButton.ButtonColor.Blue, 0.44f);
							pagoFacturaBtn.createColiderBackground();
							pagoFacturaBtn.TapEvent += delegate (MyGameObject sender, EventArgs e)
							{
								new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura").GoToPage();
							};

							consumosFooter.AddChildren(pagoFacturaBtn);
						}
					}
					else
					{
						desFooter1 = null;
						txtFooter2 = null;
						desFooter2 = null;
					}
				}
				//PREPAGO
				else if (fechaVencimiento.Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
				{
					// In the remaining case, which needs the due-date label and the "compraSaldo"
					// permission, the footer shows a balance label. The top-up button is created
					// even when its label text is empty.
					string labelPadding = new EtiquetasModel(CodPantalla.menuPrincipal, "saldoFooter").valor.Trim();
					txtFooter1.Text = labelPadding;

					string labelBtnRecargar = new EtiquetasModel(CodPantalla.recargas, "compraSaldo").valor.Trim();
					pagoFacturaBtn = MyGameObject.Instantiate<MyColorButton>();
					pagoFacturaBtn.create(labelBtnRecargar, MyColorButton.ButtonColor.Blue, 0.44f);
					pagoFacturaBtn.createColiderBackground();
					pagoFacturaBtn.TapEvent += delegate (MyGameObject sender, EventArgs e)
					{
						// When the "tarjetasSinRegistro" label on the compraSaldo screen has text,
						// the account-creation question is skipped and the tap goes straight to
						// the top-up page.
						bool hasNoCybenoClick = new EtiquetasModel(CodPantalla.compraSaldo, "tarjetasSinRegistro").valor.Trim().Length > 0;
						// The account-creation prompt is shown only to users with no ELREVAN
						// account in an MC session. Answering no leaves the user on the dashboard.
						if (Session.tieneCuentaEnELREVAN == false && Session.SesionConMC && !hasNoCybenoClick)
						{
							// The question text comes from the navigation bar screen's
							// "necesitaCrearCuenta" label. Only a yes answer opens
							// RegistroUsuario, pre-filled with Session.telefono.
							MyMessageBox messageBox = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
							messageBox.Callback += delegate (bool response)
							{
								if (response)
								{
									RegistroUsuario myPage = MyGameObject.Instantiate<RegistroUsuario>();
									myPage.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
									Navigation.navigateForwardTo(myPage, Navigation.Effect.HorizontalSlide);
								}
							};
						}
						else
						{
							new EtiquetasModel(CodPantalla.recargas, "compraSaldo").GoToPage();
						}
					};

					consumosFooter.AddChildren(pagoFacturaBtn);
				}

				// Without a button, the text column gets a 0.44 right margin, the same value
				// passed to the button's create call, so the column keeps its position in either
				// case.
				if (pagoFacturaBtn == null)
				{
					vstackFooter.MarginProperty.Right = 0.44f;
				}
			}

			EtiquetasModel soporteChat = new EtiquetasModel(CodPantalla.menuPrincipal, "soporteChat");
			HorizontalStack chatHStack = null;
			// The chat link needs a label marked active "SI", non-empty text and the "soporteChat"
			// permission. If any of these is missing, chatHStack stays null and the header gets
			// the full width.
			if (soporteChat != null && soporteChat.activo != null && soporteChat.activo.Equals("SI") && soporteChat.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("soporteChat"))
			{
				chatHStack = MyGameObject.Instantiate<HorizontalStack>();

				EmptySpace es = MyGameObject.Instantiate<EmptySpace>();
				// The icon is 0.08 by 0.0571, scaled by 1.12 to about 0.0896 by 0.064.
				es.ActualDimentions = new Vector3(0.08f, 0.0571f) * 1.12f;
				es.setBackground("Textures/ElrevanTextures/Icons/chatEnLineaIcon");
				es.MarginProperty.Left = 0.027f;

				CybenoWhiteFormLabel mtbIcon = MyGameObject.Instantiate<CybenoWhiteFormLabel>();
				mtbIcon.create(soporteChat.valor.Trim(), 0.06f);
				mtbIcon.MarginProperty.Left = 0.015f;
				mtbIcon.FontSize = 0.064f;
				mtbIcon.AligmentMode = CCText.AlignmentMode.Left;
				mtbIcon.FontColor = MyColors.blueInput;

				// Children are added label first, then icon, so the text sits left of the icon.
				chatHStack.AddChildren(mtbIcon);
				chatHStack.AddChildren(es);

				chatHStack.createColiderBackground();
				// A tap opens the chat and then sends a log request with no callback, so its
				// result is not used here.
				chatHStack.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					openChat();
					new RequestIngresoEnvioChat(Urls.getUrlRegistroLogChat(), null);
				};
				updateContainer.AddChildren(chatHStack);
			}

			HorizontalStack updateHeaderContainer = MyGameObject.Instantiate<HorizontalStack>();

			updateHeaderContainer.MarginProperty.Top = 0.042f;
			updateHeaderContainer.MarginProperty.Bottom = 0.082f;
			updateHeaderContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;

			// The refresh icon and the timestamp label share one right-aligned row, and the whole
			// row is the tap target.
			EmptySpace updateIcon = MyGameObject.Instantiate<EmptySpace>();
			updateIcon.ActualDimentions = Vector3.one * 0.08f;
			updateIcon.setBackground("Textures/reload_icon");
			updateHeaderContainer.AddChildren(updateIcon);

			updateLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
			updateLabel.create(" ", 0.42f, 0.04f);
			updateLabel.FontSize = 0.056f;
			updateLabel.FontColor = MyColors.grayInput;
			updateHeaderContainer.AddChildren(updateLabel);

			// The refresh row's width is what is left of menuWidth after the chat link. Example:
			// menuWidth 1.9 with a chat row 0.5 wide gives 1.4; with no chat link it gets the full
			// 1.9.
			updateHeaderContainer.ActualDimentions = new Vector3(menuWidth - (chatHStack == null ? 0 : chatHStack.ActualDimentions.x), updateHeaderContainer.ActualDimentions.y, updateHeaderContainer.ActualDimentions.z);
			updateHeaderContainer.createColiderBackground();
			// When isUpdate is set, a tap reloads every source that applies to this session and
			// then clears isUpdate. Otherwise only the selected tab is reloaded. Every tap ends by
			// restarting the offer-notification coroutine.
			updateHeaderContainer.TapEvent += delegate (MyGameObject sender, EventArgs e)
			{
				//Mis consumos
				if (isUpdate)
				{
					if (Session.esCybenoTv != esCybenoTvState.loginDTH)
					{
						// The root object is cleared before the coroutine starts, so
						// updateConsumos(true) runs with no previous data. In the DTH case the
						// request callback later stores the new response and calls the update with
						// false.
						misConsumosRootObject = null;
						Coroutiner.StartCoroutine(updateConsumos(true));
						actualizarConsumosFooter();
					}
					else
					{
						misSuscripcionesRootObject = null;
						Coroutiner.StartCoroutine(updateConsumosDTH(true));

						// The request variable is declared as null first because the callback
						// lambda reads request.rootObject. C# requires a captured local to be
						// definitely assigned before the lambda is created.
						RequestMisConsumosDTHBackground request = null;
						request = new RequestMisConsumosDTHBackground(Urls.getUrlConsumosDTH(), delegate ()
						{
							misSuscripcionesRootObject = request.rootObject as RequestMisConsumosDTHBackground.RootObject;
							Coroutiner.StartCoroutine(updateConsumosDTH(false));
						}, null, true);
					}

					//al apretar el boton refrescar ahora actualizo los consumos y la cuenta de forma Dura si es DTH
					//Siempre pedire al back la info de esa información sin pasar por cache
					if (Session.esCybenoTv == esCybenoTvState.loginDTH)
					{
						// DTH account data is requested again on every full refresh, and the
						// callback redraws the account panel with updateCuenta(false).
						RequestObtenerInfoClienteBackgroundDTH rq1 = null;
						rq1 = new RequestObtenerInfoClienteBackgroundDTH(Urls.getUrlInfoClienteDTH(), delegate ()
						{
							cuentaRoot = rq1.rootObject as RequestObtenerInfoClienteBackgroundDTH.RootObject;
							Coroutiner.StartCoroutine(updateCuenta(false));

						});
					}

                    //PREPAGADO HiBRIDO 
                    if (Session.codEquipo == 2 || Session.codEquipo == 10)
                    {
                        // Postpaid-prepaid clients outside the TV login use the prepaid-invoice
                        // source; everyone else reaching this block uses the plain postpaid
                        // source. Both callbacks return early when menuFacturas is null.
                        if (Session.esPostpagoPrepagado && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
                        {
                            saldoPostpagoPrepagadoRootObject = null;
                            Coroutiner.StartCoroutine(updateSaldoPostpagoPrepagado(true));

                            RequestSaldoPostpagoPrepagadoBackground request = null;
                            request = new RequestSaldoPostpagoPrepagadoBackground(Urls.getUrlSaldoPostpagoPrepagado(), delegate ()
                            {
                                if (menuFacturas == null) return;
                                saldoPostpagoPrepagadoRootObject = (RequestSaldoPostpagoPrepagado.RootObject)request.rootObject;
                                actualizarFacturaPrepagadaFooter(saldoPostpagoPrepagadoRootObject);
                                Coroutiner.StartCoroutine(updateSaldoPostpagoPrepagado(false));
                            });
                        }
                        else
                        {

                            saldoPostpagoRoot = null;
                            Coroutiner.StartCoroutine(updateSaldoPostpago(true));
                            RequestSaldoPostpagoBackground request = null;
                            request = new RequestSaldoPostpagoBackground(Urls.getUrlSaldoPostpagoSinCache(), delegate ()
                            {
                                if (menuFacturas == null) return;
                                saldoPostpagoRoot = request.rootObject as RequestSaldoPostpago.RootObject;
                                // After the footer is rewritten from the new invoice data, it is
                                // re-centered so its children take their new sizes.
                                actualizarFacturaFooter(saldoPostpagoRoot);
                                if (consumosFooter != null)
                                    consumosFooter.correctCenter(false);
                                Coroutiner.StartCoroutine(updateSaldoPostpago(false));
                            });
                        }
                    }

                    if (Session.codEquipo == 3 || Session.codEquipo == 10)
					{
						saldoPrepagoRoot = null;
						Coroutiner.StartCoroutine(updateSaldoPrepago(true, false));

						RequestSaldoPrepagoBackground request = null;
						request = new RequestSaldoPrepagoBackground(Urls.getUrlSaldoPrepagoSinCache(), delegate ()
						{
							if (menuSaldos == null) return;
							saldoPrepagoRoot = (RequestSaldoPrepago.RootObject)request.rootObject;
							// The result is handled in three ways. A codResultado that parses to 0
							// or more is treated as success: the footer balance is written only
							// for codEquipo 3 with an existing desFooter1, and the update runs
							// with (false, false). A negative code, as in "-1", runs (false,
							// true). An unparseable code, as in "abc", and a missing response,
							// message or code also run (false, true).
							if (saldoPrepagoRoot != null && saldoPrepagoRoot.mensaje != null && saldoPrepagoRoot.mensaje.codResultado != null)
							{
								int codResultado;
								if (int.TryParse(saldoPrepagoRoot.mensaje.codResultado, out codResultado))
								{
									if (codResultado >= 0)
									{
										if (desFooter1 != null && Session.codEquipo == 3 && showFooter)
											actualizarSaldoFooter(saldoPrepagoRoot);
										Coroutiner.StartCoroutine(updateSaldoPrepago(false, false));
									}
									else
									{
										Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
									}
								}
								else
								{
									Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
								}
							}
							else
							{
								Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
							}
						});
					}

					// isUpdate is cleared only after the full refresh, so the next tap reloads
					// only the selected tab.
					isUpdate = false;
				}
				else if (selectedTab == tabs.consumos)
				{
					if (Session.esCybenoTv != esCybenoTvState.loginDTH)
					{
						misConsumosRootObject = null;
						Coroutiner.StartCoroutine(updateConsumos(true));
						actualizarConsumosFooter();
					}
					else
					{
						misSuscripcionesRootObject = null;
						Coroutiner.StartCoroutine(updateConsumosDTH(true));

						RequestMisConsumosDTHBackground request = null;
						request = new RequestMisConsumosDTHBackground(Urls.getUrlConsumosDTH(), delegate ()
						{
							misSuscripcionesRootObject = request.rootObject as RequestMisConsumosDTHBackground.RootObject;
							// "@valor" in the "fechaActualizacion" label is replaced with the
							// current time. Under the invariant culture, 5 March at 15:07 becomes
							// "05.Mar 03:07 PM"; under "es" the month and the AM/PM marker follow
							// Spanish.
							updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
							Coroutiner.StartCoroutine(updateConsumosDTH(false));
						}, null, true);
					}
				}
				else if (selectedTab == tabs.cuenta)
				{
					//al apretar el boton refrescar ahora actualizo los consumos y la cuenta de forma Dura si es DTH
					//Siempre pedire al back la info de esa información sin pasar por cache
					if (Session.esCybenoTv == esCybenoTvState.loginDTH)
					{
						// The account tab refresh only does work for DTH logins, because only they
						// have an account panel.
						RequestObtenerInfoClienteBackgroundDTH rq1 = null;
						rq1 = new RequestObtenerInfoClienteBackgroundDTH(Urls.getUrlInfoClienteDTH(), delegate ()
						{
							cuentaRoot = rq1.rootObject as RequestObtenerInfoClienteBackgroundDTH.RootObject;
							Coroutiner.StartCoroutine(updateCuenta(false));
						});
					}
				}
				else if (selectedTab == tabs.facturas)
				{
                    if (Session.esPostpagoPrepagado && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
                    {
                        saldoPostpagoPrepagadoRootObject = null;
                        Coroutiner.StartCoroutine(updateSaldoPostpagoPrepagado(true));

                        RequestSaldoPostpagoPrepagadoBackground request = null;
                        request = new RequestSaldoPostpagoPrepagadoBackground(Urls.getUrlSaldoPostpagoPrepagado(), delegate ()
                        {
                            if (menuFacturas == null) return;
                            saldoPostpagoPrepagadoRootObject = (RequestSaldoPostpagoPrepagado.RootObject)request.rootObject;
                            actualizarFacturaPrepagadaFooter(saldoPostpagoPrepagadoRootObject);
                            Coroutiner.StartCoroutine(updateSaldoPostpagoPrepagado(false));
                        }); 
                    }
					else
					{
						
						saldoPostpagoRoot = null;
						Coroutiner.StartCoroutine(updateSaldoPostpago(true));

						RequestSaldoPostpagoBackground request = null;
						request = new RequestSaldoPostpagoBackground(Urls.getUrlSaldoPostpagoSinCache(), delegate ()
						{
							if (menuFacturas == null) return;
							saldoPostpagoRoot = request.rootObject as RequestSaldoPostpago.RootObject;
							actualizarFacturaFooter(saldoPostpagoRoot);
							if (consumosFooter != null)
								consumosFooter.correctCenter(false);
							Coroutiner.StartCoroutine(updateSaldoPostpago(false));
						});
					}
				}
				else if (selectedTab == tabs.saldos)
				{
					if (Session.codEquipo == 3 || Session.codEquipo == 10)
					{
						saldoPrepagoRoot = null;
						Coroutiner.StartCoroutine(updateSaldoPrepago(true, false));

						RequestSaldoPrepagoBackground request = null;
						request = new RequestSaldoPrepagoBackground(Urls.getUrlSaldoPrepagoSinCache(), delegate ()
						{
							// This callback does the same three-way result handling as the full
							// refresh. It also stamps updateLabel with the current time whatever
							// the outcome.
							if (menuSaldos == null) return;
							saldoPrepagoRoot = (RequestSaldoPrepago.RootObject)request.rootObject;
							if (saldoPrepagoRoot != null && saldoPrepagoRoot.mensaje != null && saldoPrepagoRoot.mensaje.codResultado != null)
							{
								int codResultado;
								if (int.TryParse(saldoPrepagoRoot.mensaje.codResultado, out codResultado))
								{
									if (codResultado >= 0)
									{
										if (desFooter1 != null && Session.codEquipo == 3 && showFooter)
											actualizarSaldoFooter(saldoPrepagoRoot);
										Coroutiner.StartCoroutine(updateSaldoPrepago(false, false));
									}
									else
									{
										Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
									}
								}
								else
								{
									Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
								}
							}
							else
							{
								Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
							}
							updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
						});
					}
				}

				// Runs for every tap on the refresh row, whichever branch above was taken.
				Coroutiner.StartCoroutine(Bootstrap.actualizarNotificacionOfertas());
			};

			updateContainer.AddChildren(updateHeaderContainer);

			int telefono;
			// If Session.telefono does not parse as an int, TryParse leaves telefono at 0, and the
			// cache lookup uses 0.
			int.TryParse(Session.telefono, out telefono);
			CacheModel cache = CacheModel.getCacheModel(CacheModel.OperationType.Usage, telefono);

			//Mientras llega la info del back pinto la info de cache en caso de que exista para mejorar percepción de tiempo de carga en el nuevo server
			if (cache != null && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
			{
				// While the live data is loading, the cached usage response and its own timestamp
				// are shown. A deserialization error is swallowed, which leaves
				// misConsumosRootObject unchanged.
				updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", cache.time.ToString("dd.MMM hh:mm tt", culture));
				try
				{
					misConsumosRootObject = JsonMapper.ToObject<RequestMisConsumos.RootObject>(cache.response);
				}
				catch (Exception)
				{ }
			}
			else if (Session.esCybenoTv == esCybenoTvState.noCybenoTv)
			{
                // Without a cache entry, the consumption footer is updated at once for non-TV
                // sessions.
                actualizarConsumosFooter();
			}
			else if (Session.esCybenoTv == esCybenoTvState.loginDTH)
			{
				//No toma la nueva fecha hasta que llegue la info nueva!!
				RequestMisConsumosDTHBackground requestConsumosDTH = null;
				// For DTH logins the timestamp changes only when a response arrives. The callback
				// ignores the response if menuConsumos is null or the response has no root object.
				requestConsumosDTH = new RequestMisConsumosDTHBackground(Urls.getUrlConsumosDTH(), delegate ()
				{
					if (menuConsumos == null)
						return;
					if (requestConsumosDTH != null && requestConsumosDTH.rootObject != null)
					{
						misSuscripcionesRootObject = requestConsumosDTH.rootObject as RequestMisConsumosDTHBackground.RootObject;
						updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
						Coroutiner.StartCoroutine(updateConsumosDTH(false));
					}
				}, null, true);
			}

			updateContainer.ActualDimentions = new Vector3(menuWidth, updateContainer.ActualDimentions.y, updateContainer.ActualDimentions.z);
			updateContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

			root.AddChildren(updateContainer);


			HorizontalStack mainMenu = MyGameObject.Instantiate<HorizontalStack>();
			mainMenu.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

			int numTabs = 2;
			// Three tab slots are used for non-TV sessions with codEquipo other than 3, and for
			// DTH clients whose type is not "PREPAGO"; every other case uses two. Each tab title
			// is menuWidth / numTabs wide: 1.9 / 3 is about 0.633.
			if ((Session.esCybenoTv == esCybenoTvState.noCybenoTv && Session.codEquipo != 3) ||
				(Session.esCybenoTv == esCybenoTvState.loginDTH && !Session.tipoClienteDTH.Equals("PREPAGO")))
			{
				numTabs = 3;
			}

			consumosTab = MyGameObject.Instantiate<VerticalStack>();
			titleConsumos = MyGameObject.Instantiate<CybenoBlackTextBox>();
			titleConsumos.create(new EtiquetasModel(CodPantalla.menuPrincipal, "consumosTab").valor, menuWidth / numTabs, 0f);
			titleConsumos.FontSize = 0.08f;
			titleConsumos.FontColor = MyColors.grayInput;
			titleConsumos.AligmentMode = CCText.AlignmentMode.Center;

			consumosTab.AddChildren(titleConsumos);

			EmptySpace lineConsumos = MyGameObject.Instantiate<EmptySpace>();
			lineConsumos.ActualDimentions = new Vector3(consumosTab.ActualDimentions.x, 0.015f);
			lineConsumos.setBackground(MyColors.blueInput, "Mobile/Particles/Alpha Blended");

			// Tab height is the larger of the title's two measured heights plus the 0.015
			// underline.
			consumosTab.ActualDimentions = new Vector3(consumosTab.ActualDimentions.x, Mathf.Max(titleConsumos.ActualDimentions.y,
				titleConsumos.ccTextYellowDimentions.y) + lineConsumos.ActualDimentions.y, consumosTab.ActualDimentions.z);
			consumosTab.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			consumosTab.AddChildren(lineConsumos);
			// menuPlaceHolder holds the underline. The tab handlers show and hide it through this
			// reference to mark the selected tab.
			consumosTab.menuPlaceHolder = lineConsumos;
			consumosTab.createColiderBackground();
			mainMenu.AddChildren(consumosTab);
			// Without the "misConsumos" permission, the consumption tab is still built and added,
			// but hidden.
			if (PermisosEmpresas.tienePermisoEtiqueta("misConsumos") == false)
				consumosTab.Hidden = true;

			if (Session.esCybenoTv == esCybenoTvState.loginDTH)
			{
				cuentaTab = MyGameObject.Instantiate<VerticalStack>();
				titleConsumos = MyGameObject.Instantiate<CybenoBlackTextBox>();
				titleConsumos.create(new EtiquetasModel(CodPantalla.menuPrincipal, "cuentaTab").valor, menuWidth / numTabs, 0f);
				titleConsumos.FontSize = 0.08f;
				titleConsumos.FontColor = MyColors.grayInput;
				titleConsumos.AligmentMode = CCText.AlignmentMode.Center;

				cuentaTab.AddChildren(titleConsumos);

				lineConsumos = MyGameObject.Instantiate<EmptySpace>();
				// Every tab underline is sized from consumosTab's width, not from the tab it
				// belongs to.
				lineConsumos.ActualDimentions = new Vector3(consumosTab.ActualDimentions.x, 0.015f);
				lineConsumos.setBackground(MyColors.blueInput, "Mobile/Particles/Alpha Blended");

				cuentaTab.ActualDimentions = new Vector3(cuentaTab.ActualDimentions.x, Mathf.Max(titleConsumos.ActualDimentions.y,
					titleConsumos.ccTextYellowDimentions.y) + lineConsumos.ActualDimentions.y, cuentaTab.ActualDimentions.z);
				cuentaTab.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
				cuentaTab.AddChildren(lineConsumos);
				cuentaTab.menuPlaceHolder = lineConsumos;
				cuentaTab.createColiderBackground();
				mainMenu.AddChildren(cuentaTab);
			}

            
            // An invoices tab exists for non-TV sessions with codEquipo 10 or 2, and for DTH
            // clients whose type is not "PREPAGO". It is hidden without the "saldoPostpago"
            // permission.
            if ((Session.esCybenoTv == esCybenoTvState.noCybenoTv && (Session.codEquipo == 10 || Session.codEquipo == 2)) ||
                (Session.esCybenoTv == esCybenoTvState.loginDTH && !Session.tipoClienteDTH.Equals("PREPAGO")))
            {
				facturasTab = MyGameObject.Instantiate<VerticalStack>();
				titleConsumos = MyGameObject.Instantiate<CybenoBlackTextBox>();
				titleConsumos.create(new EtiquetasModel(CodPantalla.menuPrincipal, "facturasTab").valor, menuWidth / numTabs, 0f);
				titleConsumos.FontSize = 0.08f;
				titleConsumos.FontColor = MyColors.grayInput;
				titleConsumos.AligmentMode = CCText.AlignmentMode.Center;

				facturasTab.AddChildren(titleConsumos);

				lineConsumos = MyGameObject.Instantiate<EmptySpace>();
				lineConsumos.ActualDimentions = new Vector3(consumosTab.ActualDimentions.x, 0.015f);
				lineConsumos.setBackground(MyColors.blueInput, "Mobile/Particles/Alpha Blended");

				facturasTab.ActualDimentions = new Vector3(facturasTab.ActualDimentions.x, Mathf.Max(titleConsumos.ActualDimentions.y,
					titleConsumos.ccTextYellowDimentions.y) + lineConsumos.ActualDimentions.y, facturasTab.ActualDimentions.z);
				facturasTab.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
				facturasTab.AddChildren(lineConsumos);
				facturasTab.menuPlaceHolder = lineConsumos;
				facturasTab.createColiderBackground();
				mainMenu.AddChildren(facturasTab);
				if (PermisosEmpresas.tienePermisoEtiqueta("saldoPostpago") == false)
					facturasTab.Hidden = true;
			}

			// saldosTab is built here for non-TV sessions with codEquipo 10 or 3, using the
			// "saldosTab" label.
			if (Session.codEquipo == 10 || Session.codEquipo == 3)
			{
                if (Session.esCybenoTv == esCybenoTvState.noCybenoTv)
                {
					saldosTab = MyGameObject.Instantiate<VerticalStack>();
					titleConsumos = MyGameObject.Instantiate<CybenoBlackTextBox>();
					titleConsumos.create(new EtiquetasModel(CodPantalla.menuPrincipal, "saldosTab").valor, menuWidth / numTabs, 0f);
					titleConsumos.FontSize = 0.08f;
					titleConsumos.FontColor = MyColors.grayInput;
					titleConsumos.AligmentMode = CCText.AlignmentMode.Center;

					saldosTab.AddChildren(titleConsumos);

					lineConsumos = MyGameObject.Instantiate<EmptySpace>();
					lineConsumos.ActualDimentions = new Vector3(consumosTab.ActualDimentions.x, 0.015f);
					lineConsumos.setBackground(MyColors.blueInput, "Mobile/Particles/Alpha Blended");

					saldosTab.ActualDimentions = new Vector3(saldosTab.ActualDimentions.x, Mathf.Max(titleConsumos.ActualDimentions.y,
						titleConsumos.ccTextYellowDimentions.y) + lineConsumos.ActualDimentions.y, saldosTab.ActualDimentions.z);
					saldosTab.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
					saldosTab.AddChildren(lineConsumos);
					saldosTab.menuPlaceHolder = lineConsumos;
					saldosTab.createColiderBackground();
					mainMenu.AddChildren(saldosTab);
				}
            }

            // For non-TV sessions with codEquipo 2, the same saldosTab field holds a tab titled by
            // the "operacionesTab" label. That codEquipo value cannot meet the condition above, so
            // at most one of the two blocks runs.
            if (Session.esCybenoTv == esCybenoTvState.noCybenoTv && Session.codEquipo == 2)
            {
                saldosTab = MyGameObject.Instantiate<VerticalStack>();
                titleConsumos = MyGameObject.Instantiate<CybenoBlackTextBox>();
                titleConsumos.create(new EtiquetasModel(CodPantalla.menuPrincipal, "operacionesTab").valor, menuWidth / numTabs, 0f);
                titleConsumos.FontSize = 0.08f;
                titleConsumos.FontColor = MyColors.grayInput;
                titleConsumos.AligmentMode = CCText.AlignmentMode.Center;

                saldosTab.AddChildren(titleConsumos);

                lineConsumos = MyGameObject.Instantiate<EmptySpace>();
                lineConsumos.ActualDimentions = new Vector3(consumosTab.ActualDimentions.x, 0.015f);
                lineConsumos.setBackground(MyColors.blueInput, "Mobile/Particles/Alpha Blended");

                saldosTab.ActualDimentions = new Vector3(saldosTab.ActualDimentions.x, Mathf.Max(titleConsumos.ActualDimentions.y,
                    titleConsumos.ccTextYellowDimentions.y) + lineConsumos.ActualDimentions.y, saldosTab.ActualDimentions.z);
                saldosTab.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                saldosTab.AddChildren(lineConsumos);
                saldosTab.menuPlaceHolder = lineConsumos;
                saldosTab.createColiderBackground();
                mainMenu.AddChildren(saldosTab);
            }

			root.AddChildren(mainMenu);

			HorizontalStack menuContainer = MyGameObject.Instantiate<HorizontalStack>();
			menuContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;

			menuConsumos = MyGameObject.Instantiate<Menu>();
			// The consumption panel gets the root height minus the header, the tab row and, when
			// shown, the footer. Example: root 3.0, header 0.3, tabs 0.2 and footer 0.24 give
			// 2.26. The other panels do not subtract the footer height.
			menuConsumos.ActualDimentions = new Vector3(ActualDimentions.x, root.ActualDimentions.y -
				updateContainer.ActualDimentions.y - mainMenu.ActualDimentions.y - (showFooter ? consumosFooter.ActualDimentions.y : 0), menuConsumos.ActualDimentions.z);

			menuContainer.AddChildren(menuConsumos);

			// Because && binds tighter than ||, an invoices panel exists for codEquipo 10 or 2, or
			// for a DTH client whose type is not "PREPAGO".
			if (Session.codEquipo == 10 || Session.codEquipo == 2 || Session.esCybenoTv == esCybenoTvState.loginDTH &&
				!Session.tipoClienteDTH.Equals("PREPAGO"))
			{
				menuFacturas = MyGameObject.Instantiate<Menu>();
				menuFacturas.ActualDimentions = new Vector3(ActualDimentions.x, root.ActualDimentions.y -
					updateContainer.ActualDimentions.y - mainMenu.ActualDimentions.y, menuConsumos.ActualDimentions.z);

				menuContainer.AddChildren(menuFacturas);
			}

			if (Session.esCybenoTv == esCybenoTvState.loginDTH)
			{
				menuCuenta = MyGameObject.Instantiate<Menu>();
				menuCuenta.ActualDimentions = new Vector3(ActualDimentions.x, root.ActualDimentions.y -
					updateContainer.ActualDimentions.y - mainMenu.ActualDimentions.y, menuConsumos.ActualDimentions.z);

				menuContainer.AddChildren(menuCuenta);
			}


			// Every non-TV session gets a balances panel, whether or not a saldosTab was created
			// for it.
			if (Session.esCybenoTv == esCybenoTvState.noCybenoTv)
			{
				menuSaldos = MyGameObject.Instantiate<Menu>();
				menuSaldos.ActualDimentions = new Vector3(ActualDimentions.x, root.ActualDimentions.y -
					updateContainer.ActualDimentions.y - mainMenu.ActualDimentions.y, menuConsumos.ActualDimentions.z);

				menuContainer.AddChildren(menuSaldos);
			}

			// The container is centered while all panels are visible, and only afterwards are the
			// non-consumption panels hidden.
			menuContainer.correctCenter(false);

			if (menuFacturas != null)
				menuFacturas.Hidden = true;

			if (menuSaldos != null)
				menuSaldos.Hidden = true;

			if (menuCuenta != null)
				menuCuenta.Hidden = true;

			root.AddChildren(menuContainer);

			// Selecting consumption hides every other tab's underline and panel, setting both
			// Hidden and SetActive(false) on each. It then shows its own underline, its panel and
			// the footer when one exists, and re-centers the page.
			consumosTab.TapEvent += delegate (MyGameObject sender, EventArgs e)
			{
				selectedTab = tabs.consumos;
				if (facturasTab != null)
				{
					((MyGameObject)facturasTab.menuPlaceHolder).Hidden = true;
					((Component)(MyGameObject)facturasTab.menuPlaceHolder).gameObject.SetActive(false);
					menuFacturas.Hidden = true;
					((Component)menuFacturas).gameObject.SetActive(false);
				}

				if (saldosTab != null)
				{
					((MyGameObject)saldosTab.menuPlaceHolder).Hidden = true;
					((Component)(MyGameObject)saldosTab.menuPlaceHolder).gameObject.SetActive(false);
					menuSaldos.Hidden = true;
					((Component)menuSaldos).gameObject.SetActive(false);
				}

				if (cuentaTab != null)
				{
					((MyGameObject)cuentaTab.menuPlaceHolder).Hidden = true;
					((Component)(MyGameObject)cuentaTab.menuPlaceHolder).gameObject.SetActive(false);
					menuCuenta.Hidden = true;
					((Component)menuCuenta).gameObject.SetActive(false);
				}

				((MyGameObject)consumosTab.menuPlaceHolder).Hidden = false;
				((Component)(MyGameObject)consumosTab.menuPlaceHolder).gameObject.SetActive(true);
				menuConsumos.Hidden = false;
				((Component)menuConsumos).gameObject.SetActive(true);
				if (showFooter)
				{
					consumosFooter.Hidden = false;
					((Component)consumosFooter).gameObject.SetActive(true);
				}

				correctCenter(false);
			};

			// The invoices and balances taps call facturasTabTapEvent and saldosTabTapEvent, the
			// same methods used at the end of this method to open a tab requested by a
			// notification.
			if (facturasTab != null)
			{
				facturasTab.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					facturasTabTapEvent();
				};
			}
			if (saldosTab != null)
			{
				saldosTab.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					saldosTabTapEvent();
				};
			}
			if (cuentaTab != null)
			{
				cuentaTab.TapEvent += delegate (MyGameObject sender, EventArgs e)
				{
					// The account tab mirrors the consumption handler: it shows its own underline
					// and panel, hides the others, and also hides the footer.
					selectedTab = tabs.cuenta;

					((MyGameObject)cuentaTab.menuPlaceHolder).Hidden = false;
					((Component)(MyGameObject)cuentaTab.menuPlaceHolder).gameObject.SetActive(true);
					menuCuenta.Hidden = false;
					((Component)menuCuenta).gameObject.SetActive(true);

					if (saldosTab != null)
					{
						((MyGameObject)saldosTab.menuPlaceHolder).Hidden = true;
						((Component)(MyGameObject)saldosTab.menuPlaceHolder).gameObject.SetActive(false);
						menuSaldos.Hidden = true;
						((Component)menuSaldos).gameObject.SetActive(false);
					}

					if (facturasTab != null)
					{
						((MyGameObject)facturasTab.menuPlaceHolder).Hidden = true;
						((Component)(MyGameObject)facturasTab.menuPlaceHolder).gameObject.SetActive(false);
						menuFacturas.Hidden = true;
						((Component)menuFacturas).gameObject.SetActive(false);
					}

					((MyGameObject)consumosTab.menuPlaceHolder).Hidden = true;
					((Component)(MyGameObject)consumosTab.menuPlaceHolder).gameObject.SetActive(false);
					menuConsumos.Hidden = true;
					((Component)menuConsumos).gameObject.SetActive(false);
					if (showFooter)
					{
						consumosFooter.Hidden = true;
						((Component)consumosFooter).gameObject.SetActive(false);
					}

					correctCenter(false);
				};
			}
			// The footer is added after the menu container, so it sits below the panels in the
			// root stack.
			root.AddChildren(consumosFooter);
			AddChildren(root);
			correctCenter(false);

			//Actualizo el contenido principal con la info del back
			if (Session.esCybenoTv == esCybenoTvState.noCybenoTv)
			{
				// The first load of the main panel starts with true; DTH and non-TV sessions use
				// different update coroutines.
				Coroutiner.StartCoroutine(updateConsumos(true));
			}
			else if (Session.esCybenoTv == esCybenoTvState.loginDTH)
			{
				Coroutiner.StartCoroutine(updateConsumosDTH(true));
			}

			RequestObtenerInfoClienteBackgroundDTH rqCuenta = null;
			// Account data is requested only when an account panel exists, which happens only for
			// DTH logins.
			if (menuCuenta != null)
				rqCuenta = new RequestObtenerInfoClienteBackgroundDTH(Urls.getUrlInfoClienteDTH(), delegate ()
				{
					cuentaRoot = rqCuenta.rootObject as RequestObtenerInfoClienteBackgroundDTH.RootObject;
					Coroutiner.StartCoroutine(updateCuenta(false));
				});

			// The initial invoice load calls different Urls methods from the refresh path
			// (getUrlSaldoPostpago instead of getUrlSaldoPostpagoSinCache). Each callback stamps
			// updateLabel when its response arrives.
			if (menuFacturas != null)
            {
                //PREPAGADO HÝBRIDO
                if (Session.esPostpagoPrepagado && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
                {
                    RequestSaldoPostpagoPrepagadoBackground request = null;
                    request = new RequestSaldoPostpagoPrepagadoBackground(Urls.getUrlSaldoPostpagoPrepagado(), delegate ()
                    {
                        saldoPostpagoPrepagadoRootObject = (RequestSaldoPostpagoPrepagado.RootObject)request.rootObject;
                        if (menuFacturas == null) return;
                        actualizarFacturaPrepagadaFooter(saldoPostpagoPrepagadoRootObject);
                        updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
                        Coroutiner.StartCoroutine(updateSaldoPostpagoPrepagado(false));
                    });
                }
                else
                {
                    RequestSaldoPostpagoBackground request = null;
                    request = new RequestSaldoPostpagoBackground(Urls.getUrlSaldoPostpago(), delegate ()
                    {
                        // Here the root object is stored before the menuFacturas check, so it is
                        // kept even when the panel is gone.
                        saldoPostpagoRoot = (RequestSaldoPostpago.RootObject)request.rootObject;
                        if (menuFacturas == null) return;
                        actualizarFacturaFooter(saldoPostpagoRoot);
                        updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
                        if (consumosFooter != null)
                            consumosFooter.correctCenter(false);
                        Coroutiner.StartCoroutine(updateSaldoPostpago(false));
                    });
                }
            }

            if (menuSaldos != null)
			{
                // codEquipo 10 and 3 fill the balances panel from a request, with the same
                // three-way result handling as the refresh path. Any other non-TV session gets a
                // fixed list of links.
                if (Session.codEquipo == 10 || Session.codEquipo == 3)
                {
					RequestSaldoPrepagoBackground request = null;
					request = new RequestSaldoPrepagoBackground(Urls.getUrlSaldoPrepago(), delegate ()
					{
						if (menuSaldos == null) return;
						saldoPrepagoRoot = (RequestSaldoPrepago.RootObject)request.rootObject;
						if (saldoPrepagoRoot != null && saldoPrepagoRoot.mensaje != null && saldoPrepagoRoot.mensaje.codResultado != null)
						{
							int codResultado;
							if (int.TryParse(saldoPrepagoRoot.mensaje.codResultado, out codResultado))
							{
								if (codResultado >= 0)
								{
									if (desFooter1 != null && Session.codEquipo == 3 && showFooter)
										actualizarSaldoFooter(saldoPrepagoRoot);
									Coroutiner.StartCoroutine(updateSaldoPrepago(false, false));
								}
								else
								{
									Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
								}
							}
							else
							{
								Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
							}
						}
						else
						{
							Coroutiner.StartCoroutine(updateSaldoPrepago(false, true));
						}
						updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
					});
				}
                else
                {
                    List<EtiquetasModel> items = new List<EtiquetasModel>();
                    EtiquetasModel item = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
                    // The top-up link needs both label text and the "compraSaldo" permission. The
                    // recent-calls link needs only label text.
                    if (item.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
                        items.Add(item);

                    item = new EtiquetasModel(CodPantalla.menuPrincipal, "ultimasLlamadas");
                    if (item.valor.Trim().Length > 0)
                        items.Add(item);

					EmptySpace es = MyGameObject.Instantiate<EmptySpace>();
					// A spacer of Margins.MARGIN_TOP_FORMS is added above the links.
					es.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
					menuSaldos.Add(es);

					// Links are sorted by their orden value. OrderBy is stable, so links with
					// equal orden keep the order they were added in.
					foreach (EtiquetasModel i in items.OrderBy(i => i.orden))
                    {
                        SubMenuItem defaultItem = MyGameObject.Instantiate<SubMenuItem>();
                        defaultItem.create(i.valor, null, SubMenuItem.SubMenuItemColor.White);
                        // Each item stores its label model in menuPlaceHolder. The shared handler
                        // reads the model back from the sender, so it does not depend on the loop
                        // variable.
                        defaultItem.menuPlaceHolder = i;
                        defaultItem.TapEvent += delegate (MyGameObject sender, EventArgs e)
                        {
                            ((EtiquetasModel)sender.menuPlaceHolder).GoToPage();
                        };

                        menuSaldos.Add(defaultItem);
                    }
                }
            }

			// The consumption footer is updated once the panels exist; for non-TV sessions without
			// a cache entry this is the second call.
			if (Session.esCybenoTv == esCybenoTvState.noCybenoTv)
			{
				actualizarConsumosFooter();
			}


			// The non-consumption tabs are hidden again after all the requests have started, so
			// the page opens on the consumption tab.
			if (facturasTab != null)
			{
				((MyGameObject)facturasTab.menuPlaceHolder).Hidden = true;
				((Component)(MyGameObject)facturasTab.menuPlaceHolder).gameObject.SetActive(false);
				menuFacturas.Hidden = true;
				((Component)menuFacturas).gameObject.SetActive(false);
			}

			if (saldosTab != null)
			{
				((MyGameObject)saldosTab.menuPlaceHolder).Hidden = true;
				((Component)(MyGameObject)saldosTab.menuPlaceHolder).gameObject.SetActive(false);
				menuSaldos.Hidden = true;
				((Component)menuSaldos).gameObject.SetActive(false);
			}

			if (cuentaTab != null)
			{
				((MyGameObject)cuentaTab.menuPlaceHolder).Hidden = true;
				((Component)(MyGameObject)cuentaTab.menuPlaceHolder).gameObject.SetActive(false);
				menuCuenta.Hidden = true;
				((Component)menuCuenta).gameObject.SetActive(false);
			}

			correctCenter(false);



			// A tabSeleccionado value of 1 opens invoices and 2 opens balances; any other value
			// leaves the consumption tab showing.
			if (PopupNotificaciones.tabSeleccionado == 1) // Dashboard de consumos evento apretado el ir facturacion desde la notificacion
				facturasTabTapEvent();
			else if (PopupNotificaciones.tabSeleccionado == 2)
				saldosTabTapEvent();

		}
	}
}
