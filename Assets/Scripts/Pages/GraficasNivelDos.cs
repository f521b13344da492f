/*
 * Builds a consumption detail page as a vertical Menu of controls. create turns a list of
 * ConsumoDetalle records and an optional parent ConsumoGeneral into a title, a donut chart,
 * per-item grids with percentage bars, and extra lines and buttons. createDTH builds a similar
 * page in days from the SuscripcionesActivasMTH held by a DonutChart. For recurring items,
 * mostrarRenovacion uses numDiasMes to classify the renewal day against today, and create turns
 * that class into a dd/MM/yyyy date. Both builders store their chart in the shared donut field and
 * end by calling correctCenter, which offsets that chart after the base layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestMisConsumos;
using static Scripts.JsonModels.Operacion.RequestMisConsumosDTHBackground;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
    /// <summary>
    /// A page with two separate entry points, create and createDTH; each calls init for the page
    /// title before adding controls. The donut field is the only state kept between a builder and
    /// the later correctCenter call.
    /// </summary>
    public class GraficasNivelDos : MyPage
    {
        /// <summary>
        /// Holds the chart built by the most recent create or createDTH call. correctCenter reads
        /// it to shift the chart after layout and does nothing extra when it is null. create clears
        /// it only when a parent record is passed, and in that case all four donut branches assign
        /// a new chart.
        /// </summary>
        DonutChart donut;

        /// <summary>
        /// Per-item view model filled in create's first loop. It holds the four amounts parsed to
        /// float for comparisons and percentages, the matching preformatted strings for display,
        /// two flags taken from "1" markers, and the source record for fields that are not copied.
        /// </summary>
        class graficas
        {
            public string nombre { get; set; }
            public float cantidadInicial { get; set; }
            public float cantidadConsumida { get; set; }
            /// <summary>
            /// Together with cantidadInicial, this decides whether a normal item is drawn. When
            /// both are zero the item is skipped after its title. When it is above zero and the
            /// formatted excess is non-empty, the item gets the right-aligned excess line.
            /// </summary>
            public float cantidadExcedente { get; set; }
            /// <summary>
            /// Parsed from cantidadAcumuladoDisponible. A value above zero, together with a
            /// non-empty formatoCantidadAcumulada, adds the left-aligned accumulated line under a
            /// non-free item.
            /// </summary>
            public float cantidadAcumulada { get; set; }


            /// <summary>
            /// These strings are copied unchanged from the record and are what the user sees. The
            /// parsed floats above only decide which sections appear and the bar percentage, and
            /// the two are never compared with each other.
            /// </summary>
            public string formatoCantidadInicial { get; set; }
            public string formatoCantidadConsumida { get; set; }
            public string formatoCantidadExcedente { get; set; }
            public string formatoCantidadAcumulada { get; set; }

            /// <summary>
            /// esInfinito is true only when flagInfinito is exactly "1", and likewise esGratuito
            /// for flagGratuito. Because create tests esInfinito first, an item carrying both flags
            /// is drawn as infinite.
            /// </summary>
            public bool esInfinito { get; set; }
            public bool esGratuito { get; set; }

            /// <summary>
            /// Kept so that fields graficas does not copy can be read later: fechaVencimiento,
            /// fechaRenovacion, flagRecurrente and formatoCantidadDisponible.
            /// </summary>
            public ConsumoDetalle consumo { get; set; }
        }

        /// <summary>
        /// Builds the whole page in one pass, adding controls to a Menu in display order, then
        /// attaches the menu and calls correctCenter. titulo is the fallback header text and
        /// consumos supplies the per-item rows. consumoPadre, when given, drives the donut, the
        /// parent excess line, the shared-plan layout and the INTEGRAL buttons. With consumoPadre
        /// null, the header shows only titulo and all parent sections are left out.
        /// </summary>
        public void create(string titulo, List<ConsumoDetalle> consumos, ConsumoGeneral consumoPadre = null)
        {
            // Grid values use sizeOfText 0.095, and date values use sizeOfText * relation, which
            // is 0.095 * 0.6 = 0.057. heightDate stays 0 until it is set to 0.3 before the item
            // rows, where it is the second create argument of each date text box.
            float sizeOfText = 0.095f;
            float relation = 0.6f;
            float heightDate = 0;
            // Labels inside the page come from the misConsumos screen through pagina.getEtiqueta.
            // The title passed to init comes from the menuPrincipal screen, and the shared-plan
            // texts come from planesFamilia.
            PantallaModel pagina = new PantallaModel(CodPantalla.misConsumos);

            init(new EtiquetasModel(CodPantalla.menuPrincipal, "misConsumos").valor);

            CybenoBlackBoldTextBox text = null;

            // Every control below is added to this Menu in the order it should appear. The menu
            // takes the page's ActualDimentions and is attached to the page only after all
            // children exist.
            Menu menu = Gui3D.Controls.Menu.Instantiate<Gui3D.Controls.Menu>();
            menu.ActualDimentions = ActualDimentions;

            // Layout width is 85% of the screen's world width. Each grid slot takes 0.33 of it, so
            // three slots fill 99% of currentDim.x.
            Vector3 currentDim = Helpers.getScreenWorldDimentions() * 0.85f;

            List<graficas> graficos = new List<graficas>();

            // Keeps only records whose tipoConsumo has non-whitespace text. Records with a null or
            // blank type never reach graficos, so a list made only of them shows the no-matches
            // message.
            foreach (ConsumoDetalle _consumo in consumos)
            {
                if (_consumo.tipoConsumo != null && _consumo.tipoConsumo.Trim().Length > 0)
                {
                    float inicial = 0;
                    float consumida = 0;
                    float exceso = 0;
                    float acumulada = 0;

                    // Each amount is parsed with the invariant culture and thousands separators
                    // allowed, so "1,234.5" yields 1234.5. On failure TryParse sets the out value
                    // to 0, so a missing or malformed amount behaves as zero in every later test.
                    float.TryParse(_consumo.cantidadConsumida, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out consumida);
                    float.TryParse(_consumo.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out inicial);
                    float.TryParse(_consumo.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out exceso);
                    float.TryParse(_consumo.cantidadAcumuladoDisponible, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out acumulada);

                    graficas grafica = new graficas();
                    grafica.nombre = _consumo.tipoConsumo;
                    grafica.cantidadInicial = inicial;
                    grafica.cantidadConsumida = consumida;
                    grafica.cantidadExcedente = exceso;
                    grafica.cantidadAcumulada = acumulada;

                    grafica.formatoCantidadInicial = _consumo.formatoCantidadInicial;
                    grafica.formatoCantidadConsumida = _consumo.formatoCantidadConsumida;
                    grafica.formatoCantidadExcedente = _consumo.formatoCantidadExcedente;
                    grafica.formatoCantidadAcumulada = _consumo.formatoCantidadAcumuladoDisponible;

                    // Only the exact string "1" sets a flag. Values such as " 1" or "true" leave
                    // it false, and the item falls to the normal amount-based layout.
                    grafica.esInfinito = _consumo.flagInfinito != null && _consumo.flagInfinito.Equals("1");
                    grafica.esGratuito = _consumo.flagGratuito != null && _consumo.flagGratuito.Equals("1");

                    grafica.consumo = _consumo;

                    graficos.Add(grafica);
                }
            }


            // With no usable items, the page shows only the gray noCoincidencias message. The
            // title row, donut, parent sections and final spacer are not built, and the menu is
            // still attached and centered below.
            if (graficos.Count == 0)
            {
                CybenoBlackTextBox lbl = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                lbl.create(pagina.getEtiqueta("noCoincidencias").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                lbl.AligmentMode = CCText.AlignmentMode.Left;
                lbl.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                lbl.FontColor = MyColors.grayText;
                menu.Add(lbl);
            }
            else
            {
                // This row holds the title on the left and, when consumoPadre is set, the wrapped
                // donut on the right. Its width is set to currentDim.x only after both children
                // are added.
                HorizontalStack headerCenter = HorizontalStack.Instantiate<HorizontalStack>();

                #region NombreConsumo
                CybenoBlackTextBox tituloGrafica = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                // For an INTEGRAL parent with a non-null etiqueta, that etiqueta replaces titulo.
                // The type is compared after ToUpperInvariant, so "integral" also matches. The
                // 0.45-wide title gets a left margin of -0.2.
                tituloGrafica.create(consumoPadre != null && consumoPadre.tipoConsumo != null && consumoPadre.tipoConsumo.ToUpperInvariant().Equals("INTEGRAL") && consumoPadre.etiqueta != null ? consumoPadre.etiqueta : titulo, 0.1f);
                tituloGrafica.ActualDimentions = new Vector3(0.45f, 0.1f, 0);
                tituloGrafica.AligmentMode = CCText.AlignmentMode.Center;
                tituloGrafica.FontColor = MyColors.grayInput;
                tituloGrafica.MarginProperty.Left = -0.2f;
                headerCenter.AddChildren(tituloGrafica);
                #endregion

                #region Exceso
                // The parent's excess line appears only when cantidadExcedente parses above zero
                // and formatoCantidadExcedente is non-blank. The line is added to menu before
                // headerCenter, so it sits above the title and donut row. Its text is the trimmed
                // excedentesLabel, a space, then the formatted excess.
                if (consumoPadre != null)
                {
                    float exceso = 0;

                    float.TryParse(consumoPadre.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out exceso);

                    if (exceso > 0 && consumoPadre.formatoCantidadExcedente != null && consumoPadre.formatoCantidadExcedente.Trim().Length > 0)
                    {
                        tituloGrafica.MarginProperty.Bottom = 0;

                        text = CybenoBlackBoldTextBox.Instantiate<CybenoBlackBoldTextBox>();
                        text.FontColor = MyColors.grayText;
                        text.create(pagina.getEtiqueta("excedentesLabel").valor.Trim() + " " + consumoPadre.formatoCantidadExcedente, currentDim.x, 0);
                        text.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
                        text.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
                        text.AligmentMode = CCText.AlignmentMode.Left;

                        menu.Add(text);
                    }
                }
                #endregion


                #region Donut

                // Scaling factor shared by the donut branches. The chart's font sizes are divided
                // by it and the wrapping EmptySpace is scaled up by it, so text ends at its usual
                // size (x / 1.25 * 1.25 = x) while the ring is drawn 25% larger.
                const float ajusteTamano = 1.25f;

                float margin = 0.1f;

                // Picks one donut style for the parent, tested in this order: infinite flag "1",
                // free flag "1", INTEGRAL type, and otherwise the percentage still available. A
                // parent flagged both infinite and free therefore gets the infinite donut.
                if (consumoPadre != null)
                {
                    // Drops any chart left from an earlier build, so correctCenter never moves a
                    // control that is not on this page once a parent is given.
                    donut = null;

                    if (consumoPadre.flagInfinito != null && consumoPadre.flagInfinito.Equals("1"))
                    {
                        donut = DonutChart.Instantiate<DonutChart>();
                        donut.fontSizeDescBig /= ajusteTamano;
                        donut.fontSizeDesc /= ajusteTamano;

                        // The infinite case passes float.PositiveInfinity as the value and the
                        // formatted available amount as the text.
                        donut.create(float.PositiveInfinity, string.Empty, consumoPadre.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", margin, null, consumoPadre);
                    }
                    else if (consumoPadre.flagGratuito != null && consumoPadre.flagGratuito.Equals("1"))
                    {
                        donut = DonutChart.Instantiate<DonutChart>();
                        donut.fontSizeDescBig /= ajusteTamano;
                        donut.fontSizeDesc /= ajusteTamano;

                        donut.createFree(string.Empty, string.Empty, "Textures/ElrevanTextures/Gradients/gradGreen", margin, consumoPadre);
                    }
                    else if (consumoPadre.tipoConsumo != null && consumoPadre.tipoConsumo.ToUpperInvariant().Equals("INTEGRAL"))
                    {
                        donut = DonutChart.Instantiate<DonutChart>();
                        // The INTEGRAL donut is text only and skips the font division, so the 1.25
                        // wrapper scale enlarges its text as well. It also gets a top margin of
                        // -0.07.
                        donut.createOnlyText(string.Empty, consumoPadre);
                        donut.MarginProperty.Top = -0.07f;
                    }
                    else
                    {
                        float disponible = 0;
                        float inicial = 0;
                        float porcentajeDisponible = 0;
                        float exceso = 0;

                        float.TryParse(consumoPadre.cantidadDisponible, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out disponible);
                        float.TryParse(consumoPadre.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out inicial);
                        float.TryParse(consumoPadre.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out exceso);

                        // Percent still available, not consumed. cantidadDisponible 250 with
                        // cantidadInicial 1000 gives 25. When inicial is zero or failed to parse,
                        // the value stays 0 and no division happens. It is not clamped, so an
                        // available amount above inicial gives more than 100.
                        if (inicial > 0)
                        {
                            porcentajeDisponible = disponible / inicial * 100;
                        }

                        donut = DonutChart.Instantiate<DonutChart>();
                        donut.fontSizeDescBig /= ajusteTamano;
                        donut.fontSizeDesc /= ajusteTamano;

                        // The extra " EAsignados" argument is passed only when tipoConsumo is
                        // exactly one of DATOS, VOZ, DINERO or SMS followed by " COMPARTIDOS"
                        // (case-sensitive, whole string) and tipoDistribucion is exactly
                        // "INDIVIDUAL". Otherwise null is passed.
                        donut.create(porcentajeDisponible, string.Empty, consumoPadre.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", margin, consumoPadre.tipoConsumo != null && Regex.IsMatch(consumoPadre.tipoConsumo, @"^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$") && !string.IsNullOrEmpty(consumoPadre.tipoDistribucion) && consumoPadre.tipoDistribucion.Equals("INDIVIDUAL") ? " EAsignados" : null, consumoPadre);
                    }

                    if (donut != null)
                    {
                        donut.MarginProperty.Left = 0.2f;

                        EmptySpace espacio = EmptySpace.Instantiate<EmptySpace>();
                        // The wrapper is sized to donut.ActualDimentions * 1.25 so the row
                        // reserves room for the enlarged chart. Its localScale is then raised by
                        // the same factor, which also scales the 0.2 left margin set on the donut
                        // inside it.
                        espacio.ActualDimentions = donut.ActualDimentions * ajusteTamano;
                        espacio.AddChildren(donut);

                        espacio.transform.localScale = Vector3.one * ajusteTamano;

                        headerCenter.AddChildren(espacio);
                    }
                }
                #endregion

                // The row is widened to currentDim.x after its children are added, while keeping
                // the height and depth those children produced.
                headerCenter.ActualDimentions = new Vector3(currentDim.x, headerCenter.ActualDimentions.y, headerCenter.ActualDimentions.z);
                headerCenter.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;

                menu.Add(headerCenter);

                // A DATOS parent (case-insensitive) with a non-blank avisoCybenoPlay label gets a
                // small centered blue notice below the row. Otherwise the row itself gets a 0.14
                // bottom margin. Reassigning tituloGrafica here creates a new control; the title
                // already added to the row stays where it was placed.
                if (consumoPadre != null && consumoPadre.tipoConsumo != null && consumoPadre.tipoConsumo.ToUpperInvariant().Equals("DATOS") && pagina.getEtiqueta("avisoCybenoPlay").valor.Trim().Length > 0)
                {
                    tituloGrafica = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                    tituloGrafica.create(pagina.getEtiqueta("avisoCybenoPlay").valor, ActualDimentions.x * 0.95f, 0, 0);
                    tituloGrafica.FontSize = 0.06f;
                    tituloGrafica.AligmentMode = CCText.AlignmentMode.Center;
                    tituloGrafica.FontColor = MyColors.blue;
                    tituloGrafica.MarginProperty.Top = 0.06f;
                    tituloGrafica.MarginProperty.Bottom = 0.06f;
                    menu.Add(tituloGrafica);
                }
                else
                {
                    headerCenter.MarginProperty.Bottom = 0.14f;
                }
                

                heightDate = 0.3f;

                // A shared plan with GRUPAL distribution replaces the per-item rows with one block
                // for the parent: a planesFamilia title, the formatted consumed amount, a bar and
                // two description texts. The type check uses the same case-sensitive pattern as
                // the donut call, so a lowercase type falls through to the per-item loop.
                if (consumoPadre != null && consumoPadre.tipoConsumo != null && Regex.IsMatch(consumoPadre.tipoConsumo, @"^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$") && !string.IsNullOrEmpty(consumoPadre.tipoDistribucion) && consumoPadre.tipoDistribucion.Equals("GRUPAL"))
                {

                    Vector3 tituloDim = new Vector3(ActualDimentions.x, 0.2f);
                    tituloGrafica = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                    tituloGrafica.create(new EtiquetasModel(CodPantalla.planesFamilia, "consumoLineaTitulo").valor, tituloDim.x, 0);
                    tituloGrafica.MarginProperty.Bottom = Margins.MARGIN_TOP;
                    tituloGrafica.AligmentMode = CCText.AlignmentMode.Center;
                    tituloGrafica.FontColor = MyColors.grayInput;
                    menu.Add(tituloGrafica);


                    // consumoAmountText is reused for three separate text boxes. Each reassignment
                    // instantiates a new control after the previous one has already been added to
                    // menu.
                    CybenoBoldWhiteTextBox consumoAmountText = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
                    consumoAmountText.create(consumoPadre.formatoCantidadConsumida, ActualDimentions.x * 0.85f);
                    consumoAmountText.FontSize = 0.04f;
                    consumoAmountText.FontColor = MyColors.darkGrayText;
                    menu.Add(consumoAmountText);

                    float consumida = 0;
                    float inicial = 0;

                    float.TryParse(consumoPadre.cantidadConsumida, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out consumida);
                    float.TryParse(consumoPadre.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out inicial);

                    PercentageBarELREVAN bar = null;

                    // Consumed share of the parent, rounded to a whole percent and clamped to
                    // 0..100; 350 of 1000 gives 35. Math.Round works on the double result and
                    // rounds halves to even, so 62.5 becomes 62.
                    int porcentaje = (int)System.Math.Round(consumida / inicial * 100, 0);

                    if (porcentaje < 0)
                    {
                        porcentaje = 0;
                    }

                    if (porcentaje >= 100)
                    {
                        porcentaje = 100;
                    }
                    bar = PercentageBarELREVAN.Instantiate<PercentageBarELREVAN>();
                    bar.create(porcentaje, MyColors.green, MyColors.barGray, true, true, true, false);
                    bar.createColiderBackground();
                    menu.Add(bar);

                    consumoAmountText = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
                    consumoAmountText.create(new EtiquetasModel(CodPantalla.planesFamilia, "consumoLineaDescripcion").valor, ActualDimentions.x * 0.85f);
                    consumoAmountText.FontColor = MyColors.darkGrayText;
                    consumoAmountText.FontSize = 0.033f;
                    consumoAmountText.MarginProperty.Top = 0.3f;
                    menu.Add(consumoAmountText);

                    consumoAmountText = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
                    consumoAmountText.create(new EtiquetasModel(CodPantalla.planesFamilia, "consumoLineaDependencia").valor, ActualDimentions.x * 0.85f);
                    consumoAmountText.FontColor = MyColors.darkGrayText;
                    consumoAmountText.FontSize = 0.033f;
                    menu.Add(consumoAmountText);
                }
                else
                {
                    // Each item first gets its centered name. It then takes one of three layouts,
                    // chosen by esInfinito, then esGratuito, then the parsed amounts. The infinite
                    // and free layouts ignore the amounts, while the normal layout needs a
                    // positive cantidadInicial.
                    foreach (graficas _graficos in graficos)
                    {
                        Vector3 tituloDim = new Vector3(ActualDimentions.x, 0.2f);
                        tituloGrafica = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                        tituloGrafica.create(_graficos.nombre, tituloDim.x, 0);
                        tituloGrafica.MarginProperty.Bottom = Margins.MARGIN_TOP;
                        tituloGrafica.AligmentMode = CCText.AlignmentMode.Center;
                        tituloGrafica.FontColor = MyColors.grayInput;
                        menu.Add(tituloGrafica);


                        PercentageBarELREVAN percentageBar = null;
                        bool hayFechaVencimiento = false;
                        if (_graficos.esInfinito)
                        {
                            // Every layout uses this three-slot grid. The first addChildren index
                            // picks the consumed, available or date slot, and the second picks the
                            // header (0) or the value (1). Each header is 0.33 of currentDim.x
                            // wide.
                            StaticGrid grid = StaticGrid.Instantiate<StaticGrid>();
                            grid.create(3, 2);//3 filas, 2 columnas

                            CybenoBlackTextBox header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                            header.create(pagina.getEtiqueta("consumidoLabel").valor, currentDim.x * 0.33f);
                            header.FontSize = 0.08f;
                            header.FontColor = MyColors.grayInput;
                            header.AligmentMode = CCText.AlignmentMode.Center;
                            grid.addChildren(0, 0, header);

                            header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                            header.create(pagina.getEtiqueta("disponibleLabel").valor, currentDim.x * 0.33f);
                            header.FontSize = 0.08f;
                            header.FontColor = MyColors.grayInput;
                            header.AligmentMode = CCText.AlignmentMode.Center;
                            grid.addChildren(1, 0, header);

                            menu.Add(grid);

                            // The date slot is filled only when fechaVencimiento has
                            // non-whitespace text. Without it, a 0.33-wide EmptySpace takes the
                            // header cell to keep the grid's width, and no value is placed at (2,
                            // 1).
                            hayFechaVencimiento = _graficos.consumo.fechaVencimiento != null && _graficos.consumo.fechaVencimiento.Trim().Length > 0;

                            bool hayFechaRenovacion = false;
                            bool EsRecurrente = false;
                            int fechaRenovado = 0;
                            string fechaRenovacionTemp = string.Empty;

                            if (hayFechaVencimiento)
                            {

                                header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                                // The date is computed as a renewal only when fechaRenovacion and
                                // flagRecurrente are both non-blank. Otherwise the header uses
                                // fechaVencimientoLabel with its @valor placeholder removed, and
                                // the raw fechaVencimiento is shown below it.
                                hayFechaRenovacion = _graficos.consumo.fechaRenovacion != null && _graficos.consumo.fechaRenovacion.Trim().Length > 0;
                                EsRecurrente = _graficos.consumo.flagRecurrente != null && _graficos.consumo.flagRecurrente.Trim().Length > 0;

                                if (hayFechaRenovacion && EsRecurrente)
                                {
                                    // fechaRenovacion is read as a day-of-month number and
                                    // classified by mostrarRenovacion against today. mes_actual
                                    // and anio_actual start at today's month and year, and each
                                    // case adjusts them.
                                    int diaRenovacion = Int32.Parse(_graficos.consumo.fechaRenovacion);

                                    int tipoRenovacion = mostrarRenovacion(_graficos.consumo.flagRecurrente, diaRenovacion);
                                    int mes_actual = System.DateTime.Now.Month;
                                    int anio_actual = System.DateTime.Now.Year;
                                    // The cases follow mostrarRenovacion's codes. 1 keeps the
                                    // current month, 2 moves to next month, and 3 jumps to January
                                    // of next year. 4, 5, 7 and 8 force day 30, 31, 28 or 29 of
                                    // next month. 6 falls back to the expiry label and raw date.
                                    // Every case except 6 sets fechaRenovado to 1, so the computed
                                    // date replaces fechaVencimiento below.
                                    switch (tipoRenovacion)
                                    {
                                        case 1: //mes corriente
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            fechaRenovado = 1;
                                            break;
                                        case 2://próximo mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado = 1;
                                            break;
                                        case 3://prox año
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            mes_actual = 1;
                                            anio_actual = anio_actual + 1;
                                            fechaRenovado = 1;
                                            break;
                                        case 4://30 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 30;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado = 1;
                                            break;
                                        case 5://31 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 31;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado = 1;
                                            break;
                                        case 6://Fecha normal vencimiento
                                            header.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                                            fechaRenovado = 0;
                                            break;

                                        case 7://28 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 28;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado = 1;
                                            break;
                                        case 8://29 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 29;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado = 1;
                                            break;
                                    }

                                    // Builds dd/MM/yyyy by hand, adding a leading 0 to any day or
                                    // month under 10. Day 5 and month 4 give "05/04/" then the
                                    // year, and day 12 and month 11 give "12/11/" then the year.
                                    // Code 6 skips this step, leaving fechaRenovacionTemp empty.
                                    if (tipoRenovacion < 6 || tipoRenovacion == 7 || tipoRenovacion == 8)
                                    {
                                        if (mes_actual < 10 && diaRenovacion < 10)
                                        { fechaRenovacionTemp = "0" + Convert.ToString(diaRenovacion) + "/0" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                        else if (mes_actual >= 10 && diaRenovacion < 10)
                                        { fechaRenovacionTemp = "0" + Convert.ToString(diaRenovacion) + "/" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                        else if (mes_actual < 10 && diaRenovacion >= 10)
                                        { fechaRenovacionTemp = Convert.ToString(diaRenovacion) + "/0" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                        else { fechaRenovacionTemp = Convert.ToString(diaRenovacion) + "/" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                    }


                                }
                                else
                                {
                                    header.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                                }
                                header.FontSize = 0.08f;
                                header.FontColor = MyColors.grayInput;
                                header.AligmentMode = CCText.AlignmentMode.Center;
                                grid.addChildren(2, 0, header);
                            }
                            else
                            {
                                EmptySpace spacio = EmptySpace.Instantiate<EmptySpace>();
                                spacio.ActualDimentions = new Vector3(currentDim.x * 0.33f, spacio.ActualDimentions.y, spacio.ActualDimentions.z);
                                grid.addChildren(2, 0, spacio);
                            }

                            // The consumed amount is still shown for infinite items.
                            // MyHelpers.getValueDims splits it into the two strings TextDim takes,
                            // while the available slot shows ilimitadoLabel with an empty second
                            // part.
                            string[] val = MyHelpers.getValueDims(_graficos.consumo.formatoCantidadConsumida);
                            TextDim textDim = TextDim.Instantiate<TextDim>();
                            textDim.create(val[0], val[1], MyColors.blue, MyColors.blue, sizeOfText);
                            grid.addChildren(0, 1, textDim);
                            textDim.MarginProperty.Top = Margins.MARGIN_TOP;

                            textDim = TextDim.Instantiate<TextDim>();
                            textDim.create(pagina.getEtiqueta("ilimitadoLabel").valor, string.Empty, MyColors.blue, MyColors.blue, sizeOfText);
                            grid.addChildren(1, 1, textDim);
                            textDim.MarginProperty.Top = Margins.MARGIN_TOP;

                            if (hayFechaVencimiento)
                            {
                                header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();

                                // fechaRenovado selects the computed renewal date over
                                // fechaVencimiento. It stays 0 when the record is not recurring or
                                // when mostrarRenovacion returned 6.
                                if (fechaRenovado == 1)
                                {
                                    header.create(fechaRenovacionTemp, heightDate);
                                }
                                else
                                {
                                    header.create(_graficos.consumo.fechaVencimiento, heightDate);
                                }

                                header.FontSize = sizeOfText * relation;
                                header.FontColor = MyColors.blue;
                                header.AligmentMode = CCText.AlignmentMode.Center;
                                grid.addChildren(2, 1, header);
                                header.MarginProperty.Top = Margins.MARGIN_TOP;
                            }

                            // Infinite items get a bar from createInfinite with an infinity icon
                            // texture, in place of a percentage.
                            percentageBar = PercentageBarELREVAN.Instantiate<PercentageBarELREVAN>();
                            percentageBar.createInfinite(MyColors.green, MyColors.barGray, "Textures/ElrevanTextures/Icons/infinitoDetalle", true, true, true);
                            percentageBar.createColiderBackground();
                            percentageBar.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
                            menu.Add(percentageBar);
                        }
                        else if (_graficos.esGratuito)
                        {
                            StaticGrid grid = StaticGrid.Instantiate<StaticGrid>();
                            grid.create(3, 2);//3 filas, 2 columnas

                            CybenoBlackTextBox header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                            header.create(pagina.getEtiqueta("consumidoLabel").valor, currentDim.x * 0.33f);
                            header.FontSize = 0.08f;
                            header.FontColor = MyColors.grayInput;
                            header.AligmentMode = CCText.AlignmentMode.Center;
                            header.ActualDimentions = new Vector3(currentDim.x * 0.33f, header.ActualDimentions.y, header.ActualDimentions.z);
                            grid.addChildren(0, 0, header);

                            header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                            header.create(pagina.getEtiqueta("disponibleLabel").valor, currentDim.x * 0.33f);
                            header.FontSize = 0.08f;
                            header.FontColor = MyColors.grayInput;
                            header.AligmentMode = CCText.AlignmentMode.Center;
                            header.ActualDimentions = new Vector3(currentDim.x * 0.33f, header.ActualDimentions.y, header.ActualDimentions.z);
                            grid.addChildren(1, 0, header);

                            menu.Add(grid);

                            hayFechaVencimiento = _graficos.consumo.fechaVencimiento != null && _graficos.consumo.fechaVencimiento.Trim().Length > 0;

                            int fechaRenovado1 = 0;
                            string fechaRenovacionTemp2 = string.Empty;
                            if (hayFechaVencimiento)
                            {
                                header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();

                                bool hayFechaRenovacion = _graficos.consumo.fechaRenovacion != null && _graficos.consumo.fechaRenovacion.Trim().Length > 0;
                                bool EsRecurrente = _graficos.consumo.flagRecurrente != null && _graficos.consumo.flagRecurrente.Trim().Length > 0;

                                if (hayFechaRenovacion && EsRecurrente)
                                {
                                    int diaRenovacion = Int32.Parse(_graficos.consumo.fechaRenovacion);
                                    int tipoRenovacion = mostrarRenovacion(_graficos.consumo.flagRecurrente, diaRenovacion);
                                    int mes_actual = System.DateTime.Now.Month;
                                    int anio_actual = System.DateTime.Now.Year;
                                    switch (tipoRenovacion)
                                    {
                                        case 1: //mes corriente
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            fechaRenovado1 = 1;
                                            break;
                                        case 2://próximo mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado1 = 1;
                                            break;
                                        case 3://prox año
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            mes_actual = 1;
                                            anio_actual = anio_actual + 1;
                                            fechaRenovado1 = 1;
                                            break;
                                        case 4://30 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 30;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado1 = 1;
                                            break;
                                        case 5://31 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 31;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado1 = 1;
                                            break;
                                        case 6://Fecha normal vencimiento
                                            header.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                                            fechaRenovado1 = 0;
                                            break;

                                        case 7://28 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 28;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado1 = 1;
                                            break;
                                        case 8://29 de cada mes
                                            header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                            diaRenovacion = 29;
                                            mes_actual = mes_actual + 1;
                                            fechaRenovado1 = 1;
                                            break;
                                    }

                                    if (tipoRenovacion < 6 || tipoRenovacion == 7 || tipoRenovacion == 8)
                                    {
                                        if (mes_actual < 10 && diaRenovacion < 10)
                                        { fechaRenovacionTemp2 = "0" + Convert.ToString(diaRenovacion) + "/0" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                        else if (mes_actual >= 10 && diaRenovacion < 10)
                                        { fechaRenovacionTemp2 = "0" + Convert.ToString(diaRenovacion) + "/" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                        else if (mes_actual < 10 && diaRenovacion >= 10)
                                        { fechaRenovacionTemp2 = Convert.ToString(diaRenovacion) + "/0" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                        else { fechaRenovacionTemp2 = Convert.ToString(diaRenovacion) + "/" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                    }
                                }
                                else
                                {
                                    header.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                                }
                                header.FontSize = 0.08f;
                                header.FontColor = MyColors.grayInput;
                                header.AligmentMode = CCText.AlignmentMode.Center;
                                grid.addChildren(2, 0, header);
                            }
                            else
                            {
                                EmptySpace spacio = EmptySpace.Instantiate<EmptySpace>();
                                spacio.ActualDimentions = new Vector3(currentDim.x * 0.33f, spacio.ActualDimentions.y, spacio.ActualDimentions.z);
                                grid.addChildren(2, 0, spacio);
                            }

                            TextDim textDim = TextDim.Instantiate<TextDim>();
                            textDim.create(pagina.getEtiqueta("labelIncluido").valor.Trim(), string.Empty, MyColors.blue, MyColors.blue, sizeOfText);
                            grid.addChildren(0, 1, textDim);
                            textDim.MarginProperty.Top = Margins.MARGIN_TOP;

                            textDim = TextDim.Instantiate<TextDim>();
                            textDim.create(pagina.getEtiqueta("ilimitadoLabel").valor, string.Empty, MyColors.blue, MyColors.blue, sizeOfText);
                            grid.addChildren(1, 1, textDim);
                            textDim.MarginProperty.Top = Margins.MARGIN_TOP;

                            if (hayFechaVencimiento)
                            {
                                header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                                if (fechaRenovado1 == 1)
                                {
                                    header.create(fechaRenovacionTemp2, heightDate);
                                }
                                else
                                {
                                    header.create(_graficos.consumo.fechaVencimiento, heightDate);
                                }
                                header.FontSize = sizeOfText * relation;
                                header.FontColor = MyColors.blue;
                                header.AligmentMode = CCText.AlignmentMode.Center;
                                grid.addChildren(2, 1, header);
                                header.MarginProperty.Top = Margins.MARGIN_TOP;
                            }

                            percentageBar = PercentageBarELREVAN.Instantiate<PercentageBarELREVAN>();

                            // The free bar's decoration is an empty text box whose child is a 0.12
                            // by 0.12 icon image. It is passed to createFree together with the
                            // gray and bar colors.
                            CybenoBlackTextBox extraBost = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                            extraBost.create(string.Empty, 0.08f);
                            Images iconGratuito = Images.Instantiate<Images>();
                            iconGratuito.ActualDimentions = new Vector3(0.12f, 0.12f, 0.1f);
                            iconGratuito.setBackground("Textures/ElrevanTextures/Icons/iconGratuitoBlanco", true);
                            extraBost.AddChildren(iconGratuito);

                            percentageBar.createFree(MyColors.grayInput, MyColors.barGray, extraBost, true, true, true);
                            percentageBar.createColiderBackground();
                            percentageBar.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
                            menu.Add(percentageBar);
                        }
                        else
                        {
                            int porcentaje = 0;
                            // A normal item with both cantidadInicial and cantidadExcedente at
                            // zero is skipped with continue after its title was added. Only its
                            // name shows, and the accumulated, excess and bottom-margin steps
                            // below are not reached.
                            if (_graficos.cantidadInicial == 0 && _graficos.cantidadExcedente == 0)
                            {
                                continue;
                            }
                            else
                            {
                                // Only a positive cantidadInicial gets the grid and bar. An item
                                // with inicial at zero or below but a nonzero excess shows no grid
                                // or bar, continues to the accumulated and excess lines, and
                                // leaves percentageBar null.
                                if (_graficos.cantidadInicial > 0)
                                {
                                    // Consumed share, rounded and clamped to 0..100. consumida
                                    // 1200 of inicial 1000 gives 120, which is capped to 100, and
                                    // a negative consumida gives 0.
                                    porcentaje = (int)System.Math.Round(_graficos.cantidadConsumida / _graficos.cantidadInicial * 100, 0);

                                    if (porcentaje < 0)
                                    {
                                        porcentaje = 0;
                                    }

                                    if (porcentaje >= 100)
                                    {
                                        porcentaje = 100;
                                    }

                                    StaticGrid grid = StaticGrid.Instantiate<StaticGrid>();
                                    grid.create(3, 2);//3 filas, 2 columnas

                                    CybenoBlackTextBox header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                                    header.create(pagina.getEtiqueta("consumidoLabel").valor, currentDim.x * 0.33f);
                                    header.FontSize = 0.08f;
                                    header.FontColor = MyColors.grayInput;
                                    header.AligmentMode = CCText.AlignmentMode.Center;
                                    header.ActualDimentions = new Vector3(currentDim.x * 0.33f, header.ActualDimentions.y, header.ActualDimentions.z);
                                    grid.addChildren(0, 0, header);

                                    header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                                    header.create(pagina.getEtiqueta("disponibleLabel").valor, currentDim.x * 0.33f);
                                    header.FontSize = 0.08f;
                                    header.FontColor = MyColors.grayInput;
                                    header.AligmentMode = CCText.AlignmentMode.Center;
                                    header.ActualDimentions = new Vector3(currentDim.x * 0.33f, header.ActualDimentions.y, header.ActualDimentions.z);
                                    grid.addChildren(1, 0, header);

                                    menu.Add(grid);

                                    hayFechaVencimiento = _graficos.consumo.fechaVencimiento != null && _graficos.consumo.fechaVencimiento.Trim().Length > 0;

                                    int fechaRenovado = 0;
                                    string fechaRenovacionTemp = string.Empty;
                                    if (hayFechaVencimiento)
                                    {
                                        header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();

                                        bool hayFechaRenovacion = _graficos.consumo.fechaRenovacion != null && _graficos.consumo.fechaRenovacion.Trim().Length > 0;
                                        bool EsRecurrente = _graficos.consumo.flagRecurrente != null && _graficos.consumo.flagRecurrente.Trim().Length > 0;

                                        if (hayFechaRenovacion && EsRecurrente)
                                        {
                                            int diaRenovacion = Int32.Parse(_graficos.consumo.fechaRenovacion);

                                            int tipoRenovacion = mostrarRenovacion(_graficos.consumo.flagRecurrente, diaRenovacion);
                                            int mes_actual = System.DateTime.Now.Month;
                                            int anio_actual = System.DateTime.Now.Year;
                                            switch (tipoRenovacion)
                                            {
                                                case 1: //mes corriente
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    fechaRenovado = 1;
                                                    break;
                                                case 2://próximo mes
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    mes_actual = mes_actual + 1;
                                                    fechaRenovado = 1;
                                                    break;
                                                case 3://prox año
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    mes_actual = 1;
                                                    anio_actual = anio_actual + 1;
                                                    fechaRenovado = 1;
                                                    break;
                                                case 4://30 de cada mes
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    diaRenovacion = 30;
                                                    mes_actual = mes_actual + 1;
                                                    fechaRenovado = 1;
                                                    break;
                                                case 5://31 de cada mes
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    diaRenovacion = 31;
                                                    mes_actual = mes_actual + 1;
                                                    fechaRenovado = 1;
                                                    break;
                                                case 6://Fecha normal vencimiento
                                                    header.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                                                    fechaRenovado = 0;
                                                    break;

                                                case 7://28 de cada mes
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    diaRenovacion = 28;
                                                    mes_actual = mes_actual + 1;
                                                    fechaRenovado = 1;
                                                    break;
                                                case 8://29 de cada mes
                                                    header.create(pagina.getEtiqueta("lblMConsRenovacion").valor.Trim(), currentDim.x * 0.33f);
                                                    diaRenovacion = 29;
                                                    mes_actual = mes_actual + 1;
                                                    fechaRenovado = 1;
                                                    break;
                                            }

                                            if (tipoRenovacion < 6 || tipoRenovacion == 7 || tipoRenovacion == 8)
                                            {
                                                if (mes_actual < 10 && diaRenovacion < 10)
                                                { fechaRenovacionTemp = "0" + Convert.ToString(diaRenovacion) + "/0" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                                else if (mes_actual >= 10 && diaRenovacion < 10)
                                                { fechaRenovacionTemp = "0" + Convert.ToString(diaRenovacion) + "/" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                                else if (mes_actual < 10 && diaRenovacion >= 10)
                                                { fechaRenovacionTemp = Convert.ToString(diaRenovacion) + "/0" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                                else { fechaRenovacionTemp = Convert.ToString(diaRenovacion) + "/" + Convert.ToString(mes_actual) + "/" + Convert.ToString(anio_actual); }
                                            }


                                        }
                                        else
                                        {
                                            header.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                                        }
                                        header.FontSize = 0.08f;
                                        header.FontColor = MyColors.grayInput;
                                        header.AligmentMode = CCText.AlignmentMode.Center;
                                        grid.addChildren(2, 0, header);
                                    }
                                    else
                                    {
                                        EmptySpace spacio = EmptySpace.Instantiate<EmptySpace>();
                                        spacio.ActualDimentions = new Vector3(currentDim.x * 0.33f, spacio.ActualDimentions.y, spacio.ActualDimentions.z);
                                        grid.addChildren(2, 0, spacio);
                                    }

                                    string[] val = MyHelpers.getValueDims(_graficos.consumo.formatoCantidadConsumida);
                                    TextDim textDim = TextDim.Instantiate<TextDim>();
                                    textDim.create(val[0], val[1], MyColors.blue, MyColors.blue, sizeOfText);
                                    grid.addChildren(0, 1, textDim);
                                    textDim.MarginProperty.Top = Margins.MARGIN_TOP;

                                    // In this layout the available slot shows the record's
                                    // formatoCantidadDisponible. graficas does not copy that
                                    // field, so it is read from consumo.
                                    val = MyHelpers.getValueDims(_graficos.consumo.formatoCantidadDisponible);
                                    textDim = TextDim.Instantiate<TextDim>();
                                    textDim.create(val[0], val[1], MyColors.blue, MyColors.blue, sizeOfText);
                                    grid.addChildren(1, 1, textDim);
                                    textDim.MarginProperty.Top = Margins.MARGIN_TOP;

                                    if (hayFechaVencimiento)
                                    {
                                        header = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                                        if (fechaRenovado == 1)
                                        {
                                            header.create(fechaRenovacionTemp, heightDate);
                                        }
                                        else
                                        {
                                            header.create(_graficos.consumo.fechaVencimiento, heightDate);
                                        }
                                        header.FontSize = sizeOfText * relation;
                                        header.FontColor = MyColors.blue;
                                        header.AligmentMode = CCText.AlignmentMode.Center;
                                        grid.addChildren(2, 1, header);
                                        header.MarginProperty.Top = Margins.MARGIN_TOP;
                                    }

                                    percentageBar = PercentageBarELREVAN.Instantiate<PercentageBarELREVAN>();
                                    percentageBar.create(porcentaje, MyColors.green, MyColors.barGray, true, true, true, true);
                                    percentageBar.createColiderBackground();
                                    menu.Add(percentageBar);
                                    percentageBar.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
                                }
                            }
                        }//Cierre del else de "Esto es grafico gratis?"

                        // Free items never show accumulated or excess lines. The accumulated line
                        // fills @valor in acumuladosLabel and is left-aligned. The excess line
                        // appends the format after excedentesLabel and a space and is
                        // right-aligned. Each needs its parsed amount above zero and a non-empty
                        // formatted string.
                        if (!_graficos.esGratuito)
                        {
                            if (_graficos.cantidadAcumulada > 0 && !string.IsNullOrEmpty(_graficos.formatoCantidadAcumulada))
                            {
                                text = CybenoBlackBoldTextBox.Instantiate<CybenoBlackBoldTextBox>();
                                text.FontColor = MyColors.blueMenu;
                                text.create(pagina.getEtiqueta("acumuladosLabel").valor.Replace("@valor", _graficos.formatoCantidadAcumulada), currentDim.x, 0);
                                text.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                                text.AligmentMode = CCText.AlignmentMode.Left;
                                text.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE * 2;
                                menu.Add(text);
                            }

                            if (_graficos.cantidadExcedente > 0 && !string.IsNullOrEmpty(_graficos.formatoCantidadExcedente))
                            {
                                text = CybenoBlackBoldTextBox.Instantiate<CybenoBlackBoldTextBox>();
                                text.FontColor = MyColors.blueMenu;
                                text.create(pagina.getEtiqueta("excedentesLabel").valor.Trim() + " " + _graficos.formatoCantidadExcedente, currentDim.x, 0);
                                text.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                                text.AligmentMode = CCText.AlignmentMode.Right;
                                text.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE * 2;
                                menu.Add(text);
                            }
                        }

                        // Only items that built a bar get the 0.14 bottom gap. Skipped items and
                        // items without a positive inicial leave percentageBar null here.
                        if (percentageBar != null)
                        {
                            percentageBar.MarginProperty.Bottom = 0.14f;
                        }
                    }
                }

                // An INTEGRAL parent gets up to two blue buttons in one row, each shown only when
                // its label text is non-blank. The row is created by whichever button comes first
                // and is added to menu only when at least one button exists.
                if (consumoPadre != null && consumoPadre.tipoConsumo != null && consumoPadre.tipoConsumo.ToUpperInvariant().Equals("INTEGRAL"))
                {
                    HorizontalStack hor = null;
                    MyColorButton com = null;
                    MyColorButton ren = null;

                    string compra = pagina.getEtiqueta("recargaIntegral").valor;
                    if (compra.Trim().Length > 0)
                    {
                        hor = HorizontalStack.Instantiate<HorizontalStack>();

                        com = MyColorButton.Instantiate<MyColorButton>();
                        com.create(compra, MyColorButton.ButtonColor.Blue, 0.5f);
                        // Tapping does not carry item data. A fresh EtiquetasModel named
                        // "compraSaldo" is built and its GoToPage is called; the second button
                        // does the same with "botonCompra".
                        com.TapEvent += (sender, e) =>
                        {
                            EtiquetasModel etiqueta = new EtiquetasModel();
                            etiqueta.nombre = "compraSaldo";

                            etiqueta.GoToPage();
                        };

                        hor.AddChildren(com);
                    }

                    string renov = pagina.getEtiqueta("renovarPlanIntegral").valor;
                    if (renov.Trim().Length > 0)
                    {
                        if (hor == null)
                        {
                            hor = HorizontalStack.Instantiate<HorizontalStack>();
                        }

                        ren = MyColorButton.Instantiate<MyColorButton>();
                        ren.create(renov, MyColorButton.ButtonColor.Blue, 0.5f);
                        ren.TapEvent += (sender, e) =>
                        {
                            EtiquetasModel etiqueta = new EtiquetasModel();
                            etiqueta.nombre = "botonCompra";

                            etiqueta.GoToPage();
                        };

                        hor.AddChildren(ren);

                        // The 0.03 side margins are set only when both buttons share the row,
                        // giving 0.06 between them. A single button keeps its default margins.
                        if (com != null)
                        {
                            com.MarginProperty.Right = 0.03f;
                            ren.MarginProperty.Left = 0.03f;
                        }
                    }

                    if (hor != null)
                    {
                        hor.MarginProperty.Top = 0.1f;
                        menu.Add(hor);
                    }
                }

                // A 0.1-tall spacer, currentDim.x wide, ends the list after every other control.
                EmptySpace espacioFinal = EmptySpace.Instantiate<EmptySpace>();
                espacioFinal.ActualDimentions = new Vector3(currentDim.x, 0.1f);
                menu.Add(espacioFinal);
            }

            // The menu is attached only after all children are added. correctCenter runs last so
            // its donut offset is applied to the finished layout.
            AddChildren(menu);

            correctCenter(false);

        }

        /// <summary>
        /// Builds the page for the subscription in chart.menuPlaceHolder, which is cast with as to
        /// SuscripcionesActivasMTH. It shows a title row with a new DTH donut, the promotion name,
        /// a consumed, available and expiry grid in days, and a bar. The passed chart is only read;
        /// the donut field is replaced by the new one.
        /// </summary>
        public void createDTH(DonutChart chart)
        {
            init(new EtiquetasModel(CodPantalla.menuPrincipal, "misConsumos").valor);

            SuscripcionesActivasMTH placehoder = chart.menuPlaceHolder as SuscripcionesActivasMTH;

            DateTime vence;
            // If parsing fails, the field keeps its original text.
            bool fechaValida = DateTime.TryParse(placehoder.subscriptionValidUntil, out vence);

            // When parsing succeeds, the field is overwritten here with a formatted value.
            if (fechaValida)
            {
                // The formatted value is written back into the shared placeholder object. Because
                // of this, donut.createDTH below and the expiry cell both receive the dd/MM/yyyy
                // hh:mm tt text: a 12-hour clock with an AM/PM designator. DateTime.TryParse
                // without a provider reads the text with the current culture.
                placehoder.subscriptionValidUntil = vence.ToString("dd/MM/yyyy hh:mm tt");
            }

            // The title is the trimmed tituloConsumosDetalle label with @valor replaced by the
            // promotion name.
            string titulo = new EtiquetasModel(CodPantalla.misConsumos, "tituloConsumosDetalle").valor.Trim().Replace("@valor", placehoder.promotion);

            float sizeOfText = 0.095f;
            float relation = 0.6f;
            float heightDate = 0;

            CybenoBlackTextBox headerLeft;

            CybenoBlackTextBox headerCenter;

            PantallaModel pagina = new PantallaModel(CodPantalla.misConsumos);

            Menu menu = Gui3D.Controls.Menu.Instantiate<Gui3D.Controls.Menu>();
            menu.ActualDimentions = ActualDimentions;

            Vector3 currentDim = Helpers.getScreenWorldDimentions() * 0.85f;


            HorizontalStack tituloDTH = HorizontalStack.Instantiate<HorizontalStack>();

            #region title
            CybenoBlackTextBox title = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
            title.create(titulo, 0.1f);
            title.ActualDimentions = new Vector3(0.56f, 0.1f, 0);
            title.AligmentMode = CCText.AlignmentMode.Center;
            title.FontColor = MyColors.grayInput;
            title.FontSize = 0.067f;
            title.MarginProperty.Right = 0.07f;
            tituloDTH.AddChildren(title);
            #endregion



            // This uses the same scaling as create: fonts are divided by 1.25 and the wrapper is
            // scaled by 1.25, so text keeps its size while the chart grows 25%.
            float ajusteTamano = 1.25f;


            donut = DonutChart.Instantiate<DonutChart>();
            donut.fontSizeDescBig /= ajusteTamano;
            donut.fontSizeDesc /= ajusteTamano;
            donut.createDTH("Textures/ElrevanTextures/Gradients/gradGreen", placehoder, false);
            donut.MarginProperty.Left = 0.2f;
            EmptySpace espacio = EmptySpace.Instantiate<EmptySpace>();
            espacio.ActualDimentions = donut.ActualDimentions * ajusteTamano;
            espacio.AddChildren(donut);
            espacio.transform.localScale = Vector3.one * ajusteTamano;

            tituloDTH.AddChildren(espacio);

            tituloDTH.ActualDimentions = new Vector3(currentDim.x, tituloDTH.ActualDimentions.y, tituloDTH.ActualDimentions.z);
            tituloDTH.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;

            menu.Add(tituloDTH);



            // Unlike create, the title row here always gets the 0.14 bottom margin, and heightDate
            // is set to 0.3 for the expiry value.
            tituloDTH.MarginProperty.Bottom = 0.14f;
            heightDate = 0.3f;

            Vector3 tituloDim = new Vector3(ActualDimentions.x, 0.2f, 0);
            headerLeft = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
            headerLeft.create(placehoder.promotion, tituloDim.x);
            headerLeft.MarginProperty.Bottom = Margins.MARGIN_TOP;
            headerLeft.AligmentMode = CCText.AlignmentMode.Center;
            headerLeft.FontColor = MyColors.grayInput;
            menu.Add(headerLeft);

            PercentageBarELREVAN percentageBar = null;
            bool hayFechaVencimiento = false;

            int porcentaje = 0;
            // The bar shows the share of days still available, not days consumed; 12 available of
            // 30 total gives 40. The float casts keep the division fractional for whole-number day
            // counts. The result is rounded half to even and clamped to 0..100.
            porcentaje = (int)System.Math.Round(((float)placehoder.totalDiasDisponibles / (float)placehoder.totalDias * 100), 0);
            if (porcentaje < 0)
            {
                porcentaje = 0;
            }

            if (porcentaje >= 100)
            {
                porcentaje = 100;
            }

            StaticGrid grid = StaticGrid.Instantiate<StaticGrid>();
            grid.create(3, 2);//3 filas, 2 columnas

            headerCenter = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
            headerCenter.create(pagina.getEtiqueta("consumidoLabel").valor, currentDim.x * 0.33f);
            headerCenter.FontSize = 0.08f;
            headerCenter.FontColor = MyColors.grayInput;
            headerCenter.AligmentMode = CCText.AlignmentMode.Center;
            headerCenter.ActualDimentions = new Vector3(currentDim.x * 0.33f, headerCenter.ActualDimentions.y, headerCenter.ActualDimentions.z);
            grid.addChildren(0, 0, headerCenter);

            headerCenter = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
            headerCenter.create(pagina.getEtiqueta("disponibleLabel").valor, currentDim.x * 0.33f);
            headerCenter.FontSize = 0.08f;
            headerCenter.FontColor = MyColors.grayInput;
            headerCenter.AligmentMode = CCText.AlignmentMode.Center;
            headerCenter.ActualDimentions = new Vector3(currentDim.x * 0.33f, headerCenter.ActualDimentions.y, headerCenter.ActualDimentions.z);
            grid.addChildren(1, 0, headerCenter);

            menu.Add(grid);

            // The expiry column depends only on subscriptionValidUntil being non-empty after the
            // reformat. Text that did not parse still counts and is shown unchanged.
            hayFechaVencimiento = !string.IsNullOrEmpty(placehoder.subscriptionValidUntil);

            if (hayFechaVencimiento)
            {
                headerCenter = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                headerCenter.create(pagina.getEtiqueta("fechaVencimientoLabel").valor.Replace("@valor", string.Empty), currentDim.x * 0.33f);
                headerCenter.FontSize = 0.08f;
                headerCenter.FontColor = MyColors.grayInput;
                headerCenter.AligmentMode = CCText.AlignmentMode.Center;
                grid.addChildren(2, 0, headerCenter);
            }
            else
            {
                EmptySpace spacio = EmptySpace.Instantiate<EmptySpace>();
                spacio.ActualDimentions = new Vector3(currentDim.x * 0.33f, spacio.ActualDimentions.y, spacio.ActualDimentions.z);
                grid.addChildren(2, 0, spacio);
            }

            // Day counts pass through formatDiasDTH and then getValueDims, which returns the two
            // strings TextDim takes. Consumed days go in slot 0 and available days in slot 1.
            string[] val = MyHelpers.getValueDims(MyHelpers.formatDiasDTH(placehoder.totalDiasConsumidos));
            TextDim textDim = TextDim.Instantiate<TextDim>();
            textDim.create(val[0], val[1], MyColors.blue, MyColors.blue, sizeOfText);
            grid.addChildren(0, 1, textDim);
            textDim.MarginProperty.Top = Margins.MARGIN_TOP;

            val = MyHelpers.getValueDims(MyHelpers.formatDiasDTH(placehoder.totalDiasDisponibles));
            textDim = TextDim.Instantiate<TextDim>();
            textDim.create(val[0], val[1], MyColors.blue, MyColors.blue, sizeOfText);
            grid.addChildren(1, 1, textDim);
            textDim.MarginProperty.Top = Margins.MARGIN_TOP;

            if (hayFechaVencimiento)
            {
                headerCenter = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
                headerCenter.create(placehoder.subscriptionValidUntil, heightDate);
                headerCenter.FontSize = sizeOfText * relation;
                headerCenter.FontColor = MyColors.blue;
                headerCenter.AligmentMode = CCText.AlignmentMode.Center;
                grid.addChildren(2, 1, headerCenter);
                headerCenter.MarginProperty.Top = Margins.MARGIN_TOP;
            }

            percentageBar = PercentageBarELREVAN.Instantiate<PercentageBarELREVAN>();
            percentageBar.create(porcentaje, MyColors.green, MyColors.barGray, true, true, true, true);
            percentageBar.createColiderBackground();
            menu.Add(percentageBar);
            percentageBar.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            percentageBar.MarginProperty.Bottom = 0.14f;

            EmptySpace espacioFinal = EmptySpace.Instantiate<EmptySpace>();
            espacioFinal.ActualDimentions = new Vector3(currentDim.x, 0.1f);
            menu.Add(espacioFinal);


            AddChildren(menu);

            correctCenter(false);

        }

        /// <summary>
        /// Runs the base centering first, then moves the stored donut by 22% of its width. It moves
        /// down only on a non-TV session, and both down and left otherwise; a donut 0.5 wide moves
        /// by 0.11. The shift is subtracted from the donut's current localPosition rather than from
        /// a fixed point.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);

            if (donut == null)
            {
                return;
            }

            if (Session.esCybenoTv == esCybenoTvState.noCybenoTv)
            {
                donut.transform.localPosition = new Vector3(donut.transform.localPosition.x, donut.transform.localPosition.y - donut.ActualDimentions.x * 0.22f, donut.transform.localPosition.z);
            }
            else
            {
                donut.transform.localPosition = new Vector3(donut.transform.localPosition.x - donut.ActualDimentions.x * 0.22f, donut.transform.localPosition.y - donut.ActualDimentions.x * 0.22f, donut.transform.localPosition.z);
            }
        }

        //metodo par saber numero de dias en cada mes(incluyendo años bisiestos)
        public int numDiasMes(int mes, int anio_actual)
        {
            // Gregorian month lengths. February has 29 days in a year divisible by 4 but not by
            // 100, or divisible by 400. A month outside 1..12, such as 13, matches no case and
            // returns 0.
            int numdias = 0;
            switch (mes)
            {
                case (1):
                case (3):
                case (5):
                case (7):
                case (8):
                case (10):
                case (12):
                    numdias = 31;
                    break;
                case (4):
                case (6):
                case (9):
                case (11):
                    numdias = 30;
                    break;
                case (2):
                    if (((anio_actual % 4 == 0) && (anio_actual % 100 != 0)) || (anio_actual % 400 == 0))
                    {
                        numdias = 29;
                    }
                    else
                    {
                        numdias = 28;
                    }
                    break;
            }

            return numdias;
        }


        /// <summary>
        /// Classifies a renewal day against today. It returns 6 unless esRecurrente trims to
        /// exactly "S". It returns 1 when the day is still ahead this month, 2 when it has passed
        /// and fits next month, and 3 when it has passed in December. It returns 4, 5, 7 or 8 when
        /// next month must use its last day, 30, 31, 28 or 29. Callers check esRecurrente for null
        /// before calling.
        /// </summary>
        public int mostrarRenovacion(String esRecurrente, int diaRenovacion)
        {
            int resulr = 0;
            if (esRecurrente.Trim().Equals("S"))
            {
                int mes_actual = System.DateTime.Now.Month;
                int anio_actual = System.DateTime.Now.Year;
                // Month and year come from DateTime.Now and the day from DateTime.Today; both read
                // the local clock.
                int dia_actual = System.DateTime.Today.Day;

                Debug.Log("(ELREVAN)----------------------------MES ACTUAL: " + dia_actual);


                // In February the renewal day is compared with the month's length. A day up to 28
                // (or 29 in a leap year) that is today or earlier gives 2, and a later one gives
                // 1. A larger day, such as 30, gives 2 without any further check.
                if (mes_actual == 2)
                {

                    if (numDiasMes(mes_actual, anio_actual) == 28)
                    {
                        if (diaRenovacion <= 28)
                        {
                            if (diaRenovacion <= dia_actual)
                            {
                                resulr = 2;
                            }
                            else
                            {
                                resulr = 1;
                            }
                        }
                        else
                        {
                            resulr = 2;
                        }

                    }
                    else if (numDiasMes(mes_actual, anio_actual) == 29)
                    {
                        if (diaRenovacion <= 29)
                        {
                            if (diaRenovacion <= dia_actual)
                            {
                                resulr = 2;
                            }
                            else
                            {
                                resulr = 1;
                            }
                        }
                        else
                        {
                            resulr = 2;
                        }


                    }


                }
                else
                {
                    // In a 30-day month, a day up to 30 follows the same rule: today or earlier
                    // gives 2 and later gives 1. Day 31 instead takes a code from next month's
                    // length. April, June, September and November are each followed by a 31-day
                    // month, so that yields 5.
                    if (numDiasMes(mes_actual, anio_actual) == 30)
                    {
                        if (diaRenovacion <= 30)
                        {
                            if (diaRenovacion <= dia_actual)
                            {
                                resulr = 2;
                            }
                            else
                            {
                                resulr = 1;
                            }
                        }
                        else
                        {
                            if (numDiasMes(mes_actual + 1, anio_actual) == 30)
                            {
                                resulr = 4;
                            }
                            else if (numDiasMes(mes_actual + 1, anio_actual) == 31)
                            {
                                resulr = 5;
                            }

                            else if (numDiasMes(mes_actual + 1, anio_actual) == 29)
                            {
                                resulr = 8;
                            }
                            else if (numDiasMes(mes_actual + 1, anio_actual) == 28)
                            {
                                resulr = 7;
                            }
                        }

                    }
                    else if (numDiasMes(mes_actual, anio_actual) == 31)
                    {
                        // In a 31-day month, a day below 31 that is today or earlier rolls over.
                        // December gives 3, and a day longer than next month gives 8 if next month
                        // has 29 days or 7 otherwise; anything else gives 2. The 7 and 8 codes can
                        // only come from January, since every other following month has at least
                        // 30 days. A later day, or day 31, gives 1.
                        if (diaRenovacion < 31)
                        {
                            if (diaRenovacion <= dia_actual)
                            {
                                if (mes_actual == 12)
                                {
                                    resulr = 3;
                                }
                                else if (diaRenovacion > numDiasMes(mes_actual + 1, anio_actual))
                                {
                                    resulr = numDiasMes(mes_actual + 1, anio_actual) == 29 ? 8 : 7;
                                }
                                else
                                {
                                    resulr = 2;
                                }

                            }
                            else
                            {
                                resulr = 1;
                            }
                        }
                        else
                        {
                            resulr = 1;
                        }

                    }
                }

            }
            else
            {
                // Any flag other than "S" after trimming counts as non-recurring and returns 6,
                // which create shows as the plain expiry label with the raw fechaVencimiento.
                resulr = 6;
            }

            return resulr;
        }
    }
}
