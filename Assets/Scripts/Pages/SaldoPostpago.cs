/*
 * Builds the balance screen for a customer line from one of two server replies, turning each reply
 * into a scrolling menu of stacks, labels, buttons and, for postpaid data, a bar chart and a list
 * of invoices. Each create overload first creates the screen model p, then fills a new Menu and
 * attaches it to the page. Screen text comes from label models keyed by name, and PermisosEmpresas
 * decides which optional blocks appear. In the postpaid view, tapping an invoice calls
 * ExpandirFactura, which loads that invoice's charges once, keeps them in the row's
 * FacturaDetalleRootObject and opens PopupSaldoPostpago, which ShowPopup sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using UnityEngine;

using Gui3D.Controls;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.Controls;
using Scripts.JsonModels.Actualizacion;

namespace Scripts.Pages
{
    public class SaldoPostpago : MyPage
    {
        /// <summary>
        /// Screen model that supplies this page's labels through getEtiqueta. Each create overload
        /// assigns it first, and ExpandirFactura reads it later for its loading text, so a create
        /// overload must have run before any invoice row is tapped.
        /// </summary>
        private PantallaModel p;

        public SaldoPostpago()
        {

        }
		
		/// <summary>
		/// Prepaid layout: shows either a "no balance" message or a grey card with the amount due
		/// and an optional detail text, then a green pay button when allowed.
		/// </summary>
		public void create(RequestSaldoPostpagoPrepagado.RootObject rootObject)
		{
            // Must be set before any getEtiqueta call below.
            p = new PantallaModel(CodPantalla.saldoPostpago);

            // The page title comes from the main-menu label "saldoPostpago", not from this page's
            // own screen model.
            this.init(new EtiquetasModel(CodPantalla.menuPrincipal, "saldoPostpago").valor);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            //Precios Prepago
            if (rootObject.saldoPospagoPrep == null)
            {
                // No prepaid block in the reply: a single blue left-aligned message takes the
                // place of the whole card.
                CybenoBlackTextBox label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                label.create(p.getEtiqueta("etiquetaSinSaldoPrepagar").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                label.AligmentMode = CCText.AlignmentMode.Left;
                label.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                label.FontColor = MyStyle.MyColors.blueMenu;
                menu.Add(label);
            }
            else
            {
                // The card is a 2x1 grid inside a vertical stack: column 0 holds the two caption
                // labels, column 1 the formatted amount. The optional detail text goes below the
                // grid.
                HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
                VerticalStack vsSaldoPrepagar = MyGameObject.Instantiate<VerticalStack>();
                CybenoWhiteTextBox label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                StaticGrid grd = MyGameObject.Instantiate<StaticGrid>();
                VerticalStack vsPrecios = MyGameObject.Instantiate<VerticalStack>();

                grd.create(2, 1);
                // Each grid cell gets 90% of half the page width, so the two columns together take
                // 90% of the page.
                label.create(p.getEtiqueta("labelSaldo").valor, this.ActualDimentions.x * 0.5f * 0.9f);
                label.FontSize = 0.09f;
                label.MarginProperty.Left = 0.02f;
                label.MarginProperty.Top = 0.01f;
                vsPrecios.AddChildren(label);

                label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                label.create(p.getEtiqueta("labelSaldoAPrepagar").valor, this.ActualDimentions.x * 0.5f * 0.9f);
                label.FontSize = 0.08f;
                label.MarginProperty.Left = 0.02f;
                vsPrecios.AddChildren(label);

                grd.addChildren(0, 0, vsPrecios);

                label = MyGameObject.Instantiate<CybenoWhiteTextBox>();

                float importe = 0;
                // If parsing fails, importe stays 0 and the label shows 0.00. The float parse
                // uses the invariant culture, so the decimal separator does not depend on the device.
                float.TryParse(rootObject.saldoPospagoPrep.montoPagar, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out importe);
                // The amount is shown as currency, a space, then the parsed value to two decimals;
                // for example moneda "USD" with montoPagar "1,234.5" gives "USD 1234.50".
                label.create(string.Format("{0} {1}", rootObject.saldoPospagoPrep.moneda, importe.ToString("0.00")), this.ActualDimentions.x * 0.5f * 0.9f);
                label.FontSize = 0.09f;
                label.MarginProperty.Right = 0.02f;
                // The negative top margin moves the amount up to line up with the first caption in
                // column 0.
                label.MarginProperty.Top = -0.03f;
                label.AligmentMode = CCText.AlignmentMode.Right;
                grd.addChildren(1, 0, label);

                vsSaldoPrepagar.AddChildren(grd);

                DateTime fechaVencimiento;
                // The detail text is added only when the start month, end month and due date are
                // all non-blank and the due date parses. TryParse here uses the device's current
                // culture, unlike the amount parse above. Otherwise the card shows just the grid.
                if (
                    rootObject.saldoPospagoPrep.mesDesde != null && rootObject.saldoPospagoPrep.mesDesde.Trim().Length > 0 &&
                    rootObject.saldoPospagoPrep.mesHasta != null && rootObject.saldoPospagoPrep.mesHasta.Trim().Length > 0 &&
                    rootObject.saldoPospagoPrep.fechaVencimiento != null && rootObject.saldoPospagoPrep.fechaVencimiento.Trim().Length > 0 &&
                    DateTime.TryParse(rootObject.saldoPospagoPrep.fechaVencimiento, out fechaVencimiento))
                {
                    // Five label templates, each with its "@valor" replaced, joined by single
                    // spaces. The third uses the raw montoPagar string, not the parsed amount, and
                    // the fourth reduces the due date to day/month, so 5 March becomes "05/03".
                    string valor = string.Format(
                            "{0} {1} {2} {3} {4}",
                            p.getEtiqueta("etiquetaInformacionSaldoPrepagado1").valor.Replace("@valor", Session.descPlan),
                            p.getEtiqueta("etiquetaInformacionSaldoPrepagado2").valor.Replace("@valor", string.Format("{0} a {1}", rootObject.saldoPospagoPrep.mesDesde, rootObject.saldoPospagoPrep.mesHasta)),
                            p.getEtiqueta("etiquetaInformacionSaldoPrepagado3").valor.Replace("@valor", string.Format("{0} {1}", rootObject.saldoPospagoPrep.moneda, rootObject.saldoPospagoPrep.montoPagar)),
                            p.getEtiqueta("etiquetaInformacionSaldoPrepagado4").valor.Replace("@valor", string.Format("{0}/{1}", fechaVencimiento.Day.ToString("00"), fechaVencimiento.Month.ToString("00"))),
                            p.getEtiqueta("etiquetaInformacionSaldoPrepagado5").valor.Replace("@valor", Session.codCliente)
                        );

                    label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                    label.create(valor, this.ActualDimentions.x * 0.9f);
                    label.FontSize = 0.09f;
                    label.MarginProperty.Left = 0.02f;
                    label.MarginProperty.Top = 0.03f;
                    // The height becomes the larger of the box's own height and its
                    // ccTextYellowDimentions height, and it is set before the collider background
                    // is created.
                    label.ActualDimentions = new Vector3(label.ActualDimentions.x, Mathf.Max(label.ActualDimentions.y, label.ccTextYellowDimentions.y), 0.1f);
                    label.createColiderBackground();
                    vsSaldoPrepagar.AddChildren(label);
                }
                // The card takes 90% of the menu width and 0.08 more height than its children,
                // which leaves room around the grey background.
                vsSaldoPrepagar.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.9f, vsSaldoPrepagar.ActualDimentions.y + 0.08f, 0.1f);
                vsSaldoPrepagar.setBackground(MyStyle.MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

                hs.AddChildren(vsSaldoPrepagar);
                hs.MarginProperty.Bottom = 0.04f;

                menu.Add(hs);
            }

            EtiquetasModel etPagarFactura = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");
            // The pay button needs all of these: a non-blank label text, a prepaid block whose
            // amount and currency are not null, and the "pagoFactura" permission. If the block is
            // missing, the button is skipped along with the card.
            if (
                    etPagarFactura.valor.Trim().Length > 0 &&
                    rootObject.saldoPospagoPrep != null &&
                    rootObject.saldoPospagoPrep.montoPagar != null && rootObject.saldoPospagoPrep.moneda != null
                    && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura")
                )
            {
                RequestSaldoPostpago.RootObject ro = new RequestSaldoPostpago.RootObject();
                ro.saldoPagar = String.Format("{0} {1}", rootObject.saldoPospagoPrep.moneda, rootObject.saldoPospagoPrep.montoPagar);

                MyColorButton btnPagarFactura = MyGameObject.Instantiate<MyColorButton>();
                btnPagarFactura.create(etPagarFactura.valor, MyColorButton.ButtonColor.Green);
                // Tapping goes to the page linked to the "pagoFactura" label model.
                btnPagarFactura.TapEvent += (MyGameObject sender, EventArgs e) =>
                {
                    etPagarFactura.GoToPage();
                };
                btnPagarFactura.MarginProperty.Left = 0.05f;
                menu.Add(btnPagarFactura);
            }
			
			// The menu is attached only after it is fully built, and correctCenter is called last.
			this.AddChildren(menu);

            this.correctCenter(false);
		}
		
		/// <summary>
		/// Postpaid layout, built top to bottom: a summary row, a bar chart of up to six invoices
		/// with a legend, an alert switch and pay button row, and one tappable row for each valid
		/// invoice.
		/// </summary>
		public void create(RequestSaldoPostpago.RootObject rootObject)
		{
            p = new PantallaModel(CodPantalla.saldoPostpago);

            this.init(new EtiquetasModel(CodPantalla.menuPrincipal,"saldoPostpago").valor);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            HorizontalStack hsTotal = MyGameObject.Instantiate<HorizontalStack>();
            hsTotal.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;

            // Left box of the summary row, 40% of the menu wide and fixed at 0.5 high. Its three
            // labels appear only with the "labelPendiente" permission; without it the grey box is
            // still drawn, empty.
            VerticalStack vsTotal = MyGameObject.Instantiate<VerticalStack>();
            vsTotal.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            CybenoWhiteTextBox label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            if (PermisosEmpresas.tienePermisoEtiqueta("labelPendiente"))
            {
                label.create(p.getEtiqueta("labelSaldo").valor, 0.08f);
                label.MarginProperty.Left = 0.08f;
                label.FontColor = MyStyle.MyColors.darkGrayText;
                vsTotal.AddChildren(label);

                label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                label.create(p.getEtiqueta("labelPendiente").valor, 0.08f);
                label.MarginProperty.Left = 0.08f;
                label.MarginProperty.Top = -0.03f;
                label.FontColor = MyStyle.MyColors.darkGrayText;
                vsTotal.AddChildren(label);

                label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                // Shows rootObject.saldoPagar as received, with no parsing or formatting.
                label.create(rootObject.saldoPagar, 0.1f);
                label.MarginProperty.Left = 0.08f;
                label.FontColor = MyStyle.MyColors.green;
                vsTotal.AddChildren(label);
            }

            vsTotal.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.4f, 0.5f, 0.1f);
            vsTotal.setBackground(MyStyle.MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

            hsTotal.AddChildren(vsTotal);

            VerticalStack vsPagado = MyGameObject.Instantiate<VerticalStack>();
            HorizontalStack hsPagado = MyGameObject.Instantiate<HorizontalStack>();
            hsPagado.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            // Right column: two rows, each 58.2% of the menu wide and half the total box height
            // less 0.005, so with vsTotal at 0.5 each row is 0.245 high. With the 0.01 bottom
            // margin on the first row, the pair lines up with the left box.
            hsPagado.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.582f, vsTotal.ActualDimentions.y / 2 - 0.005f, 0.1f);
            hsPagado.setBackground(MyStyle.MyColors.facturasGray, "Mobile/Particles/Alpha Blended");
            hsPagado.MarginProperty.Bottom = 0.01f;

            VerticalStack vs = MyGameObject.Instantiate<VerticalStack>();
            vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            vs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            label.create(p.getEtiqueta("labelSaldo").valor, 0.08f);
            label.MarginProperty.Left = 0.08f;
            label.FontColor = MyStyle.MyColors.darkGrayText;
            vs.AddChildren(label);

            label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            label.create(p.getEtiqueta("labelVencido").valor, 0.08f);
            label.MarginProperty.Left = 0.08f;
            label.MarginProperty.Top = -0.03f;
            label.FontColor = MyStyle.MyColors.darkGrayText;
            vs.AddChildren(label);
            // Giving the inner stack the row height lets its Bottom alignment place the captions
            // at the bottom of the row.
            vs.ActualDimentions = new Vector3(vs.ActualDimentions.x, hsPagado.ActualDimentions.y, 0.1f);
            hsPagado.AddChildren(vs);

            vs = MyGameObject.Instantiate<VerticalStack>();
            vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            vs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Right;

            label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // The overdue amount is also shown unformatted, straight from saldoMora.
            label.create(rootObject.saldoMora, 0.1f);
            label.MarginProperty.Left = 0.08f;
            label.FontColor = MyStyle.MyColors.purple;
            vs.AddChildren(label);
            vs.ActualDimentions = new Vector3(vs.ActualDimentions.x, hsPagado.ActualDimentions.y, 0.1f);
            hsPagado.AddChildren(vs);

            vsPagado.AddChildren(hsPagado);

            HorizontalStack hsSinPagar = MyGameObject.Instantiate<HorizontalStack>();
            hsSinPagar.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            hsSinPagar.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.582f, vsTotal.ActualDimentions.y / 2 - 0.005f, 0.1f);
            hsSinPagar.setBackground(MyStyle.MyColors.facturasGray, "Mobile/Particles/Alpha Blended");

            vs = MyGameObject.Instantiate<VerticalStack>();
            vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            vs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            label.create(p.getEtiqueta("labelSaldo").valor, 0.08f);
            label.MarginProperty.Left = 0.08f;
            label.FontColor = MyStyle.MyColors.darkGrayText;
            vs.AddChildren(label);

            label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            label.create(p.getEtiqueta("labelPagado").valor, 0.08f);
            label.MarginProperty.Left = 0.08f;
            label.MarginProperty.Top = -0.03f;
            label.FontColor = MyStyle.MyColors.darkGrayText;
            vs.AddChildren(label);
            vs.ActualDimentions = new Vector3(vs.ActualDimentions.x, hsPagado.ActualDimentions.y, 0.1f);
            hsSinPagar.AddChildren(vs);

            // Computes the second row's amount from the first invoice whose tipoDocumento is
            // "FACTURA" or "FACTURA CICLO": monto minus saldo. For example monto "150.00" and
            // saldo "50.00" give 100. A missing list, no match, or text that does not parse
            // throws, the empty catch swallows it, and the amount stays 0.
            string importeSinPagarStr = String.Empty;
            string importeSinPagarContenido1Str = String.Empty;
            float importeTotal = 0;
            try
            {
                RequestSaldoPostpago.Factura factura = rootObject.factura.First((x) => { return x.tipoDocumento.Equals("FACTURA") || x.tipoDocumento.Equals("FACTURA CICLO"); });
                importeSinPagarContenido1Str = MyHelpers.obtenerNumeroRegExp(factura.saldo);
                importeSinPagarStr = MyHelpers.obtenerNumeroRegExp(factura.monto);
                importeTotal = float.Parse(importeSinPagarStr, CultureInfo.InvariantCulture) - float.Parse(importeSinPagarContenido1Str, CultureInfo.InvariantCulture);
            }
            catch (Exception) { }

            // The currency comes from the first invoice in the list, which need not be the one
            // matched above. If the list is null or empty, the exception is swallowed and the
            // currency stays empty.
            string moneda = String.Empty;

            try
            {
                moneda = rootObject.factura[0].moneda;
            }
            catch (Exception) { }

            // A negative difference is shown as zero; monto 80 with saldo 100 would give -20,
            // which becomes 0.00.
            if (importeTotal < 0)
            {
                importeTotal = 0;
            }

            vs = MyGameObject.Instantiate<VerticalStack>();
            vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

            label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            label.create(String.Format("{0} {1}", moneda, importeTotal.ToString("0.00")), 0.1f);
            label.MarginProperty.Left = 0.08f;
            label.FontColor = MyStyle.MyColors.facturasBlue;
            vs.AddChildren(label);
            vs.ActualDimentions = new Vector3(vs.ActualDimentions.x, hsPagado.ActualDimentions.y, 0.1f);
            hsSinPagar.AddChildren(vs);

            vsPagado.AddChildren(hsSinPagar);
            vsPagado.MarginProperty.Left = 0.01f;

            hsTotal.AddChildren(vsPagado);

            menu.Add(hsTotal);

            // Collects four parallel lists for the chart: amount, bar material, short month name
            // and bar caption. An invoice adds to all four or to none, so the lists keep the same
            // length and index.
            if (rootObject.factura != null && rootObject.factura.Count > 0)
            {
                List<float> values = new List<float>();
                List<string> colors = new List<string>();
                List<string> texts = new List<string>();
                List<string> texts2 = new List<string>();

                DateTime fechaEmision;

                // Starts at 1 and grows after each accepted invoice; it reaches 7 after the sixth
                // one, so the chart has at most six bars.
                int count = 1;

                foreach (RequestSaldoPostpago.Factura f in rootObject.factura)
                {
                    // Skips invoices with a blank amount, date or status, then also those whose
                    // date is not exactly dd/MM/yyyy or whose amount does not parse with the
                    // invariant culture.
                    if (f.monto != null && f.monto.Trim().Length > 0 && f.fechaEmision != null && f.fechaEmision.Trim().Length > 0 && f.estado != null && f.estado.Trim().Length > 0)
                    {
                        string aux = MyHelpers.obtenerNumeroRegExp(f.monto);
                        float monto = 0;

                        if (DateTime.TryParseExact(f.fechaEmision, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out fechaEmision) && float.TryParse(aux, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out monto))
                        {
                            values.Add(monto);

                            // Status is compared in upper case. Unpaid and partly paid invoices
                            // get the green bar, overdue and default states get purple, and every
                            // other status, paid ones included, falls to blue.
                            switch (f.estado.ToUpperInvariant())
                            {
                                case "NO PAGADA":
                                case "PAGO PARCIAL":
                                    colors.Add("Materials/greenBar");
                                    break;
                                case "VENCIDA":
                                case "EN MORA":
                                case "MORA PARCIAL":
                                case "PAGO PARCIAL (MORA)":
                                    colors.Add("Materials/purpleBar");
                                    break;
                                default:
                                    colors.Add("Materials/blueBar");
                                    break;
                            }

                            // The date parsed, so the month is always 1 to 12 and exactly one
                            // short name is added, keeping texts the same length as the other
                            // lists.
                            switch (fechaEmision.Month)
                            {
                                case 1:
                                    texts.Add("Ene");
                                    break;
                                case 2:
                                    texts.Add("Feb");
                                    break;
                                case 3:
                                    texts.Add("Mar");
                                    break;
                                case 4:
                                    texts.Add("Abr");
                                    break;
                                case 5:
                                    texts.Add("May");
                                    break;
                                case 6:
                                    texts.Add("Jun");
                                    break;
                                case 7:
                                    texts.Add("Jul");
                                    break;
                                case 8:
                                    texts.Add("Ago");
                                    break;
                                case 9:
                                    texts.Add("Sep");
                                    break;
                                case 10:
                                    texts.Add("Oct");
                                    break;
                                case 11:
                                    texts.Add("Nov");
                                    break;
                                case 12:
                                    texts.Add("Dic");
                                    break;
                            }

                            // The bar caption puts the raw monto text into the "labelMontoBarra"
                            // template, not the parsed number.
                            string facturaMontoBarra = p.getEtiqueta("labelMontoBarra").valor.Replace("@valor", f.monto);
                            texts2.Add(facturaMontoBarra);

                            count++;

                            if (count >= 7)
                            {
                                break;
                            }
                        }
                    }
                }

                // Since the lists grow together, this comes down to at least one accepted invoice;
                // with none, neither chart nor legend is added.
                if (values.Count > 0 && colors.Count > 0 && texts.Count > 0 && texts2.Count > 0)
                {
                    // All four lists are reversed together, so the first accepted invoice becomes
                    // the last bar and indexes still match.
                    values.Reverse();
                    colors.Reverse();
                    texts.Reverse();
                    texts2.Reverse();

                    BarChart bChart = MyGameObject.Instantiate<BarChart>();
                    bChart.create(values, colors, texts, texts2);
                    bChart.MarginProperty.Top = 0.05f;
                    menu.Add(bChart);

                    // Legend of three swatches, each followed by its caption: grey knob with
                    // "graficaPagada", green with "graficaNoPagada", purple with "graciasVencida".
                    HorizontalStack hsLeyenda = MyGameObject.Instantiate<HorizontalStack>();
                    hsLeyenda.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                    hsLeyenda.MarginProperty.Top = 0.04f;
                    hsLeyenda.MarginProperty.Bottom = 0.04f;

                    EmptySpace es = MyGameObject.Instantiate<EmptySpace>();
                    es.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
                    es.setBackground("Textures/ElrevanTextures/Button/mapKnob", true);
                    es.MarginProperty.Right = 0.025f;
                    hsLeyenda.AddChildren(es);

                    label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                    label.create(p.getEtiqueta("graficaPagada").valor, 0.06f);
                    label.FontColor = MyStyle.MyColors.barGray;
                    label.MarginProperty.Right = 0.025f;
                    hsLeyenda.AddChildren(label);

                    es = MyGameObject.Instantiate<EmptySpace>();
                    es.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
                    es.setBackground("Textures/ElrevanTextures/Button/mapKnobGreen", true);
                    es.MarginProperty.Right = 0.025f;
                    hsLeyenda.AddChildren(es);

                    label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                    label.create(p.getEtiqueta("graficaNoPagada").valor, 0.06f);
                    label.FontColor = MyStyle.MyColors.barGray;
                    label.MarginProperty.Right = 0.025f;
                    hsLeyenda.AddChildren(label);

                    es = MyGameObject.Instantiate<EmptySpace>();
                    es.ActualDimentions = new Vector3(0.08f, 0.08f, 0.08f);
                    es.setBackground("Textures/ElrevanTextures/Button/mapKnobPurple", true);
                    es.MarginProperty.Right = 0.025f;
                    hsLeyenda.AddChildren(es);

                    label = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                    label.create(p.getEtiqueta("graciasVencida").valor, 0.06f);
                    label.FontColor = MyStyle.MyColors.barGray;
                    label.MarginProperty.Right = 0.025f;
                    hsLeyenda.AddChildren(label);

                    menu.Add(hsLeyenda);
                }
            }

            // Bottom row that holds the invoice-alert switch and the pay button; either part may
            // be left out by permissions, and the row is still added.
            HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
            hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            if (PermisosEmpresas.tienePermisoEtiqueta("labelAlertaFacturas"))
            {
                //Alerta de facturas
                CybenoBoldWhiteTextBox labelAlert = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
                labelAlert.create(p.getEtiqueta("labelAlertaFacturas").valor, 0.55f);
                labelAlert.FontSize = 0.06f;
                labelAlert.FontColor = MyStyle.MyColors.blueMenu;
                labelAlert.AligmentMode = CCText.AlignmentMode.Left;
                labelAlert.FontColor = MyStyle.MyColors.darkGrayText;
                labelAlert.MarginProperty.Left = 0.01f;

                MyCheckButton checkBtn = MyGameObject.Instantiate<MyCheckButton>();
                checkBtn.create();

                // A session value of "0" shows the switch off; any other value shows it on.
                if (Session.idAlertaFacturas.Equals("0"))
                {
                    checkBtn.IsChecked = false;
                }
                else
                {
                    checkBtn.IsChecked = true;
                }

                // Existing tap events are cleared before the handler below is attached.
                checkBtn.clearTapEvents();
                checkBtn.MarginProperty.Left = 0.04f;
                // Off: a PopupAlertaFacturas opens, and its result sets the switch. On: a
                // confirmation is asked; on yes an unsubscribe request is sent with id "0" and
                // "BAJA", and only after its success notice is acknowledged does the switch turn
                // off and Session.idAlertaFacturas become "0". Answering no leaves everything
                // unchanged.
                checkBtn.TapEvent += (MyGameObject sender, EventArgs e) =>
                {
                    if (!checkBtn.IsChecked)
                    {
                        PopupAlertaFacturas popup = MyGameObject.Instantiate<PopupAlertaFacturas>();
                        popup.create((result) =>
                        {
                            checkBtn.IsChecked = result;
                        });
                    }
                    else
                    {
                        MyMessageBox.Question(
                            new EtiquetasModel(CodPantalla.saldoPostpago, "preguntaCancelarAlertaFactura").valor
                        ).Callback += ((bool response) =>
                        {
                            if (response)
                            {
                                new RequestSuscripcionAlertaFacturas(
                                    Urls.getUrlAlertaFactura("0", "BAJA"),
                                    delegate()
                                    {
                                        MyMessageBox.Notification(
                                            new EtiquetasModel(CodPantalla.saldoPostpago, "labelDesactivacionServicio").valor, "Aceptar", "Cybeno"
                                        ).Callback += ((bool r) =>
                                        {
                                            checkBtn.IsChecked = false;

                                            Session.idAlertaFacturas = "0";
                                        });
                                    },
                                    new EtiquetasModel(CodPantalla.saldoPostpago, "labelGuardandoAlerta").valor
                                );
                            }
                        });
                    }
                };

                hs.AddChildren(checkBtn);
                hs.AddChildren(labelAlert);
            }

            // The pay option here is an image button and needs only a non-blank label text and the
            // permission, not any amount or currency.
            EtiquetasModel etPagarFactura = new EtiquetasModel(CodPantalla.menuPrincipal, "pagoFactura");
            if (etPagarFactura.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("pagoFactura"))
            {
                MyImageButton ib = MyGameObject.Instantiate<MyImageButton>();
                ib.create(etPagarFactura.valor, "Textures/ElrevanTextures/Icons/iconFlechaArriba", 0.5f);
                ib.TapEvent += (MyGameObject sender, EventArgs e) =>
                {
                    etPagarFactura.GoToPage();
                };
                ib.MarginProperty.Left = 0.05f;
                hs.AddChildren(ib);
            }

            // The row takes 95% of the menu width and keeps its own height and depth.
            hs.ActualDimentions = new Vector3(menu.ActualDimentions.x * 0.95f, hs.ActualDimentions.y, hs.ActualDimentions.z);
            hs.MarginProperty.Bottom = 0.1f;
            hs.MarginProperty.Top = 0.1f;
            menu.Add(hs);

            // Lists every invoice with a non-blank amount, date and status and a dd/MM/yyyy date.
            // Unlike the chart, this has no six-item limit and does not need the amount to parse.
            if (rootObject.factura != null && rootObject.factura.Count > 0)
            {
                DateTime fechaEmision;

                foreach (RequestSaldoPostpago.Factura factura in rootObject.factura)
                {
                    if (factura.monto != null && factura.monto.Trim().Length > 0 && factura.fechaEmision != null && factura.fechaEmision.Trim().Length > 0 && factura.estado != null && factura.estado.Trim().Length > 0 &&
                        DateTime.TryParseExact(factura.fechaEmision, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out fechaEmision))
                    {
                        // Full Spanish month name plus four-digit year, for example "Marzo 2023",
                        // used both as the row text and as the detail's mes.
                        string mes = String.Empty;

                        switch (fechaEmision.Month)
                        {
                            case 1:
                                mes = "Enero";
                                break;
                            case 2:
                                mes = "Febrero";
                                break;
                            case 3:
                                mes = "Marzo";
                                break;
                            case 4:
                                mes = "Abril";
                                break;
                            case 5:
                                mes = "Mayo";
                                break;
                            case 6:
                                mes = "Junio";
                                break;
                            case 7:
                                mes = "Julio";
                                break;
                            case 8:
                                mes = "Agosto";
                                break;
                            case 9:
                                mes = "Septiembre";
                                break;
                            case 10:
                                mes = "Octubre";
                                break;
                            case 11:
                                mes = "Noviembre";
                                break;
                            case 12:
                                mes = "Diciembre";
                                break;
                        }

                        OpcionPaquete op = MyGameObject.Instantiate<OpcionPaquete>();
                        op.create(String.Format("{0} {1}", mes, fechaEmision.Year.ToString("0000")), MyStyle.MyColors.greenText);
                        op.clearTapEvents();

                        op.MarginProperty.Bottom = 0.1f;

                        menu.Add(op);

                        // The row carries its invoice in menuPlaceHolder with cargos still null,
                        // so the first tap knows the charges have not been loaded yet.
                        op.menuPlaceHolder = new FacturaDetalleRootObject()
                        {
                            factura = factura,
                            cargos = null,
                            mes = String.Format("{0} {1}", mes, fechaEmision.Year.ToString("0000"))
                        };
                        op.TapEvent += ExpandirFactura;
                    }
                }
            }

            this.AddChildren(menu);

            this.correctCenter(false);
		}

        /// <summary>
        /// Tap handler for an invoice row. The first tap requests the charges for the invoice's
        /// numProceso, stores them in the row's detail object and then opens the popup. Later taps
        /// reuse the stored charges with no new request. If the reply has no rootObject, no popup
        /// opens and cargos stays null, so the next tap tries again.
        /// </summary>
        private void ExpandirFactura(MyGameObject sender, EventArgs e)
        {
            FacturaDetalleRootObject rootObject = (FacturaDetalleRootObject)sender.menuPlaceHolder;

            if (rootObject.cargos == null)
            {
                // Declared before it is assigned so the completion callback can read the request's
                // rootObject.
                RequestConsultaCargos request = null;
                request = new RequestConsultaCargos(
                    Urls.getUrlConsultaCargos(rootObject.factura.numProceso),
                    delegate()
                    {
                        if (request != null && request.rootObject != null)
                        {
                            rootObject.cargos = (RequestConsultaCargos.RootObject)request.rootObject;

                            ShowPopup(rootObject, (OpcionPaquete)sender);
                        }
                    },
                    p.getEtiqueta("labelCargandoDetalleFactura").valor
                );
            }
            else
            {
                ShowPopup(rootObject, (OpcionPaquete)sender);
            }
        }

        /// <summary>
        /// Calls changeState on the row once before showing the popup and once more from the
        /// popup's close callback, so the row's change lasts only while the popup is open.
        /// </summary>
        private void ShowPopup(FacturaDetalleRootObject rootObject, OpcionPaquete op)
        {
            op.changeState();
            PopupSaldoPostpago pop = MyGameObject.Instantiate<PopupSaldoPostpago>();
            pop.create(rootObject, delegate()
            {
                op.changeState();
            });
        }

        /// <summary>
        /// Per-row invoice detail kept in an OpcionPaquete's menuPlaceHolder: the invoice, its
        /// charges (null until ExpandirFactura loads them, then kept for later taps) and the month
        /// text shown in the popup.
        /// </summary>
        public class FacturaDetalleRootObject
        {
            public RequestSaldoPostpago.Factura factura { get; set; }
            public RequestConsultaCargos.RootObject cargos { get; set; }
            public String mes { get; set; }
        }
    }
}
