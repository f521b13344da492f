/*
 * Builds a circular usage gauge out of 3D GUI children: a ring filled to a percentage, an optional
 * title above it, a centre stack with caption and amount labels or an "infinite" or "free" icon,
 * and square background images. Each create variant builds the Circle first, because
 * ActualDimentions and all title sizing read the circle's size, then adds the title, the centre
 * content and the backgrounds, and finally attaches a BounceAnimation. After layout, correctCenter
 * pushes the children to fixed depths and lifts the title clear of the ring overlay. The fields
 * fontSizeDesc, dthChart and margenlinea are instance state, so a value changed by one create call
 * carries into later calls on the same object. changeMaterial and changeBackground act only on
 * children that a create call has already built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using System.Text.RegularExpressions;
using static Scripts.JsonModels.Operacion.RequestMisConsumos;
using Scripts.DataModels;
using Scripts.MyLibs.MyStyle;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using static Scripts.JsonModels.Operacion.RequestMisConsumosDTHBackground;

namespace Scripts.Controls
{
    /// <summary>
    /// A composite control: every visual part is a child added with AddChildren, and the control's
    /// reported size is the ring alone.
    /// </summary>
    public class DonutChart: MyGameObject
    {
        /// <summary>
        /// The ring itself; created first in every create variant because ActualDimentions and the
        /// title margins depend on it.
        /// </summary>
        Circle circle;
        Images background, infiniteLogo;
        /// <summary>
        /// Public vertical offset, grown by the height of the default-infinite label in create;
        /// starts at zero.
        /// </summary>
        public float margenlinea = 0f;
        VerticalStack chartDetails;
        CybenoWhiteFormLabel txtTittle;
        /// <summary>
        /// Added to the ring width to size both square backgrounds, so they extend 0.025 beyond the
        /// ring on each side.
        /// </summary>
        readonly float borderMargin = 0.05f;
        public TextBox label{ get; private set; }
        public CybenoBlackBoldTextBox title { get; private set; }
        public BounceAnimation anim { get; private set; }
        /// <summary>
        /// Size for the title and for the amount tokens; amount tokens that are not numbers use 1.1
        /// times this.
        /// </summary>
        float _fontSizeDescBig = 0.068f;
        public float fontSizeDescBig
        {
            get
            {
                return _fontSizeDescBig;
            }
            
            set {
                _fontSizeDescBig = value;
            }
        }
        /// <summary>
        /// Size for the caption lines above and below the amount; create, createOnlyText and
        /// createDTH may shrink it, and the shrunken value stays for later labels and later calls.
        /// </summary>
        float _fontSizeDesc = .048f;
        public float fontSizeDesc
        {
            get
            {
                return _fontSizeDesc;
            }

            set
            {
                _fontSizeDesc = value;
            }
        }
        /// <summary>
        /// True when the session is a TV session (create, createFree) or after createDTH; widens
        /// the title to 2.5 times the ring width. createOnlyText reads it but never sets it.
        /// </summary>
        bool dthChart = false;
        Gui3D.Controls.EmptySpace linesBackground = null;
        /// <summary>
        /// Runs after the base layout and only adjusts children that exist. Depths are fixed so
        /// linesBackground (-2.5), infiniteLogo (-3) and chartDetails (-5) keep the same order
        /// along z whatever the layout set.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);

            if (infiniteLogo != null)
            {
                // The logo is also pinned at a small fixed height of 0.04 within its parent.
                infiniteLogo.transform.localPosition = new Vector3(infiniteLogo.transform.localPosition.x,
                                                                    0.04f,
                                                                    -3f);
            }

            if (chartDetails != null)
            {
                chartDetails.transform.localPosition = new Vector3(chartDetails.transform.localPosition.x,
                                                                    chartDetails.transform.localPosition.y,
                                                                    -5f);
            }

            if (linesBackground != null)
            {
                linesBackground.transform.localPosition = new Vector3(linesBackground.transform.localPosition.x,
                                                                    linesBackground.transform.localPosition.y,
                                                                    -2.5f);
            }

            if (txtTittle != null)
            {
                // Shifts the title right by half the amount it is wider than the ring, and up by
                // 0.75 of its font size. Example: title 0.5 wide, ring 0.3 wide, font 0.068 gives
                // a shift of 0.1 right and 0.051 up.
                txtTittle.transform.localPosition = new Vector3(txtTittle.transform.localPosition.x + (txtTittle.ActualDimentions.x - circle.ActualDimentions.x) * 0.5f,
                                                                txtTittle.transform.localPosition.y + txtTittle.FontSize*0.75f,
                                                                txtTittle.transform.localPosition.z);

                #region verificar colision con lienzo
                // linesBackground exists only after create, createFree or createDTH, so a chart
                // built with createOnlyText alone skips this check.
                if (linesBackground != null)
                {
                    // Top edge of the overlay, from its centre plus half its height.
                    float maxY = linesBackground.transform.localPosition.y + (linesBackground.ActualDimentions.y / 2.0f);
                    // Bottom edge of the title.
                    float minMyY = txtTittle.transform.localPosition.y - (txtTittle.ActualDimentions.y / 2.0f);
                    // Overlap test. Example: overlay centred at 0 with height 0.4 gives maxY 0.2;
                    // a title centred at 0.22 with height 0.11 has its bottom at 0.165, so it is
                    // raised by 0.035 plus a 0.01 gap, to 0.265.
                    if (minMyY < maxY)
                    {
                        txtTittle.transform.localPosition = new Vector3(txtTittle.transform.localPosition.x,
                                                                        txtTittle.transform.localPosition.y + (maxY - minMyY) + 0.01f,
                                                                        txtTittle.transform.localPosition.z);
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Returns a copy of the ring's size, so labels and backgrounds outside it are not counted;
        /// reading it before circle exists fails.
        /// </summary>
        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                return new Vector3(circle.ActualDimentions.x, circle.ActualDimentions.y, circle.ActualDimentions.z);
            }
        }
        /// <summary>
        /// Shortest form: no texture, font size 0.1 and no consumption data, so the chart shows
        /// only the ring, the optional title and the backgrounds.
        /// </summary>
        public void create(float percentage, string lblTitulo, string formattedValue)
        {
            create(percentage, lblTitulo, formattedValue, null, 0.1f, null, null);
        }
        public void create(float percentage, string lblTitulo, string formattedValue, string textureImage)
        {
            create(percentage, lblTitulo, formattedValue, textureImage, 0.1f, null, null);
        }
        public void create(float percentage, string lblTitulo, string formattedValue, string textureImage, float fontSize)
        {
            create(percentage, lblTitulo, formattedValue, textureImage, fontSize, null, null);
        }
        /// <summary>
        /// Full build for a consumption record. The amount text and the infinite flag come from
        /// etiqueta when it is given; with etiqueta null no centre stack is built. textureImage,
        /// fontSize and formattedValue are passed through the shorter overloads to this one.
        /// </summary>
        public void create(float percentage, string lblTitulo, string formattedValue, string textureImage, float fontSize, string asignadoLbl, ConsumoGeneral etiqueta)
        {
            dthChart = Session.esCybenoTv != esCybenoTvState.noCybenoTv;
            string btnFormat = string.Empty;
            // Default amount tokens when the record gives no available-amount format.
            string[] formatoCantidadDisponible = new string[] { "0.00" };

            if (etiqueta != null)
            {
                #region Lines
                // Shared plans ("DATOS COMPARTIDOS", "VOZ COMPARTIDOS", "DINERO COMPARTIDOS", "SMS
                // COMPARTIDOS", any case) with at least one secondary line take their amounts from
                // the line marked PRINCIPAL.
                if (etiqueta.tipoConsumo != null && Regex.IsMatch(etiqueta.tipoConsumo.ToUpperInvariant(), "^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$")
                    && etiqueta.lineasSecundarias != null && etiqueta.lineasSecundarias.Count > 0)
                {
                    // First secondary line whose type reads PRINCIPAL in any case; null if none
                    // matches.
                    LineasSecundaria linea = etiqueta.lineasSecundarias.FirstOrDefault(x =>
                                    x.tipoLinea.ToUpperInvariant().Equals("PRINCIPAL"));

                    // A PRINCIPAL line with an empty format leaves the "0.00" default; the
                    // record's own format is used only when no PRINCIPAL line exists.
                    if (linea != null && !string.IsNullOrEmpty(linea.formatoCantidadDisponible))
                    {
                        // Splits on single spaces into tokens shown side by side, e.g. "1.50 GB"
                        // gives "1.50" and "GB".
                        formatoCantidadDisponible = linea.formatoCantidadDisponible.Trim().Split(' ');
                    }
                    else if (linea == null && !string.IsNullOrEmpty(etiqueta.formatoCantidadDisponible))
                    {
                        formatoCantidadDisponible = etiqueta.formatoCantidadDisponible.Trim().Split(' ');
                    }

                    // The initial amount later replaces "@valor" in the bottom caption.
                    btnFormat = linea != null ? linea.formatoCantidadInicial : etiqueta.formatoCantidadInicial;
                }
                else
                {
                    if (!string.IsNullOrEmpty(etiqueta.formatoCantidadDisponible))
                    {
                        formatoCantidadDisponible = etiqueta.formatoCantidadDisponible.Trim().Split(' ');
                    }

                    btnFormat = etiqueta.formatoCantidadInicial;
                }
                #endregion

                // menuPlaceHolder is set only when a record is given, so a null etiqueta leaves
                // any earlier value in place.
                menuPlaceHolder = etiqueta;
            }

            // An infinite percentage starts the chart as unlimited; it is then clamped to 100 so
            // the ring gets a finite fill, and with etiqueta given the flag is recomputed below.
            bool infinite = float.IsInfinity(percentage);
            if (percentage >= 100f)
            {
                percentage = 100f;
            }

            circle = Instantiate<Circle>();
            circle.create(percentage, this);
            AddChildren(circle);

            if (lblTitulo != null)
            {
                txtTittle = Instantiate<CybenoWhiteFormLabel>();
                txtTittle.create(lblTitulo, fontSizeDescBig);
                // Title width is the ring width, or 2.5 times it for TV sessions; its bottom
                // margin lifts it just above the ring, and the right margin depends on the ring
                // width too.
                txtTittle.ActualDimentions = new Vector3(ActualDimentions.x * (dthChart ? 2.5f:1f), 0.11f);
                txtTittle.FontColor = MyStyle.MyColors.grayInput;
                txtTittle.AligmentMode = CCText.AlignmentMode.Left;
                txtTittle.MarginProperty.Bottom = ActualDimentions.y + 0.03f;
                txtTittle.MarginProperty.Right = ActualDimentions.x * 0.48f;

                AddChildren(txtTittle);
            }

            if (etiqueta != null)
            {
                List<ConsumoDetalle> consumoDetalle = etiqueta.consumoDetalle;
                bool infinityDefault = false;
                string defaultTipoConsumo = string.Empty;
                int infinitosActivos = 0;
                int infinitosTotales = 0;

                // Counts the unlimited items to decide whether the chart shows amounts or the
                // infinite icon, and remembers the name of the default unlimited item.
                for (int j = 0; j < (consumoDetalle == null ? 0 : consumoDetalle.Count); j++)
                {
                    // Top-level entries are counted only when tipoAgrupacion is "3": each is
                    // counted in the total, counted as active when flagInfinito is "1", and taken
                    // as the default when flagDefaultInfinito is also "1".
                    if (consumoDetalle[j].flagInfinito != null && consumoDetalle[j].tipoAgrupacion.Equals("3") && consumoDetalle[j].flagInfinito.Equals("1")
                        && "1".Equals(consumoDetalle[j].flagDefaultInfinito))
                    {
                        defaultTipoConsumo = consumoDetalle[j].tipoConsumo;
                        infinityDefault = true;
                        infinitosActivos++;
                        infinitosTotales++;
                    }
                    else
                      if (consumoDetalle[j].flagInfinito != null && consumoDetalle[j].tipoAgrupacion.Equals("3") && consumoDetalle[j].flagInfinito.Equals("1"))
                    {
                        infinitosActivos++;
                        infinitosTotales++;
                    }
                    else
                        if (consumoDetalle[j].tipoAgrupacion.Equals("3"))
                    {
                        infinitosTotales++;
                    }

                    // Nested entries are counted whatever their grouping, but only when both flags
                    // are present. A later default overwrites an earlier one, so the last default
                    // found gives the name.
                    for (int k = 0; k < (consumoDetalle[j].consumoDetalle == null ? 0 : consumoDetalle[j].consumoDetalle.Count); k++)
                    {
                        if (consumoDetalle[j].consumoDetalle[k] != null &&
                            consumoDetalle[j].consumoDetalle[k].flagInfinito != null &&
                            consumoDetalle[j].consumoDetalle[k].flagDefaultInfinito != null)
                        {
                            if (consumoDetalle[j].consumoDetalle[k].flagInfinito.Equals("1") &&
                                consumoDetalle[j].consumoDetalle[k].flagDefaultInfinito.Equals("1"))
                            {
                                defaultTipoConsumo = consumoDetalle[j].consumoDetalle[k].tipoConsumo;
                                infinityDefault = true;
                                infinitosActivos++;
                                infinitosTotales++;
                            }
                            else
                                if (consumoDetalle[j].consumoDetalle[k].flagInfinito.Equals("1"))
                            {
                                infinitosActivos++;
                                infinitosTotales++;
                            }
                            else
                            {
                                infinitosTotales++;
                            }
                        }
                    }
                }

                //if vienen infinitos no se muestra cantidades
                if (etiqueta.flagInfinito.Equals("0"))
                {
                    infinite = false;
                }
                else if (infinityDefault)
                {
                    infinite = true;
                }
                else if(infinitosActivos > 0 && infinitosActivos < infinitosTotales)
                {
                    infinite = false;
                }
                else if(infinitosActivos == infinitosTotales)
                {
                    infinite = true;
                }
                else
                {
                    infinite = false;
                }
                

                if (!infinite)
                {
                    chartDetails = Instantiate<VerticalStack>();
                    // Fixed-size centre area; the three rows below are stacked and centred
                    // vertically in it.
                    chartDetails.ActualDimentions = new Vector3(0.356f, 0.28f, 2f);
                    chartDetails.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
                    AddChildren(chartDetails);

                    // The upper caption text comes from the label model for the main menu screen,
                    // looked up by key.
                    string formatoCantidadInicialEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaArriba").valor.Trim();

                    CybenoWhiteFormLabel lbl;

                    lbl = Instantiate<CybenoWhiteFormLabel>();
                    lbl.create(formatoCantidadInicialEtiqueta, fontSizeDesc);

                    lbl.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDesc);
                    lbl.FontColor = MyStyle.MyColors.grayInput;
                    lbl.AligmentMode = CCText.AlignmentMode.Center;

                    chartDetails.AddChildren(lbl);
                    // Shrinks the caption to fit 0.273 of width by scaling the font by 0.273 over
                    // the measured width. Example: font 0.048 measuring 0.364 wide becomes 0.036.
                    // The new size is stored in fontSizeDesc, so margins and the lower caption use
                    // it too.
                    if (lbl.ccTextYellowDimentions.x > 0.273f)
                    {
                        fontSizeDesc = lbl.FontSize * (0.273f / lbl.ccTextYellowDimentions.x );
                        lbl.FontSize = fontSizeDesc;
                    }
                
                    HorizontalStack horizontal = Instantiate<HorizontalStack>();
                    horizontal.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDescBig);
                    float aDimension = chartDetails.ActualDimentions.x;
                    chartDetails.AddChildren(horizontal);

                    bool isFirst = true;
                    foreach(string format in formatoCantidadDisponible)
                    {
                        lbl = Instantiate<CybenoWhiteFormLabel>();

                        // Commas and dots are removed before parsing, so "1,024.50" counts as a
                        // number and is shown green at the big size; unit words such as "GB" are
                        // shown gray at 1.1 times the size.
                        if (float.TryParse(format.Replace(",", string.Empty).Replace(".", string.Empty), out float result))
                        {
                            lbl.create(format, fontSizeDescBig);

                            lbl.FontColor = MyStyle.MyColors.greenText;
                        }
                        else
                        {
                            lbl.create(format, fontSizeDescBig * 1.1f);

                            // This margin stays only when the unit word is the first token; any
                            // later token has it replaced by 0.02 below.
                            lbl.MarginProperty.Left = fontSizeDesc * 0.3f;
                            lbl.FontColor = MyStyle.MyColors.grayInput;
                        }

                        if (!isFirst)
                        {
                            lbl.MarginProperty.Left = 0.02f;
                        }

                        lbl.AligmentMode = CCText.AlignmentMode.Center;

                        horizontal.AddChildren(lbl);
                        isFirst = false;
                    }
                
                    // If the amount row is wider than the centre area, the whole row is scaled
                    // down evenly. Example: a row 0.45 wide in a 0.356 area is scaled by about
                    // 0.79.
                    if (horizontal.ActualDimentions.x > aDimension)
                    {
                        horizontal.transform.localScale = Vector3.one * (aDimension / horizontal.ActualDimentions.x);
                    }

                    formatoCantidadInicialEtiqueta = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaAbajo").valor.Trim();

                    // The lower caption is skipped when its label text is empty.
                    if (formatoCantidadInicialEtiqueta.Length > 0)
                    {
                        lbl = Instantiate<CybenoWhiteFormLabel>();
                        // Puts the initial amount where "@valor" appears and appends asignadoLbl
                        // after a space when it is given.
                        lbl.create(formatoCantidadInicialEtiqueta.Replace("@valor", btnFormat) + (!string.IsNullOrEmpty(asignadoLbl) ? " " + asignadoLbl : string.Empty), fontSizeDesc);

                        lbl.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDesc);
                        lbl.FontColor = MyStyle.MyColors.grayInput;
                        lbl.AligmentMode = CCText.AlignmentMode.Center;

                        chartDetails.AddChildren(lbl);
                    }                                
                }
                else
                {
                    // Unlimited case: the centre stack shows the infinite icon and, when a default
                    // item was found, its name.
                    chartDetails = Instantiate<VerticalStack>();
                    chartDetails.ActualDimentions = new Vector3(0.356f, 0.28f, 2f);
                    chartDetails.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
                    AddChildren(chartDetails);

                    infiniteLogo = Instantiate<Gui3D.Controls.Images>();
                    infiniteLogo.ActualDimentions = new Vector3(0.15f, 0.15f, 0.1f);
                    infiniteLogo.MarginProperty.Bottom = ActualDimentions.y * 0.1f;
                    infiniteLogo.setBackground("Textures/ElrevanTextures/Icons/infinito", true);
                    chartDetails.AddChildren(infiniteLogo);

                    if (defaultTipoConsumo.CompareTo(string.Empty) != 0)
                    {
                        CybenoWhiteFormLabel infinityTitle = Instantiate<CybenoWhiteFormLabel>();
                        // Names longer than 25 characters are cut to 25 and get "..." appended,
                        // e.g. 30 characters become 28.
                        if(defaultTipoConsumo.Length > 25)
                        {
                            string placeHolder2 = defaultTipoConsumo.Remove(25);
                            defaultTipoConsumo = placeHolder2 + "...";
                        }                     
                        infinityTitle.create(defaultTipoConsumo, fontSizeDescBig);
                        infinityTitle.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x * 2.0f, fontSizeDesc * 1.3f);
                        infinityTitle.MarginProperty.Left = fontSizeDesc * 0.3f;
                        infinityTitle.FontColor = MyStyle.MyColors.grayInput;
                        infinityTitle.AligmentMode = CCText.AlignmentMode.Center;
                        chartDetails.AddChildren(infinityTitle);
                        // Adds the height given to the name label to margenlinea.
                        margenlinea = margenlinea + fontSizeDesc * 1.3f;

                    }
                }
            }
            background = Instantiate<Images>();
            // Square background: both sides use the ring's width plus borderMargin.
            background.ActualDimentions = new Vector3(circle.ActualDimentions.x + borderMargin, circle.ActualDimentions.x + borderMargin, 0.04f);
            background.setBackground("Textures/ElrevanTextures/Other/graphBackground", true);
            AddChildren(background);

            linesBackground = Instantiate<Gui3D.Controls.EmptySpace>();
            // The overlay has the same size as the background and is the element correctCenter
            // keeps the title above.
            linesBackground.ActualDimentions = background.ActualDimentions;
            linesBackground.setBackground("Textures/ElrevanTextures/Other/circuloEncima", true);
            AddChildren(linesBackground);

            // Each create call adds its own BounceAnimation component and stores the newest in
            // anim.
            anim = gameObject.AddComponent<BounceAnimation>();
        }
        public void createOnlyText(string lblTitulo)
        {
            createOnlyText(lblTitulo, null);
        }
        /// <summary>
        /// Text-only chart: the ring is empty (0 percent) and the centre always shows the captions
        /// and amount tokens, enlarged by scaleTextMultiplier; no infinite logic runs here.
        /// </summary>
        public void createOnlyText(string lblTitulo, ConsumoGeneral etiqueta)
        {           
            circle = Instantiate<Circle>();
            circle.create(0, this);
            AddChildren(circle);

            if (lblTitulo != null)
            {
                txtTittle = Instantiate<CybenoWhiteFormLabel>();
                txtTittle.create(lblTitulo, fontSizeDescBig);
                // dthChart is not set in this method, so the title width uses whatever value an
                // earlier call left (false by default).
                txtTittle.ActualDimentions = new Vector3(ActualDimentions.x * (dthChart ? 2.5f : 1f), 0.11f);
                txtTittle.FontColor = MyStyle.MyColors.grayInput;
                txtTittle.AligmentMode = CCText.AlignmentMode.Left;
                txtTittle.MarginProperty.Bottom = ActualDimentions.y + 0.03f;
                txtTittle.MarginProperty.Right = ActualDimentions.x * 0.48f;

                AddChildren(txtTittle);
            }

            string btnFormat = string.Empty;
            string[] formatoCantidadDisponible = new string[] { "0.00" };

            if (etiqueta != null)
            {
                // Unlike create, the shared-plan rules are not applied; only the record's own
                // formats are used.
                if (!string.IsNullOrEmpty(etiqueta.formatoCantidadDisponible))
                {
                    formatoCantidadDisponible = etiqueta.formatoCantidadDisponible.Trim().Split(' ');
                }

                menuPlaceHolder = etiqueta;
                btnFormat = etiqueta.formatoCantidadInicial;
            }


            chartDetails = Instantiate<VerticalStack>();
            // Slightly wider than the other variants' centre area (0.38 instead of 0.356) and
            // pulled up by a negative top margin.
            chartDetails.ActualDimentions = new Vector3(0.38f, 0.28f, 2f);
            chartDetails.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            chartDetails.MarginProperty.Top = -0.065f;

            AddChildren(chartDetails);

            CybenoWhiteFormLabel lbl;
            HorizontalStack horizontal;
            string lblFormat;

            // Every text size in this method is multiplied by 1.3.
            float scaleTextMultiplier = 1.3f;

            lblFormat = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaArriba").valor.Trim();

            lbl = Instantiate<CybenoWhiteFormLabel>();
            lbl.create(lblFormat, fontSizeDesc * scaleTextMultiplier);

            lbl.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDesc);
            lbl.FontColor = MyStyle.MyColors.grayInput;
            lbl.AligmentMode = CCText.AlignmentMode.Center;

            chartDetails.AddChildren(lbl);

            // Same fit-to-0.273-width shrink as create; the label is then set to the stored
            // fontSizeDesc times the 1.3 multiplier.
            if (lbl.ccTextYellowDimentions.x > 0.273f)
            {
                fontSizeDesc = lbl.FontSize * (0.273f / lbl.ccTextYellowDimentions.x);
                lbl.FontSize = fontSizeDesc * scaleTextMultiplier;

            }

            horizontal = Instantiate<HorizontalStack>();
            horizontal.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDescBig);
            float aDimension = chartDetails.ActualDimentions.x;
            chartDetails.AddChildren(horizontal);

            bool isFirst = true;
            foreach (string format in formatoCantidadDisponible)
            {
                lbl = Instantiate<CybenoWhiteFormLabel>();

                // Numeric tokens (after removing commas and dots) are green, other tokens gray and
                // larger, as in create, all times 1.3.
                if(float.TryParse(format.Replace(",", string.Empty).Replace(".", string.Empty), out float result))
                {
                    lbl.create(format, fontSizeDescBig * scaleTextMultiplier);

                    lbl.FontColor = MyStyle.MyColors.greenText;
                }
                else
                {
                    lbl.create(format, fontSizeDescBig * 1.1f * scaleTextMultiplier);

                    lbl.MarginProperty.Left = fontSizeDesc * 0.3f;
                    lbl.FontColor = MyStyle.MyColors.grayInput;
                }

                if(!isFirst)
                {
                    lbl.MarginProperty.Left = 0.02f;
                }

                lbl.AligmentMode = CCText.AlignmentMode.Center;

                horizontal.AddChildren(lbl);

                isFirst = false;
            }
            


            if (horizontal.ActualDimentions.x > aDimension)
            {
                horizontal.transform.localScale = Vector3.one * (aDimension / horizontal.ActualDimentions.x);
            }

            // An "INTEGRAL" record (exact, case-sensitive match) uses a different bottom caption
            // key, and that caption gets no "@valor" replacement.
            bool isIntegral = etiqueta != null && etiqueta.tipoConsumo != null && etiqueta.tipoConsumo.Equals("INTEGRAL");
            
            if (isIntegral)
            {
                lblFormat = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaAbajoIntegral").valor.Trim();
            }
            else
            {
                lblFormat = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaAbajo").valor.Trim();
            }
            

            if (lblFormat.Length > 0)
            {
                lbl = Instantiate<CybenoWhiteFormLabel>();
                lbl.create(!isIntegral ? lblFormat.Replace("@valor", btnFormat) : lblFormat, fontSizeDesc * scaleTextMultiplier);

                // The caption height is at least the measured text height, so a caption that wraps
                // is not cut to one line.
                lbl.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, Mathf.Max(fontSizeDesc, lbl.ccTextYellowDimentions.y));
                lbl.FontColor = MyStyle.MyColors.grayInput;
                lbl.AligmentMode = CCText.AlignmentMode.Center;

                chartDetails.AddChildren(lbl);
            }
            

            AddChildren(chartDetails);

            // No texture is set on this background and no overlay is created here.
            background = Instantiate<Images>();
            background.ActualDimentions = new Vector3(circle.ActualDimentions.x + borderMargin, circle.ActualDimentions.y + borderMargin, 0.04f);
            AddChildren(background);

            anim = gameObject.AddComponent<BounceAnimation>();
        }


        /// <summary>
        /// Free-service chart: a full ring with a free-service icon in place of amounts.
        /// </summary>
        public void createFree(string lblTitulo, string formattedValue)
        {
            createFree(lblTitulo, formattedValue, null, 0.1f, null);
        }

        public void createFree(string lblTitulo, string formattedValue, string textureImage, float fontSize)
        {
            createFree(lblTitulo, formattedValue, textureImage, fontSize, null);
        }

        /// <summary>
        /// formattedValue, textureImage and fontSize are not read by this overload.
        /// </summary>
        public void createFree(string lblTitulo, string formattedValue, string textureImage, float fontSize, ConsumoGeneral etiqueta)
        {
            dthChart = Session.esCybenoTv != esCybenoTvState.noCybenoTv;
            if (etiqueta != null)
            {
                menuPlaceHolder = etiqueta;
            }

            // A full ring, fixed at 100 percent.
            float percentage = 100f;

            circle = Instantiate<Circle>();
            circle.create(percentage, this);
            AddChildren(circle);

            // The icon is added directly to the control rather than to a centre stack;
            // correctCenter later pins it at height 0.04 and depth -3.
            infiniteLogo = Instantiate<Gui3D.Controls.Images>();
            infiniteLogo.ActualDimentions = new Vector3(0.15f, 0.15f, 0.1f);


            // Here an empty title is skipped as well as a null one.
            if (!string.IsNullOrEmpty(lblTitulo))
            {
                txtTittle = Instantiate<CybenoWhiteFormLabel>();
                txtTittle.create(lblTitulo, fontSizeDescBig);
                txtTittle.ActualDimentions = new Vector3(ActualDimentions.x * (dthChart ? 2.5f : 1f), 0.11f);
                txtTittle.FontColor = MyStyle.MyColors.grayInput;
                txtTittle.AligmentMode = CCText.AlignmentMode.Left;
                txtTittle.MarginProperty.Bottom = ActualDimentions.y + 0.03f;
                txtTittle.MarginProperty.Right = ActualDimentions.x * 0.48f;

                AddChildren(txtTittle);
            }

            infiniteLogo.setBackground("Textures/ElrevanTextures/Icons/iconGratuitoVerde", true);
            AddChildren(infiniteLogo);

            background = Instantiate<Images>();
            background.ActualDimentions = new Vector3(circle.ActualDimentions.x + borderMargin, circle.ActualDimentions.y + borderMargin, 0.04f);
            background.setBackground("Textures/ElrevanTextures/Other/graphBackground", true);
            AddChildren(background);

            linesBackground = Instantiate<Gui3D.Controls.EmptySpace>();
            linesBackground.ActualDimentions = background.ActualDimentions;
            linesBackground.setBackground("Textures/ElrevanTextures/Other/circuloEncima", true);
            AddChildren(linesBackground);

            anim = gameObject.AddComponent<BounceAnimation>();
        }

        /// <summary>
        /// Subscription chart that shows days instead of amounts, always with the title when the
        /// promotion text exists.
        /// </summary>
        public void createDTH(string texture, SuscripcionesActivasMTH consumo)
        {
            createDTH(texture, consumo, true);
        }
        public void createDTH(string texture, SuscripcionesActivasMTH consumo, bool showTitle)
        {
            // Forces the wide (2.5 times) title layout whatever the session is.
            dthChart = true;
            string btnFormat = string.Empty;
            // The day-count text from MyHelpers.formatDiasDTH is split on spaces into tokens, like
            // the amount format in create.
            string[] formatoCantidadDisponible = MyHelpers.formatDiasDTH(consumo.totalDiasDisponibles).Split(' ');

            btnFormat = MyHelpers.formatDiasDTH(consumo.totalDias);

            // Fraction of days left, e.g. 12 of 30 gives 40. A total of zero with days left gives
            // infinity, which the clamp turns into 100; zero over zero gives NaN, which the clamp
            // does not change.
            float percentage = (float)consumo.totalDiasDisponibles / ((float)consumo.totalDias) * 100.0f;
            if (percentage >= 100f)
            {
                percentage = 100f;
            }

            circle = Instantiate<Circle>();
            circle.create(percentage, this);
            AddChildren(circle);

            if (showTitle && consumo.promotion != null)
            {
                txtTittle = Instantiate<CybenoWhiteFormLabel>();
                txtTittle.create(consumo.promotion, fontSizeDescBig);
                txtTittle.ActualDimentions = new Vector3(ActualDimentions.x * 2.5f, 0.11f);
                txtTittle.FontColor = MyStyle.MyColors.grayInput;
                txtTittle.AligmentMode = CCText.AlignmentMode.Left;
                txtTittle.MarginProperty.Bottom = ActualDimentions.y + 0.03f;
                txtTittle.MarginProperty.Right = ActualDimentions.x * 0.48f;

                AddChildren(txtTittle);
            }

            chartDetails = Instantiate<VerticalStack>();
            chartDetails.ActualDimentions = new Vector3(0.356f, 0.28f, 2f);
            chartDetails.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            AddChildren(chartDetails);

            CybenoWhiteFormLabel lbl;
            HorizontalStack horizontal;
            string lblFormat;
            lblFormat = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaArriba").valor.Trim();

            lbl = Instantiate<CybenoWhiteFormLabel>();
            // Created at 0.1 and then set to fontSizeDesc; unlike the other variants, this
            // caption's area size is not set.
            lbl.create(lblFormat, 0.1f);
            lbl.FontSize = fontSizeDesc;
            lbl.FontColor = MyStyle.MyColors.grayInput;
            lbl.AligmentMode = CCText.AlignmentMode.Center;

            chartDetails.AddChildren(lbl);
            // Same fit-to-0.273-width shrink, stored into fontSizeDesc for the rest of the build.
            if (lbl.ccTextYellowDimentions.x > 0.273f)
            {
                fontSizeDesc = lbl.FontSize * (0.273f / lbl.ccTextYellowDimentions.x);
                lbl.FontSize = fontSizeDesc;
            }

            horizontal = Instantiate<HorizontalStack>();
            horizontal.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDescBig);
            float aDimension = chartDetails.ActualDimentions.x;
            chartDetails.AddChildren(horizontal);

            bool isFirst = true;
            foreach (string format in formatoCantidadDisponible)
            {
                lbl = Instantiate<CybenoWhiteFormLabel>();

                // Numeric tokens are green at the big size; word tokens such as a unit are gray at
                // 1.1 times.
                if(float.TryParse(format.Replace(",", string.Empty).Replace(".", string.Empty), out float result))
                {
                    lbl.create(format, fontSizeDescBig);

                    lbl.FontColor = MyStyle.MyColors.greenText;
                }
                else
                {
                    lbl.create(format, fontSizeDescBig * 1.1f);

                    lbl.MarginProperty.Left = fontSizeDesc * 0.3f;
                    lbl.FontColor = MyStyle.MyColors.grayInput;
                }

                if(!isFirst)
                {
                    lbl.MarginProperty.Left = 0.02f;
                }

                lbl.AligmentMode = CCText.AlignmentMode.Center;

                horizontal.AddChildren(lbl);
                isFirst = false;
            }

            // Scales the day row down evenly when it is wider than the centre area.
            if (horizontal.ActualDimentions.x > aDimension)
            {
                horizontal.transform.localScale = Vector3.one * (aDimension / horizontal.ActualDimentions.x);
            }

            lblFormat = new EtiquetasModel(CodPantalla.menuPrincipal, "consumosGraficaLineaAbajo").valor.Trim();

            if (lblFormat.Length > 0)
            {
                lbl = Instantiate<CybenoWhiteFormLabel>();
                // "@valor" is replaced with the formatted total day count.
                lbl.create(lblFormat.Replace("@valor", btnFormat), fontSizeDesc);

                lbl.ActualDimentions = new Vector3(chartDetails.ActualDimentions.x, fontSizeDesc);
                lbl.FontColor = MyStyle.MyColors.grayInput;
                lbl.AligmentMode = CCText.AlignmentMode.Center;

                chartDetails.AddChildren(lbl);
            }

            background = Instantiate<Images>();
            background.ActualDimentions = new Vector3(circle.ActualDimentions.x + borderMargin, circle.ActualDimentions.x + borderMargin, 0.04f);
            background.setBackground("Textures/ElrevanTextures/Other/graphBackground", true);
            AddChildren(background);

            linesBackground = Instantiate<Gui3D.Controls.EmptySpace>();
            linesBackground.ActualDimentions = background.ActualDimentions;
            linesBackground.setBackground("Textures/ElrevanTextures/Other/circuloEncima", true);
            AddChildren(linesBackground);

            anim = gameObject.AddComponent<BounceAnimation>();
        }
        /// <summary>
        /// Passes the material to the ring; call it only after a create method has built the ring.
        /// </summary>
        public void changeMaterial(Material material)
        {
            circle.changeMaterial(material);
        }
        /// <summary>
        /// No effect until a create method has built the background. After the texture is set, the
        /// background's game object and this object's layer are passed to
        /// Helpers.setLayerRecursively.
        /// </summary>
        public void changeBackground(string texture)
        {
            if (background != null)
            {
                background.setBackground(texture, true);
                Helpers.setLayerRecursively(background.gameObject, gameObject.layer);
            }
        }
    }
}
