/*
 * Builds the postpaid billing view inside menuFacturas as a Unity coroutine. The view has a
 * summary of pending, overdue and paid amounts, a bar chart of at most six bills with a colour
 * legend, an alert subscription checkbox, navigation buttons gated by permission, and one
 * expandable entry per bill. The saldoPospagoActivo flag lets only one run proceed at a time: a
 * new run waits frame by frame until the earlier run clears it, and each of the two exit paths
 * clears it again. Data comes from saldoPostpagoRoot, screen texts from PantallaModel and
 * EtiquetasModel lookups, and some visibility depends on PermisosEmpresas and Session.esCybenoTv.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gui3D.Base;
using Gui3D.Controls;
using iBoxDB.LocalServer;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Pages
{
    /// <summary>
    /// Maneja las opcions del menu principal, de ser necesario se deria cambiar de forma a una forma mas adecuada para mostrar las opciones
    /// </summary>
    public partial class MenuPrincipalMain : MyPage
    {
        /// <summary>
        /// Rebuilds every child of menuFacturas from saldoPostpagoRoot. forcedDraw only matters
        /// when no data is loaded yet: it then shows a waiting menu instead of the content. The
        /// children are added in a fixed order, and that order is the order in which the menu
        /// stacks them.
        /// </summary>
        IEnumerator updateSaldoPostpago(bool forcedDraw)
        {
            // Polls once per frame while another run holds the flag, so two runs never add
            // children to menuFacturas at the same time.
            while (saldoPospagoActivo)
            {
                yield return null;
            }
            saldoPospagoActivo = true;

            // Starts from an empty menu so that repeated calls do not stack duplicate summaries,
            // charts and bill entries.
            MyHelpers.clearMenuChildren(menuFacturas);

            forceRedrawFacturas = false;
            // In a Unity coroutine, yielding a plain object resumes on the next frame. This gives
            // other code one frame to run before anything is built.
            yield return true;
            
            // With no data and a forced draw, the run shows a waiting placeholder and clears the
            // busy flag. A later run can then draw the real content.
            if (saldoPostpagoRoot == null && forcedDraw)
            {
                createWaitingMenu(menuFacturas);
                StopCoroutine(updateSaldoPostpago(false));
                saldoPospagoActivo = false;
                yield break;
            }

            // forceRedrawFacturas was set to false just before the one-frame pause. If it is now
            // true, something changed it during that frame, so the menu is cleared a second time
            // before building.
            if (forceRedrawFacturas)
            {
                MyHelpers.clearMenuChildren(menuFacturas);
            }

            forceRedrawFacturas = true;

            // Texts on the summary, the chart legend and the alert row are looked up by key on
            // this screen model. The buttons further down create their own EtiquetasModel
            // instances instead.
            PantallaModel p = new PantallaModel(CodPantalla.saldoPostpago);

            if (saldoPostpagoRoot == null)
            {
                yield return null;
            }
            // The summary row is a horizontal stack: a left column with the pending balance, and a
            // right column split into an overdue row and a paid row.
            HorizontalStack hs = Instantiate<HorizontalStack>();
            hs.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            VerticalStack leftVs = Instantiate<VerticalStack>();
            leftVs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            CybenoWhiteTextBox whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(p.getEtiqueta("labelSaldo").valor, 0.08f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.FontColor = MyColors.darkGrayText;
            leftVs.AddChildren(whiteLabel);

            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(p.getEtiqueta("labelPendiente").valor, 0.08f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.MarginProperty.Top = -0.03f;
            whiteLabel.FontColor = MyColors.darkGrayText;
            leftVs.AddChildren(whiteLabel);

            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(saldoPostpagoRoot.saldoPagar, 0.1f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.FontColor = MyColors.green;
            leftVs.AddChildren(whiteLabel);

            // The left column takes 40% of the menu width and is 0.5 units tall. The right rows
            // use 58.2% of the width, and with the 0.01 left margin the two columns fill 99.2% of
            // the width.
            leftVs.ActualDimentions = new Vector3(menuFacturas.ActualDimentions.x * 0.4f, 0.5f, 0.1f);
            leftVs.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");
            hs.AddChildren(leftVs);

            VerticalStack rightVs = Instantiate<VerticalStack>();

            HorizontalStack topHs = Instantiate<HorizontalStack>();
            topHs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            // Each right row is half the left column's height minus 0.005. For a height of 0.5
            // that is 0.245, and two rows plus the 0.01 bottom margin below come to 0.5, which
            // matches the left column.
            topHs.ActualDimentions = new Vector3(menuFacturas.ActualDimentions.x * 0.582f, leftVs.ActualDimentions.y / 2f - 0.005f, 0.1f);
            topHs.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");
            topHs.MarginProperty.Bottom = 0.01f;

            VerticalStack wrapper = Instantiate<VerticalStack>();
            wrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            wrapper.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(p.getEtiqueta("labelSaldo").valor, 0.08f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.FontColor = MyColors.darkGrayText;
            wrapper.AddChildren(whiteLabel);
            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(p.getEtiqueta("labelVencido").valor, 0.08f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.MarginProperty.Top = -0.03f;
            whiteLabel.FontColor = MyColors.darkGrayText;
            wrapper.AddChildren(whiteLabel);
            // The wrapper is stretched to the row height so that its bottom alignment places the
            // labels at the foot of the row.
            wrapper.ActualDimentions = new Vector3(wrapper.ActualDimentions.x, topHs.ActualDimentions.y, 0.1f);
            topHs.AddChildren(wrapper);

            wrapper = Instantiate<VerticalStack>();
            wrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            wrapper.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Right;
            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            // The overdue amount is shown as the raw string from the data, in purple, the same
            // colour family as the overdue bars and legend knob below.
            whiteLabel.create(saldoPostpagoRoot.saldoMora, 0.1f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.FontColor = MyColors.purple;
            wrapper.AddChildren(whiteLabel);
            wrapper.ActualDimentions = new Vector3(wrapper.ActualDimentions.x, topHs.ActualDimentions.y, 0.1f);
            topHs.AddChildren(wrapper);
            rightVs.AddChildren(topHs);


            // Same size and background as topHs, but without a bottom margin, so the two rows
            // together match the left column's height.
            HorizontalStack bottomHs = Instantiate<HorizontalStack>();
            bottomHs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            bottomHs.ActualDimentions = new Vector3(menuFacturas.ActualDimentions.x * 0.582f, leftVs.ActualDimentions.y / 2f - 0.005f, 0.1f);
            bottomHs.setBackground(MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

            wrapper = Instantiate<VerticalStack>();
            wrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            wrapper.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(p.getEtiqueta("labelSaldo").valor, 0.08f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.FontColor = MyColors.darkGrayText;
            wrapper.AddChildren(whiteLabel);
            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            whiteLabel.create(p.getEtiqueta("labelPagado").valor, 0.08f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.MarginProperty.Top = -0.03f;
            whiteLabel.FontColor = MyColors.darkGrayText;
            wrapper.AddChildren(whiteLabel);
            wrapper.ActualDimentions = new Vector3(wrapper.ActualDimentions.x, topHs.ActualDimentions.y, 0.1f);
            bottomHs.AddChildren(wrapper);

            // The paid amount, as on the postpaid balance page: monto minus saldo of the first
            // "FACTURA" or "FACTURA CICLO" bill; with none, it stays at zero.
            float totalPagar = 0;

            string moneda = string.Empty;
            // Any failure leaves totalPagar at zero and hides the exception: a null or empty bill
            // list, no bill of either FACTURA type (Find returns null), or an amount that cannot
            // be parsed. moneda is read first, so the currency can still show when a later step
            // fails.
            try
            {
                moneda = saldoPostpagoRoot.factura[0].moneda;
                var factura = saldoPostpagoRoot.factura.Find(x => x.tipoDocumento.Equals("FACTURA") || x.tipoDocumento.Equals("FACTURA CICLO"));
                // Worked example: monto "120.50" and saldo "20.00" give 100.50.
                totalPagar = float.Parse(MyHelpers.obtenerNumeroRegExp(factura.monto), System.Globalization.CultureInfo.InvariantCulture) - float.Parse(MyHelpers.obtenerNumeroRegExp(factura.saldo), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }

            // A saldo larger than monto would give a negative paid amount. For example, monto 50
            // and saldo 60 give -10, which is shown as 0.00.
            if (totalPagar < 0)
            {
                totalPagar = 0;
            }

            wrapper = Instantiate<VerticalStack>();
            wrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            whiteLabel = Instantiate<CybenoWhiteTextBox>();
            // The label is built as currency, a space, and the amount with two decimals. With no
            // currency read, the text starts with a space.
            whiteLabel.create(string.Format("{0} {1}", moneda, totalPagar.ToString("0.00")), 0.1f);
            whiteLabel.MarginProperty.Left = 0.08f;
            whiteLabel.FontColor = MyColors.facturasBlue;
            wrapper.AddChildren(whiteLabel);
            wrapper.ActualDimentions = new Vector3(wrapper.ActualDimentions.x, topHs.ActualDimentions.y, 0.1f);
            bottomHs.AddChildren(wrapper);
            rightVs.AddChildren(bottomHs);

            rightVs.MarginProperty.Left = 0.01f;
            hs.AddChildren(rightVs);
            menuFacturas.Add(hs);

            // Builds the bar chart from the same bill list. Only bills that pass the field checks
            // and both parses give a bar.
            if (saldoPostpagoRoot.factura != null && saldoPostpagoRoot.factura.Count > 0)
            {

                List<float> values = new List<float>();
                List<string> textures = new List<string>();
                List<string> labels = new List<string>();
                List<string> valueStrings = new List<string>();

                // i counts bars added, starting at 1. The check after each added bar stops the
                // loop when i reaches 7, so at most 6 bars are drawn. Bills that are skipped do
                // not advance the counter.
                int i = 1;
                foreach (var factura in saldoPostpagoRoot.factura)
                {
                    // Bills with a blank amount, issue date or status are left out of the chart
                    // completely.
                    if (factura.monto != null && factura.monto.Trim().Length > 0 && factura.fechaEmision != null && factura.fechaEmision.Trim().Length > 0 && factura.estado != null && factura.estado.Trim().Length > 0)
                    {
                        // The amount string is reduced to its numeric part before parsing.
                        // float.TryParse uses the invariant culture, so the decimal separator
                        // does not depend on device settings. If either parse fails, the bill is skipped
                        // and the four lists stay the same length.
                        string montostr = MyHelpers.obtenerNumeroRegExp(factura.monto);
                        float monto = 0;
                        DateTime fechaEmision = DateTime.MinValue;
                        // AdjustToUniversal keeps the parsed value in UTC. With AssumeUniversal
                        // alone, the value would be converted to local time, and a date on the 1st
                        // read at midnight UTC would move to the previous day west of UTC. That
                        // could give the bar the wrong month.
                        if (DateTime.TryParseExact(factura.fechaEmision, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out fechaEmision) && float.TryParse(montostr, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out monto))
                        {
                            values.Add(monto);

                            // The status picks the bar colour, without regard to letter case.
                            // Unpaid and partly paid bills are green, overdue and arrears states
                            // are purple, and any other status, including paid, is blue.
                            switch (factura.estado.ToUpperInvariant())
                            {
                                case "NO PAGADA":
                                case "PAGO PARCIAL":
                                    {
                                        textures.Add("Materials/greenBar");
                                    }
                                    break;
                                case "VENCIDA":
                                case "EN MORA":
                                case "MORA PARCIAL":
                                case "PAGO PARCIAL (MORA)":
                                    {
                                        textures.Add("Materials/purpleBar");
                                    }
                                    break;
                                default:
                                    {
                                        textures.Add("Materials/blueBar");
                                    }
                                    break;
                            }

                            // A successfully parsed date always has a month from 1 to 12, so
                            // exactly one short label is added per bar and the four lists stay
                            // aligned.
                            switch (fechaEmision.Month)
                            {
                                case 1: labels.Add("Ene"); break;
                                case 2: labels.Add("Feb"); break;
                                case 3: labels.Add("Mar"); break;
                                case 4: labels.Add("Abr"); break;
                                case 5: labels.Add("May"); break;
                                case 6: labels.Add("Jun"); break;
                                case 7: labels.Add("Jul"); break;
                                case 8: labels.Add("Ago"); break;
                                case 9: labels.Add("Sep"); break;
                                case 10: labels.Add("Oct"); break;
                                case 11: labels.Add("Nov"); break;
                                case 12: labels.Add("Dic"); break;
                                default: break;
                            }

                            // The bar caption replaces the @valor placeholder in the screen text
                            // with the raw amount string, not with the parsed number.
                            var labelMontoBarra = p.getEtiqueta("labelMontoBarra").valor.Replace("@valor", factura.monto);

                            valueStrings.Add(labelMontoBarra);

                            i++;
                            if (i >= 7)
                            {
                                break;
                            }
                        }
                    }
                }
                // The four lists grow together, so all being non-empty means at least one complete
                // bar exists. With none, neither the chart nor its legend is added.
                if (values.Count > 0 && textures.Count > 0 && labels.Count > 0 && valueStrings.Count > 0)
                {
                    // All four lists are reversed together so that each index still describes the
                    // same bill. The first bill read ends up last in the chart's sequence.
                    values.Reverse();
                    textures.Reverse();
                    labels.Reverse();
                    valueStrings.Reverse();

                    BarChart barChart = Instantiate<BarChart>();
                    barChart.create(values, textures, labels, valueStrings);
                    barChart.MarginProperty.Top = 0.05f;
                    menuFacturas.Add(barChart);

                    // The legend pairs each knob texture with a text, in this order:
                    // graficaPagada, graficaNoPagada, graciasVencida. It sits between 0.04 margins
                    // below the chart.
                    HorizontalStack barLegend = Instantiate<HorizontalStack>();
                    barLegend.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                    barLegend.MarginProperty.Top = 0.04f;
                    barLegend.MarginProperty.Bottom = 0.04f;

                    EmptySpace es = Instantiate<EmptySpace>();
                    es.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
                    es.setBackground("Textures/ElrevanTextures/Button/mapKnob");
                    es.MarginProperty.Right = 0.025f;
                    barLegend.AddChildren(es);

                    whiteLabel = Instantiate<CybenoWhiteTextBox>();
                    whiteLabel.create(p.getEtiqueta("graficaPagada").valor, 0.06f);
                    whiteLabel.FontColor = MyColors.barGray;
                    whiteLabel.MarginProperty.Right = 0.025f;
                    barLegend.AddChildren(whiteLabel);

                    es = Instantiate<EmptySpace>();
                    es.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
                    es.setBackground("Textures/ElrevanTextures/Button/mapKnobGreen");
                    es.MarginProperty.Right = 0.025f;
                    barLegend.AddChildren(es);

                    whiteLabel = Instantiate<CybenoWhiteTextBox>();
                    whiteLabel.create(p.getEtiqueta("graficaNoPagada").valor, 0.06f);
                    whiteLabel.FontColor = MyColors.barGray;
                    whiteLabel.MarginProperty.Right = 0.025f;
                    barLegend.AddChildren(whiteLabel);

                    es = Instantiate<EmptySpace>();
                    es.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
                    es.setBackground("Textures/ElrevanTextures/Button/mapKnobPurple");
                    es.MarginProperty.Right = 0.025f;
                    barLegend.AddChildren(es);

                    whiteLabel = Instantiate<CybenoWhiteTextBox>();
                    whiteLabel.create(p.getEtiqueta("graciasVencida").valor, 0.06f);
                    whiteLabel.FontColor = MyColors.barGray;
                    whiteLabel.MarginProperty.Right = 0.025f;
                    barLegend.AddChildren(whiteLabel);

                    menuFacturas.Add(barLegend);
                }
            }

            // The alert row holds the subscription checkbox, its caption and, if allowed, the pay
            // button. The whole row is later resized to 95% of the menu width.
            hs = Instantiate<HorizontalStack>();
            hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;

            CybenoBoldWhiteTextBox label = Instantiate<CybenoBoldWhiteTextBox>();
            label.create(p.getEtiqueta("labelAlertaFacturas").valor, 0.55f);
            label.FontSize = 0.06f;
            label.FontColor = MyColors.blueMenu;
            label.AligmentMode = CCText.AlignmentMode.Left;
            // This second assignment overrides the blueMenu colour set just above, so the caption
            // is drawn in darkGrayText.
            label.FontColor = MyColors.darkGrayText;
            label.MarginProperty.Left = 0.01f;

            MyCheckButton checkBtn = Instantiate<MyCheckButton>();
            checkBtn.create();
            // A stored alert id of "0" means there is no subscription. Any other value shows the
            // box as checked.
            if(Session.idAlertaFacturas.Equals("0"))
            {
                checkBtn.IsChecked = false;
            }
            else
            {
                checkBtn.IsChecked = true;
            }
            // Any tap handlers already on the button are removed, so only the handler below reacts
            // to taps.
            checkBtn.clearTapEvents();
            checkBtn.MarginProperty.Left = 0.04f;
            checkBtn.TapEvent += (MyGameObject sender, EventArgs e) =>
            {
                // IsChecked is read when the tap happens. The unchecked case opens the
                // subscription popup, and the popup's boolean result becomes the new checked
                // state.
                if (!checkBtn.IsChecked)
                {
                    Scripts.Controls.PopupAlertaFacturas popupAlertaFacturas = Instantiate<Scripts.Controls.PopupAlertaFacturas>();
                    popupAlertaFacturas.create((r) => {
                        checkBtn.IsChecked = r;
                    });
                }
                else
                {
                    // Cancelling asks for confirmation first. Answering no leaves the box and the
                    // session unchanged.
                    Scripts.DataModels.EtiquetasModel etiquetaAlerta = new Scripts.DataModels.EtiquetasModel(CodPantalla.saldoPostpago, "preguntaCancelarAlertaFactura");
                    MyMessageBox.Question(etiquetaAlerta.valor).Callback += delegate (bool response) {
                        if (response)
                        {
                            // Builds the unsubscribe request with the alert URL for id "0" and the
                            // BAJA action. The box is unchecked and Session.idAlertaFacturas reset
                            // to "0" only inside the completion delegate, after the user closes
                            // the notification.
                            var requestSuscripcion = new
                                Scripts.JsonModels.Actualizacion.RequestSuscripcionAlertaFacturas(Scripts.MyLibs.Urls.getUrlAlertaFactura("0", "BAJA"), delegate 
                                { 
                                        Scripts.Controls.MyMessageBox.Notification(new Scripts.DataModels.EtiquetasModel(Scripts.DataModels.CodPantalla.saldoPostpago, "labelDesactivacionServicio").valor, "Aceptar", "Cybeno", null).Callback += delegate (bool r) {
                                            { checkBtn.IsChecked = false;
                                                Scripts.DataModels.Session.idAlertaFacturas = "0"; }
                                        };
                                   
                                },
                                new Scripts.DataModels.EtiquetasModel(CodPantalla.saldoPostpago, "labelGuardandoAlerta").valor);
                        }
                    };

                }
            };
            hs.AddChildren(checkBtn);
            hs.AddChildren(label);

            EtiquetasModel et;
            et = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");

            // The pay button needs both a non-blank menu text and the company permission for
            // pagoFactura.
            if (et.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
            {
                MyImageButton button = Instantiate<MyImageButton>();
                button.create(et.valor, "Textures/ElrevanTextures/Icons/iconFlechaArriba", 0.5f);
                button.TapEvent += (MyGameObject sender, EventArgs e) =>
                {
                    // et is captured by the closure, so the tap navigates with the same
                    // EtiquetasModel that was checked when the menu was built.
                    et.GoToPage();
                };
                button.MarginProperty.Left = 0.05f;
                hs.AddChildren(button);
            }
            else
            {
                // Without the button, the caption takes a 0.55 right margin, the width the 0.5
                // button plus its 0.05 left margin would have used.
                label.MarginProperty.Right = 0.55f;
            }

            // Only the width is forced. Height and depth keep whatever the stack computed from its
            // children.
            hs.ActualDimentions = new Vector3(menuFacturas.ActualDimentions.x * 0.95f, hs.ActualDimentions.y, hs.ActualDimentions.z);
            hs.MarginProperty.Bottom = 0.1f;
            hs.MarginProperty.Top = 0.1f;
            menuFacturas.Add(hs);

            // The row is still added to the menu for the loginDTH state, but hidden, so it takes
            // part in the menu's children while not being shown.
            if (Session.esCybenoTv == esCybenoTvState.loginDTH)
            {
                hs.Hidden = true;
            }

            EtiquetasModel etiqueta = new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas");
            // Each of the next four buttons needs a non-blank label, the matching permission and
            // the noCybenoTv session state. If any of the three fails, the button is left out and
            // the following items move up.
            if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("tituloFacturasNoCiclicas") && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
            {
                MyColorButton btbOtrosDoc = Instantiate<MyColorButton>();
                btbOtrosDoc.create(etiqueta.valor, MyColorButton.ButtonColor.Green, 0.74f);
                btbOtrosDoc.TapEvent += (MyGameObject sender, EventArgs e) =>
                {
                    // A new EtiquetasModel is looked up at tap time, not the instance tested
                    // above. Both use the same screen and key.
                    new EtiquetasModel(CodPantalla.saldoPostpago, "tituloFacturasNoCiclicas").GoToPage();
                };
                btbOtrosDoc.MarginProperty.Bottom = 0.1f;
                menuFacturas.Add(btbOtrosDoc);
            }

            etiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "debitoautomatico");
            if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("debitoautomatico") && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
            {
                SubMenuItem botonSubmenu = Instantiate<SubMenuItem>();
                botonSubmenu.create(etiqueta.valor, null, SubMenuItem.SubMenuItemColor.White);
                // The etiqueta is stored on the item as its menuPlaceHolder, but the tap below
                // calls irMisFormasPago instead of navigating through it.
                botonSubmenu.menuPlaceHolder = etiqueta;
                botonSubmenu.TapEvent += delegate
                {
                    irMisFormasPago();
                };
                menuFacturas.Add(botonSubmenu);
            }

            etiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "pagosRecurrentes");
            if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagosRecurrentes") && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
            {
                SubMenuItem botonSubmenu = Instantiate<SubMenuItem>();
                botonSubmenu.create(etiqueta.valor, null, SubMenuItem.SubMenuItemColor.White);
                botonSubmenu.menuPlaceHolder = etiqueta;
                botonSubmenu.TapEvent += delegate
                {
                    // Opens MostrarPopup instead of navigating to the pagosRecurrentes page.
                    MostrarPopup();
                };
                menuFacturas.Add(botonSubmenu);
            }

            etiqueta = new EtiquetasModel(CodPantalla.subMenuPage, "historialPagos");
            if (etiqueta.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("historialPagos") && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
            {
                SubMenuItem botonSubmenu = Instantiate<SubMenuItem>();
                botonSubmenu.create(etiqueta.valor, null, SubMenuItem.SubMenuItemColor.White);
                botonSubmenu.menuPlaceHolder = etiqueta;
                botonSubmenu.TapEvent += delegate
                {
                    EtiquetasModel et2 = new EtiquetasModel(CodPantalla.subMenuPage, "historialPagos");
                    et2.GoToPage();
                };
                menuFacturas.Add(botonSubmenu);
            }

            // Lists one entry per bill. Unlike the chart, this list has no six-bill limit and does
            // not parse the amount, so a bill with an unreadable amount can appear here but not in
            // the chart.
            if (saldoPostpagoRoot.factura != null && saldoPostpagoRoot.factura.Count > 0)
            {
                foreach (var factura in saldoPostpagoRoot.factura)
                {
                    DateTime fechaEmision;
                    // Uses the same field checks and date format as the chart. A bill with an
                    // unparseable date gets no entry.
                    if (factura.monto != null && factura.monto.Trim().Length > 0 && factura.fechaEmision != null && factura.fechaEmision.Trim().Length > 0 && factura.estado != null && factura.estado.Trim().Length > 0 && DateTime.TryParseExact(factura.fechaEmision, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out fechaEmision))
                    {
                        string mes = string.Empty;
                        switch (fechaEmision.Month)
                        {
                            case 1: mes = "Enero"; break;
                            case 2: mes = "Febrero"; break;
                            case 3: mes = "Marzo"; break;
                            case 4: mes = "Abril"; break;
                            case 5: mes = "Mayo"; break;
                            case 6: mes = "Junio"; break;
                            case 7: mes = "Julio"; break;
                            case 8: mes = "Agosto"; break;
                            case 9: mes = "Septiembre"; break;
                            case 10: mes = "Octubre"; break;
                            case 11: mes = "Noviembre"; break;
                            case 12: mes = "Diciembre"; break;
                            default: break;
                        }
                        OpcionPaquete op = Instantiate<OpcionPaquete>();
                        // The entry text is the full Spanish month name followed by the four-digit
                        // year. For example, a date whose middle field is 03 gives "Marzo" and
                        // then the year.
                        op.create(string.Format("{0} {1}", mes, fechaEmision.Year.ToString("0000")), MyColors.greenText);
                        op.clearTapEvents();
                        op.MarginProperty.Bottom = 0.1f;
                        menuFacturas.Add(op);

                        // The entry carries its bill as a FacturaDetalleRootObject with cargos
                        // null and the same month text. ExpandirFactura receives the tapped entry
                        // as sender.
                        op.menuPlaceHolder = new SaldoPostpago.FacturaDetalleRootObject()
                        {
                            factura = factura,
                            cargos = null,
                            mes = string.Format("{0} {1}", mes, fechaEmision.Year.ToString("0000"))
                        };

                        op.TapEvent += ExpandirFactura;
                    }
                }
            }

            // Runs after every child has been added, so centring and refresh work on the complete
            // menu.
            menuFacturas.correctCenter(false);
            menuFacturas.refresh();
            // Releases the flag so any run waiting in the loop at the top can start.
            saldoPospagoActivo = false;
            yield return true;
        }
    }
}
