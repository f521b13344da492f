/*
 * Builds a family-plan screen for one allowance type (data, minutes, SMS or money) from a
 * ConsumoGeneral. It stacks five kinds of rows into one Menu, top to bottom in the order they are
 * added: a title with the starting amount, a legend, a two-colour split bar, a distribution
 * heading with an optional edit button, and one bar per listed line. The legend and split bar have
 * two modes. An individual plan compares the main line with the secondary lines, while a "GRUPAL"
 * distribution compares consumed with available. The edit button fetches data-sharing info and
 * then opens EditarDistribucionPlanesFamiliaPage with the matching bonus and the step size worked
 * out here.
 */
using System;
using UnityEngine;
using System.Linq;
using Gui3D;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion.DataSharing;
using static Scripts.JsonModels.Operacion.RequestMisConsumos;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
    public class PlanesFamiliaPage : MyPage
    {
        /// <summary>
        /// The explicit values 0 to 3 fix each allowance type's integer value, so casts to and from
        /// int stay stable.
        /// </summary>
        public enum TipoBolsa { Datos = 0, Minutos = 1, SMS = 2, Dinero = 3 }
        /// <summary>
        /// Font size for the section titles and the big figures; the small captions use fontSize.
        /// </summary>
        private float largeFontSize = 0.07f;

        /// <summary>
        /// Fraction of the page width that rows and bars use, so 0.92 leaves 8% of the width as
        /// side margin.
        /// </summary>
        private float margin = 0.92f;
        private float fontSize = 0.045f;
        /// <summary>
        /// Bar colour for the line whose tipoLinea is "PRINCIPAL"; every other line uses sec.
        /// </summary>
        private Color colorPrin = MyColors.purple;
        private Color sec = MyColors.blue;
        private Color originalBackground = MyColors.lightGray;

        public PlanesFamiliaPage()
            : base()
        {

        }

        /// <summary>
        /// Must be called once after instantiation; it builds the whole page and centres it.
        /// consumo is read before any null check, so it must not be null.
        /// </summary>
        public void create(ConsumoGeneral consumo, TipoBolsa tipo)
        {
            PantallaModel pantalla = new PantallaModel(CodPantalla.planesFamilia);
            init(pantalla.getEtiqueta("tituloPlanesFamilia").valor);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            string titulo = string.Empty;
            int step = 0;
            switch (tipo)
            {
                case TipoBolsa.Datos:
                    titulo = pantalla.getEtiqueta("tituloDatosContratados").valor;
                    // The range string is parsed with the invariant culture and truncated by the
                    // int cast, so "1024.7" gives 1024. A null string converts to 0, while
                    // non-numeric text throws FormatException.
                    step = (int)Convert.ToDouble(consumo.rangoDistribucionDatos, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    break;
                case TipoBolsa.Dinero:
                    titulo = pantalla.getEtiqueta("tituloDineroContratados").valor;
                    step = (int)Convert.ToDouble(consumo.rangoDistribucionDinero, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    break;
                case TipoBolsa.Minutos:
                    titulo = pantalla.getEtiqueta("tituloMinutosContratados").valor;
                    step = (int)Convert.ToDouble(consumo.rangoDistribucionVoz, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    break;
                case TipoBolsa.SMS:
                    titulo = pantalla.getEtiqueta("tituloSmsContratados").valor;
                    step = (int)Convert.ToDouble(consumo.rangoDistribucionSMS, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    break;
            }

            // A zero step, from a null, "0" or fractional value such as "0.4", becomes 1 so the
            // edit page always gets a positive increment.
            if (step == 0)
            {
                step = 1;
            }


            // First row: the allowance title followed by the formatted starting amount, both in
            // the large font.
            HorizontalStack hStack = MyGameObject.Instantiate<HorizontalStack>();
            CybenoBoldWhiteTextBox tipoBono = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            tipoBono.create(titulo, this.largeFontSize);
            tipoBono.FontColor = MyColors.darkGrayText;
            hStack.AddChildren(tipoBono);

            CybenoWhiteTextBox totalConsumido = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            // The amount box is given half the page width.
            totalConsumido.create(consumo.formatoCantidadInicial, this.ActualDimentions.x / 2f, 0, 0);
            totalConsumido.FontSize = largeFontSize;
            totalConsumido.MarginProperty.Left = 0.02f;
            totalConsumido.FontColor = MyColors.barGray;
            hStack.AddChildren(totalConsumido);

            hStack.MarginProperty.Top = Margins.MARGIN_TOP;
            hStack.ActualDimentions = new Vector3(this.ActualDimentions.x * margin, hStack.ActualDimentions.y, hStack.ActualDimentions.z);
            hStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            menu.Add(hStack);

            // Second row: a legend made of a knob icon above a figure and its caption, purple for
            // the first entry and blue for the second.
            hStack = MyGameObject.Instantiate<HorizontalStack>();

            EmptySpace iconoPrincipal = MyGameObject.Instantiate<EmptySpace>();
            iconoPrincipal.ActualDimentions = new Vector3(0.035f, 0.035f);
            iconoPrincipal.setBackground("Textures/ElrevanTextures/Button/mapKnobPurple", true);
            iconoPrincipal.MarginProperty.Bottom = 0.02f;

            hStack.AddChildren(iconoPrincipal);

            VerticalStack vStack = MyGameObject.Instantiate<VerticalStack>();
            tipoBono = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();

            // Any tipoDistribucion other than exactly "GRUPAL" counts as an individual plan with a
            // main line and secondary lines.
            bool principal = true;
            if (consumo != null && !string.IsNullOrEmpty(consumo.tipoDistribucion) && consumo.tipoDistribucion.Equals("GRUPAL"))
            {
                principal = false;
            }

            // The figure's width is 40% of the content width minus the icon width. With a page
            // width of 1 this is 1 × 0.92 × 0.4 − 0.035 = 0.333.
            tipoBono.create(principal ? consumo.formatoContratadoLineaPrincipal : consumo.formatoCantidadConsumida, this.ActualDimentions.x * margin * 0.4f - iconoPrincipal.ActualDimentions.x, 0, 0);
            tipoBono.FontColor = MyColors.purple;
            tipoBono.FontSize = this.largeFontSize;
            vStack.AddChildren(tipoBono);

            totalConsumido = MyGameObject.Instantiate<CybenoWhiteTextBox>();
            totalConsumido.create(principal ? pantalla.getEtiqueta("lineaPrincipal").valor : pantalla.getEtiqueta("consumoGrupal").valor, 0.1f, 0, 0);
            totalConsumido.AligmentMode = CCText.AlignmentMode.Center;
            totalConsumido.FontSize = fontSize;

            totalConsumido.FontColor = MyColors.barGray;

            vStack.AddChildren(totalConsumido);
            vStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
            vStack.MarginProperty.Left = 0.02f;

            vStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            hStack.AddChildren(vStack);

            // The blue second legend entry is added only for individual plans, so a group plan
            // shows a single purple entry.
            if (principal)
            {
                iconoPrincipal = MyGameObject.Instantiate<EmptySpace>();
                iconoPrincipal.ActualDimentions = new Vector3(0.035f, 0.035f);
                iconoPrincipal.setBackground("Textures/ElrevanTextures/Button/mapKnob", true);
                iconoPrincipal.MarginProperty.Bottom = 0.02f;

                hStack.AddChildren(iconoPrincipal);

                vStack = MyGameObject.Instantiate<VerticalStack>();
                tipoBono = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();

                tipoBono.create(principal ? consumo.formatoContratadoLineaSecundaria : consumo.formatoCantidadDisponible, this.ActualDimentions.x * margin * 0.4f - iconoPrincipal.ActualDimentions.x, 0, 0);
                tipoBono.FontColor = MyColors.blue;
                tipoBono.FontSize = this.largeFontSize;
                vStack.AddChildren(tipoBono);

                totalConsumido = MyGameObject.Instantiate<CybenoWhiteTextBox>();
                totalConsumido.create(pantalla.getEtiqueta("lineasSecundarias").valor, 0.1f, 0, 0);
                totalConsumido.AligmentMode = CCText.AlignmentMode.Center;
                totalConsumido.FontSize = fontSize;

                totalConsumido.FontColor = MyColors.barGray;

                vStack.AddChildren(totalConsumido);
                vStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                vStack.MarginProperty.Left = 0.02f;

                vStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
                hStack.AddChildren(vStack);
            }

            // The legend row is limited to 80% of the content width.
            hStack.ActualDimentions = new Vector3(this.ActualDimentions.x * margin * 0.8f, hStack.ActualDimentions.y, hStack.ActualDimentions.z);
            hStack.MarginProperty.Top = Margins.MARGIN_TOP;
            hStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            menu.Add(hStack);

            // These parse with the invariant culture, like step above. A value that fails to parse
            // counts as 1, so with both failing the bar shows 50%.
            double part1;
            if (!double.TryParse(principal ? consumo.contratadoLineaPrincipal : consumo.cantidadConsumida, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out part1))
            {
                part1 = 1;
            }

            double part2;
            if (!double.TryParse(principal ? consumo.contratadoLineaSecundaria : consumo.cantidadDisponible, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out part2))
            {
                part2 = 1;
            }

            MyBar bar = MyGameObject.Instantiate<MyBar>();
            // The purple share is part1 / (part1 + part2) as a truncated percentage. For example,
            // 3 and 1 give 75, and 2 and 1 give 66.
            bar.create(MyColors.purple, MyColors.blue, this.ActualDimentions.x * margin, 0.07f, (int)(100.0 * (part1 / (part1 + part2))), true);
            bar.MarginProperty.Top = Margins.MARGIN_TOP;

            menu.Add(bar);

            // Fourth row: the distribution heading, sharing its row with the edit button when that
            // button is shown.
            hStack = MyGameObject.Instantiate<HorizontalStack>();
            tipoBono = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            tipoBono.create(pantalla.getEtiqueta("tituloDistribucion").valor, this.ActualDimentions.x * margin * 0.5f, 0, 0);
            tipoBono.FontColor = MyColors.darkGrayText;
            tipoBono.FontSize = this.largeFontSize;
            hStack.AddChildren(tipoBono);

            //Verificar permiso 
           

            if (!Session.esUsuarioEmpresas)
            {
                // Inner stack taking the right half of the heading row, so the button sits at the
                // far right.
                HorizontalStack hStack_ = MyGameObject.Instantiate<HorizontalStack>();

                MyColorButton btnBlue = MyGameObject.Instantiate<MyColorButton>();
                btnBlue.create(pantalla.getEtiqueta("btnEditar").valor, MyColors.green, Color.white, 0.21f, 0.065f, fontSize);
                btnBlue.createColiderBackground();
                btnBlue.MarginProperty.Left = 0.02f;
                // Each tap starts a new request whose callback opens the edit page. Nothing opens
                // if the response has no root object or no bonus matches.
                btnBlue.TapEvent += (MyGameObject sender, System.EventArgs eventArgs) =>
                {
                    RequestDataSharingObtenerInfo requestInfo = null;
                    System.Action action = () =>
                    {
                        // The callback reads the captured requestInfo, which is assigned only
                        // after the constructor returns. If the callback ran inside the
                        // constructor, the variable would still be null and nothing would happen.
                        if (
                            requestInfo != null
                            && requestInfo.rootObject != null
                            && requestInfo != null
                            && requestInfo.rootObject != null)
                        {
                            Scripts.JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.RootObject info = (Scripts.JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.RootObject)requestInfo.rootObject;
                            // Picks the bonus whose code matches the codes of the first detail
                            // entry with grouping "3" and non-empty codes. If no such entry
                            // exists, no bonus is picked.
                            var detalleBono = consumo.consumoDetalle.FirstOrDefault(bono => bono.tipoAgrupacion.Equals("3")
                                        && !string.IsNullOrEmpty(bono.codigosTipBonos));
                            // The bonus code is matched with an exact, case-sensitive string
                            // comparison against each bonusList entry.
                            Scripts.JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.BonusList bonoData = detalleBono == null ? null :
                                info.infoDataSharing.bonusList.FirstOrDefault(x => x.bonus.Equals(detalleBono.codigosTipBonos));

                            if (bonoData != null)
                            {
                                EditarDistribucionPlanesFamiliaPage edit = MyGameObject.Instantiate<EditarDistribucionPlanesFamiliaPage>();
                                // tipo and step pass through unchanged, so the edit page uses the
                                // same allowance type and increment as this screen.
                                edit.create(tipo, bonoData, step);
                                Navigation.navigateForwardTo(edit);
                            }
                        }
                    };

                    requestInfo = new RequestDataSharingObtenerInfo(Urls.getUrlDataSharingObtenerInfo(), action, pantalla.getEtiqueta("msgCargando").valor);
                };

                hStack_.AddChildren(btnBlue);
                hStack_.ActualDimentions = new Vector3(this.ActualDimentions.x * margin * 0.5f, hStack.ActualDimentions.y, hStack.ActualDimentions.z);
                hStack_.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
                hStack.AddChildren(hStack_);    
            }

            // The heading row spans the full content width and gets twice the usual top margin.
            hStack.ActualDimentions = new Vector3(this.ActualDimentions.x * margin, hStack.ActualDimentions.y, hStack.ActualDimentions.z);
            hStack.MarginProperty.Top = Margins.MARGIN_TOP * 2;
            hStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            hStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            menu.Add(hStack);

            // Adds one bar per secondary-line entry in list order, despite the list's name. Any
            // entry whose tipoLinea is "PRINCIPAL" is drawn in the main colour.
            if (consumo.lineasSecundarias != null && consumo.lineasSecundarias.Count > 0)
            {
                foreach (var linea in consumo.lineasSecundarias)
                {
                    if (linea == null || linea.tipoLinea == null)
                    {
                        continue;
                    }

                    bool principalLinea = linea.tipoLinea.Equals("PRINCIPAL");
                    float consumido = 0;
                    float total = 0;
                    float porcUsado = 0;
                    // A failed float.TryParse leaves its output at 0, so unparsable consumption
                    // counts as nothing used.
                    float.TryParse(linea.cantidadConsumida, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out consumido);
                    float.TryParse(linea.cantidadInicial, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out total);
                    // A total of 0, whether real or from a failed parse, is replaced by 1 so the
                    // division cannot be by zero.
                    if (total == 0)
                        total = 1;

                    // Example: 250 used of 1000 gives 25, which is passed as the fill value
                    // against a maximum of 100.
                    porcUsado = (consumido / total) * 100;

                    PlanesFamiliaBarContainer bar_ = MyGameObject.Instantiate<PlanesFamiliaBarContainer>();
                    // Null phone or amount strings are replaced with empty text before they reach
                    // the bar. The bar width is the content width minus 0.42.
                    bar_.createDiscrete(principalLinea ? colorPrin : sec, principalLinea ? colorPrin : sec, originalBackground, false,
                        linea.numTelefono != null ? linea.numTelefono : string.Empty,
                        linea.formatoCantidadConsumida != null ? linea.formatoCantidadConsumida : string.Empty,
                        linea.formatoCantidadInicial != null ? linea.formatoCantidadInicial : string.Empty,
                        ActualDimentions.x * margin - 0.42f, 0.05f, fontSize, (int)(porcUsado), 100);
                    bar_.MarginProperty.Top = Margins.MARGIN_TOP * 2;

                    menu.Add(bar_);
                }
            }

            this.AddChildren(menu);
            // Centring runs after the menu is attached, so it works on the finished layout.
            this.correctCenter(false);
        }

    }
}
