/*
 * Covers the main menu page's tap animation, chat web view, "updating" placeholder, footer values
 * and the switch to the bills or balances tab. Three footer updaters fill the shared footer rows
 * (txtFooter1/desFooter1 and txtFooter2/desFooter2, grouped under footerDescription1/2 inside
 * consumosFooter) from prepaid, postpaid or prepaid-postpaid responses. actualizarConsumosFooter
 * reloads consumption data in the background and then runs the updateConsumos coroutine. The two
 * tab handlers set selectedTab, show one placeholder and menu, hide the others and the footer,
 * then recenter the page.
 */
using Scripts.Data;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Scripts.Pages
{
    public partial class MenuPrincipalMain : MyPage
    {
        /// <summary>
        /// Values stored in selectedTab; only facturas and saldos are set in this part.
        /// </summary>
        public enum tabs { consumos, saldos, facturas, cuenta }

        //Tap en menu principal
        public void resizeGraphTapEvent(MyGameObject sender, EventArgs e)
        {

            // Press feedback: the object shrinks to 95% over half of animationTime, so shrinking
            // and restoring together take the full animationTime.
            GameObject Go = sender.gameObject;
            Hashtable args = new Hashtable();
            args.Add("x", 0.95f);
            args.Add("y", 0.95f);
            // iTween finds the callback by this method name string on oncompletetarget, so
            // renaming restoreScale stops the scale from being restored.
            args.Add("oncomplete", "restoreScale");
            args.Add("time", animationTime / 2);
            args.Add("easetype", iTween.EaseType.linear);
            args.Add("oncompletetarget", this.gameObject);
            // The tapped object is passed on so restoreScale knows which object to scale back.
            args.Add("oncompleteparams", sender.gameObject);
            iTween.ScaleTo(Go, args);
        }

        /// <summary>
        /// iTween passes oncompleteparams as object, so the tapped GameObject is cast back here.
        /// </summary>
        private void restoreScale(object s)
        {
            GameObject Sender = (GameObject)s;
            GameObject Go2 = Sender.gameObject;
            Hashtable args2 = new Hashtable();
            // Back to full size over the second half of animationTime, with no callback, which
            // ends the press animation.
            args2.Add("x", 1f);
            args2.Add("y", 1f);
            args2.Add("easetype", iTween.EaseType.linear);
            args2.Add("time", animationTime / 2);
            iTween.ScaleTo(Go2, args2);
        }

        private void openChat()
        {
            // The phone and email from Session are appended as query parameters to the chat URL
            // read from the menuPrincipal label table.
            string urlParams = "?numero=" + Session.telefono + "&correo=" + Session.email;

            MyWebView myWebView = this.gameObject.AddComponent<MyWebView>();
            myWebView.Init(this.gameObject.name, new EtiquetasModel(CodPantalla.menuPrincipal, "urlChat").valor + urlParams, null);
        }

        /// <summary>
        /// Fills the given menu with a centered gray "updating" label as wide as the menu, followed
        /// by a spinner.
        /// </summary>
        public void createWaitingMenu(Gui3D.Controls.Menu menu)
        {
            Gui3D.Controls.CybenoWhiteFormLabel waitingLabel = MyGameObject.Instantiate<Gui3D.Controls.CybenoWhiteFormLabel>();
            string text = new EtiquetasModel(CodPantalla.menuPrincipal, "mensajeActualizando").valor.Trim();
            waitingLabel.create(text, menu.ActualDimentions.x, 0, 0);
            waitingLabel.FontColor = MyStyle.MyColors.grayInput;
            waitingLabel.AligmentMode = CCText.AlignmentMode.Center;
            menu.Add(waitingLabel);

            Gui3D.Controls.EmptySpace rotate = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            // 0.16 by 0.16 spinner that turns 360 degrees every 2 seconds, linearly and without
            // end.
            rotate.ActualDimentions = new Vector3(0.16f, 0.16f);
            rotate.setBackground("Textures/LoadingTextures/0", true);
            menu.Add(rotate);

            GameObject g = rotate.gameObject;
            Hashtable args = new Hashtable();
            args.Add("z", 360f);
            args.Add("time", 2f);
            args.Add("easetype", iTween.EaseType.linear);
            args.Add("looptype", iTween.LoopType.loop);
            iTween.RotateAdd(g, args);

            // Runs after both children are added so centering and refresh take them into account.
            menu.correctCenter(false);
            menu.refresh();
        }

        private void actualizarFacturaPrepagadaFooter(Scripts.JsonModels.Operacion.RequestSaldoPostpagoPrepagado.RootObject rootObject)
        {
            // Without the bills menu there is nothing to update, so the response is ignored.
            if (this.menuFacturas == null)
                return;

            // Acts only when the start month, end month and due date are all non-blank; otherwise
            // the footer is left as it was. saldoPospagoPrep is read without a null check.
            if (rootObject != null &&
     rootObject.saldoPospagoPrep.mesDesde != null
     && rootObject.saldoPospagoPrep.mesDesde.Trim().Length > 0
     && rootObject.saldoPospagoPrep.mesHasta != null
     && rootObject.saldoPospagoPrep.mesHasta.Trim().Length > 0
     && rootObject.saldoPospagoPrep.fechaVencimiento != null
     && rootObject.saldoPospagoPrep.fechaVencimiento.Trim().Length > 0)
            {
                // Both footer rows are made visible only when the footer is enabled.
                if (showFooter)
                {
                    txtFooter2.Hidden = false;
                    desFooter2.Hidden = false;

                    txtFooter1.Hidden = false;
                    desFooter1.Hidden = false;
                }
                DateTime fecha;
                // The amount and date are written only if the due date parses and the footer is
                // enabled; in any other case the else branch blanks and hides both values.
                if (DateTime.TryParse(rootObject.saldoPospagoPrep.fechaVencimiento, out fecha) && showFooter)
                {
                    // Currency, then a space, then the amount to pay.
                    desFooter1.Text = string.Format("{0} {1}", rootObject.saldoPospagoPrep.moneda, rootObject.saldoPospagoPrep.montoPagar);

                    try
                    {
                        // Zero-padded day/month/year, so day 5 in month 3 is shown as "05/03/"
                        // followed by the four-digit year.
                        desFooter2.Text = string.Format("{0}/{1}/{2}", fecha.Day.ToString("00"), fecha.Month.ToString("00"), fecha.Year.ToString("0000"));


                        this.footerDescription2.Hidden = false;
                        // With two rows shown, the first row is vertically centered; the catch
                        // branch hides the second row and aligns the first to the top instead.
                        this.footerDescription1.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;
                        this.consumosFooter.correctCenter(false);
                    }
                    catch (Exception)
                    {
                        this.footerDescription2.Hidden = true;
                        this.footerDescription1.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Top;
                        this.consumosFooter.correctCenter(false);
                    }
                }
                else
                {
                    if (this.desFooter1 != null)
                    {
                        this.desFooter1.Text = "  ";
                        this.desFooter1.Hidden = true;
                    }

                    if (this.desFooter2 != null)
                    {
                        this.desFooter2.Text = "  ";
                        this.desFooter2.Hidden = true;
                    }
                }
            }

        }
        private void actualizarFacturaFooter(Scripts.JsonModels.Operacion.RequestSaldoPostpago.RootObject rootObject)
        {
            if (this.menuFacturas == null)
                return;

            // The pending balance is shown only when the company has the "labelPendiente"
            // permission; otherwise the whole first row is hidden.
            if (this.desFooter1 != null)
            {
                if (rootObject != null && rootObject.saldoPagar != null)
                {
                    if (PermisosEmpresas.tienePermisoEtiqueta("labelPendiente"))
                    {
                        this.desFooter1.Text = rootObject.saldoPagar;
                        this.txtFooter1.Hidden = false;
                        this.desFooter1.Hidden = false;
                        this.footerDescription1.Hidden = false;
                    }
                    else
                    {
                        this.txtFooter1.Hidden = true;
                        this.desFooter1.Hidden = true;
                        this.footerDescription1.Hidden = true;
                    }
                }
                else
                {
                    // With no balance in the response, "0.00" is written but the row's visibility
                    // is left unchanged.
                    this.desFooter1.Text = "0.00";
                }
            }

            try
            {
                // Takes the first document whose type is exactly "FACTURA", or "FACTURA CICLO" in
                // any letter case. For example, "factura ciclo" matches but "factura" does not. No
                // match, a null response or a null list throws, and that lands in the catch.
                Scripts.JsonModels.Operacion.RequestSaldoPostpago.Factura factura = rootObject.factura.First(x => x.tipoDocumento.Equals("FACTURA") || x.tipoDocumento.ToUpperInvariant().Equals("FACTURA CICLO"));
                if (this.desFooter2 != null)
                {
                    this.desFooter2.Text = factura.fechaVencimiento;
                    this.txtFooter2.Hidden = false;
                    this.desFooter2.Hidden = false;
                    this.footerDescription2.Hidden = false;

                    // Two visible rows, so the first row is centered and the footer recentered.
                    this.footerDescription1.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;
                    this.consumosFooter.correctCenter(false);
                }
            }
            catch (Exception)
            {
                if (this.desFooter2 != null)
                {
                    // Without a usable bill, only the first row remains, aligned to the top.
                    this.footerDescription2.Hidden = true;
                    this.footerDescription1.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Top;
                    this.consumosFooter.correctCenter(false);
                }
            }
        }

        private void actualizarSaldoFooter(Scripts.JsonModels.Operacion.RequestSaldoPrepago.RootObject rootObject)
        {
            // Prepaid responses use only the first row, which shows the trimmed total when it is
            // non-blank and is hidden otherwise.
            if (rootObject != null && rootObject.saldoTotal != null && rootObject.saldoTotal.Trim().Length > 0)
            {
                this.txtFooter1.Hidden = false;
                this.desFooter1.Hidden = false;
                this.desFooter1.Text = rootObject.saldoTotal.Trim();
            }
            else
            {
                this.txtFooter1.Hidden = true;
                this.desFooter1.Hidden = true;
            }

            // Recentering runs in both cases because the number of visible rows may have changed.
            this.consumosFooter.correctCenter(false);
        }

        private void actualizarConsumosFooter()
        {
            // The variable is declared before the constructor so the callback can read
            // request.rootObject once the request completes.
            RequestMisConsumosBackground request = null;
            request = new RequestMisConsumosBackground(Urls.getUrlMisConsumosSinCache(), () =>
            {
                // Nothing is done if the consumption menu no longer exists when the response
                // arrives.
                if (menuConsumos == null)
                    return;

                misConsumosRootObject = request.rootObject as Scripts.JsonModels.Operacion.RequestMisConsumos.RootObject;
                // "@valor" is replaced with the current time in the page culture as
                // day.month-abbreviation followed by a 12-hour time with an AM/PM marker.
                updateLabel.Text = new EtiquetasModel(CodPantalla.menuPrincipal, "fechaActualizacion").valor.Replace("@valor", DateTime.Now.ToString("dd.MMM hh:mm tt", culture));
                // Redraws consumption from the new data in a coroutine.
                Coroutiner.StartCoroutine(updateConsumos(false));
            });
        }

        public void facturasTabTapEvent()
        {
            // facturasTab, menuFacturas, consumosTab and menuConsumos are used without null
            // checks; only the saldos and cuenta tabs are checked.
            selectedTab = MenuPrincipalMain.tabs.facturas;

            ((MyGameObject)facturasTab.menuPlaceHolder).Hidden = false;
            ((MyGameObject)facturasTab.menuPlaceHolder).gameObject.SetActive(true);

            // Each menu gets both Hidden and SetActive so that both the control state and the
            // Unity object state match.
            menuFacturas.Hidden = false;
            menuFacturas.gameObject.SetActive(true);

            if (saldosTab != null)
            {
                ((MyGameObject)saldosTab.menuPlaceHolder).Hidden = true;
                ((MyGameObject)saldosTab.menuPlaceHolder).gameObject.SetActive(false);

                menuSaldos.Hidden = true;
                menuSaldos.gameObject.SetActive(false);

            }
            if (cuentaTab != null)
            {
                ((MyGameObject)cuentaTab.menuPlaceHolder).Hidden = true;
                ((MyGameObject)cuentaTab.menuPlaceHolder).gameObject.SetActive(false);

                menuCuenta.Hidden = true;
                menuCuenta.gameObject.SetActive(false);
            }

            ((MyGameObject)consumosTab.menuPlaceHolder).Hidden = true;
            ((MyGameObject)consumosTab.menuPlaceHolder).gameObject.SetActive(false);

            menuConsumos.Hidden = true;
            menuConsumos.gameObject.SetActive(false);


            // The footer belongs to the consumption view, so it is hidden when this tab is opened;
            // this handler never shows it again.
            if (showFooter)
            {
                consumosFooter.Hidden = true;
                consumosFooter.gameObject.SetActive(false);
            }
            // Recenters the page after the visible children change.
            this.correctCenter(false);
        }

        public void saldosTabTapEvent()
        {
            // Mirrors facturasTabTapEvent, except that saldosTab is used without a check while
            // facturas and cuenta are checked.
            selectedTab = MenuPrincipalMain.tabs.saldos;

            if (facturasTab != null)
            {
                ((MyGameObject)facturasTab.menuPlaceHolder).Hidden = true;
                ((MyGameObject)facturasTab.menuPlaceHolder).gameObject.SetActive(false);

                menuFacturas.Hidden = true;
                menuFacturas.gameObject.SetActive(false);
            }

            if (cuentaTab != null)
            {
                ((MyGameObject)cuentaTab.menuPlaceHolder).Hidden = true;
                ((MyGameObject)cuentaTab.menuPlaceHolder).gameObject.SetActive(false);

                menuCuenta.Hidden = true;
                menuCuenta.gameObject.SetActive(false);
            }

            ((MyGameObject)saldosTab.menuPlaceHolder).Hidden = false;
            ((MyGameObject)saldosTab.menuPlaceHolder).gameObject.SetActive(true);

            menuSaldos.Hidden = false;
            menuSaldos.gameObject.SetActive(true);
            ((MyGameObject)consumosTab.menuPlaceHolder).Hidden = true;
            ((MyGameObject)consumosTab.menuPlaceHolder).gameObject.SetActive(false);

            menuConsumos.Hidden = true;
            menuConsumos.gameObject.SetActive(false);
            // As with the bills tab, the consumption footer is hidden whenever it is enabled.
            if (showFooter == true)
            {
                consumosFooter.Hidden = true;
                consumosFooter.gameObject.SetActive(false);
            }
            this.correctCenter(false);
        }
    }
}
