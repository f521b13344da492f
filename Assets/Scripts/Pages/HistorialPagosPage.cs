/*
 * Shows the payment history as a page: an instruction text, then either a no-results message or a
 * vertically scrolling list with one block per historical charge. create builds everything from a
 * RootObject and keeps the menu and the instruction label in fields. activateAll later uses those
 * fields to move the label, and title when it is set, onto the layer of the menu's child named
 * Scrollable. Each charge block is a lollipop bar beside a stack holding the destination phone and
 * six label-value rows. Until create has run, menu is null and activateAll adds nothing to the
 * base activation.
 */
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using UnityEngine.EventSystems;
using Scripts.MyLibs.MyStyle;
using Scripts.DataModels;
using Scripts.Controls;
using static Scripts.JsonModels.Operacion.RequestConsultarHistoricoPagos;

namespace Scripts.Pages
{
    public class HistorialPagosPage : MyPage
    {
        /// <summary>
        /// Set by create; activateAll searches its children for the scrollable and skips its layer
        /// work while this is null.
        /// </summary>
        private Menu menu;
        private readonly Title title;
        /// <summary>
        /// Keeps the instruction text box made in create, so activateAll can move it to the
        /// scrollable's layer.
        /// </summary>
        private CybenoBlackTextBox descripcionLabel;

        public HistorialPagosPage()
            : base()
        {
        }

        /// <summary>
        /// After the base activation, copies the scrollable object's layer onto the label controls,
        /// recursing through their children. If menu is null or has no child named Scrollable,
        /// nothing beyond base.activateAll happens.
        /// </summary>
        public override void activateAll()
        {
            base.activateAll();

            const string SCROLLABLE_NAME = "Scrollable";
            // transform.Find matches by child name, and its result is tested through Unity's
            // object-to-bool conversion, which is false when no child matched.
            if (menu != null && menu.transform.Find(SCROLLABLE_NAME))
            {
                var scrollableObject = menu.transform.Find(SCROLLABLE_NAME).gameObject;
                if (title != null)
                {
                    Helpers.setLayerRecursively(title.gameObject, scrollableObject.layer);
                }
                if (descripcionLabel != null)
                {
                    Helpers.setLayerRecursively(descripcionLabel.gameObject, scrollableObject.layer);
                }
            }
        }

        public void create(RootObject rootObject)
        {
            PantallaModel pantalla = new PantallaModel(CodPantalla.historialPagos);
            // The page text comes from the subMenuPage labels, while every label below comes from
            // pantalla. The menu size is copied from the page only after init.
            init(new EtiquetasModel(CodPantalla.subMenuPage, "historialPagos").valor);

            menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = ActualDimentions;

            var textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
            textBox.create(pantalla.getEtiqueta("labelInstrucciones").valor,
                           ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            textBox.AligmentMode = CCText.AlignmentMode.Left;
            textBox.MarginProperty.Top = 0.05f;
            textBox.FontColor = MyColors.grayText;
            // Measured here so the scroll area's height can later subtract the space the
            // instructions take.
            float descripcionLabelHeight = textBox.ActualDimentions.y;
            menu.Add(textBox);

            descripcionLabel = textBox;

            // anyPayment becomes true at the first charge with a nonzero transactionid and a
            // non-null destination phone. A null or empty list, or one where no entry passes,
            // shows the no-results text. Once one entry passes, the loop below renders every
            // entry, including ones that would fail this test.
            bool anyPayment = false;
            if (rootObject.cobrosHistoricos != null && rootObject.cobrosHistoricos.Count > 0)
            {
                foreach (var item in rootObject.cobrosHistoricos)
                {
                    if (item.transactionid != 0 && item.numTelefonoDestino != null)
                    {
                        anyPayment = true;
                        break;
                    }
                }
            }

            if (!anyPayment)
            {
                textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                // Placed with a 0.10 top margin, twice the 0.05 of the instructions above it.
                textBox.create(pantalla.getEtiqueta("labelNoCoincidencias").valor,
                               ActualDimentions.x,
                               Margins.MARGIN_LEFT_PAGES,
                               Margins.MARGIN_RIGHT_PAGES);
                textBox.AligmentMode = CCText.AlignmentMode.Left;
                textBox.MarginProperty.Top = 0.10f;
                textBox.FontColor = MyColors.grayText;
                menu.Add(textBox);
            }
            else
            {
                // Entries go into one vertical stack, which is wrapped by a scrollable limited to
                // vertical scrolling.
                var verticalStack = MyGameObject.Instantiate<VerticalStack>();

                var scrollable = MyGameObject.Instantiate<Scrollable>();
                scrollable.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Vertical;

                // Fixed width shared by the entry rows. The phone line uses all of it, and each
                // label-value row splits it 30/70, giving 0.36 for the label and 0.84 for the
                // value.
                const float valueLabelWidth = 1.2f;
                foreach (var cobroHistorico in rootObject.cobrosHistoricos)
                {
                    var horizontalStack = MyGameObject.Instantiate<HorizontalStack>();

                    var paymentInfoVerticalStack = MyGameObject.Instantiate<VerticalStack>();
                    // Top alignment packs the phone line and the six rows from the top of the info
                    // column.
                    paymentInfoVerticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

                    var strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    // The phone number is concatenated after the label and ": ", so a null number
                    // leaves only the label and the separator.
                    strokeValueLabel.create(pantalla.getEtiqueta("labelTelefono").valor + ": "
                                            + cobroHistorico.numTelefonoDestino,
                                            valueLabelWidth, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    strokeValueLabel.FontColor = MyColors.greenText;
                    strokeValueLabel.MarginProperty.Top = 0.03f;
                    paymentInfoVerticalStack.AddChildren(strokeValueLabel);

                    var horizontalStackAux = MyGameObject.Instantiate<HorizontalStack>();
                    // Each following row is its own horizontal stack aligned to the top, so the
                    // label and value start at the same top edge even when one is taller.
                    horizontalStackAux.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                    strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    strokeValueLabel.create(pantalla.getEtiqueta("labelMonto").valor + ":",
                                            valueLabelWidth * 0.3f, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.FontColor = MyColors.grayText;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    horizontalStackAux.AddChildren(strokeValueLabel);
                    textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    // montoCobro, fechaEjecucion, tipo, estado and descripcion_ejecucion are
                    // passed to create as they are; only the authorization number goes through
                    // string.Format.
                    textBox.create(cobroHistorico.montoCobro,
                                   valueLabelWidth * 0.7f, 0, 0);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.grayText;
                    horizontalStackAux.AddChildren(textBox);
                    paymentInfoVerticalStack.AddChildren(horizontalStackAux);

                    horizontalStackAux = MyGameObject.Instantiate<HorizontalStack>();
                    horizontalStackAux.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                    strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    strokeValueLabel.create(pantalla.getEtiqueta("labelFecha").valor + ":",
                                            valueLabelWidth * 0.3f, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.FontColor = MyColors.grayText;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    horizontalStackAux.AddChildren(strokeValueLabel);
                    textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    textBox.create(cobroHistorico.fechaEjecucion,
                                   valueLabelWidth * 0.7f, 0, 0);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.grayText;
                    horizontalStackAux.AddChildren(textBox);
                    paymentInfoVerticalStack.AddChildren(horizontalStackAux);

                    horizontalStackAux = MyGameObject.Instantiate<HorizontalStack>();
                    horizontalStackAux.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                    strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    strokeValueLabel.create(pantalla.getEtiqueta("labelTipoCompra").valor + ":",
                                            valueLabelWidth * 0.3f, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.FontColor = MyColors.grayText;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    horizontalStackAux.AddChildren(strokeValueLabel);
                    textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    textBox.create(cobroHistorico.tipo,
                                   valueLabelWidth * 0.7f, 0, 0);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.grayText;
                    horizontalStackAux.AddChildren(textBox);
                    paymentInfoVerticalStack.AddChildren(horizontalStackAux);

                    horizontalStackAux = MyGameObject.Instantiate<HorizontalStack>();
                    horizontalStackAux.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                    strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    strokeValueLabel.create(pantalla.getEtiqueta("labelAutorizacion").valor + ":",
                                            valueLabelWidth * 0.3f, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.FontColor = MyColors.grayText;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    horizontalStackAux.AddChildren(strokeValueLabel);
                    textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    // string.Format turns numeroAutorizacion into display text whatever its type.
                    textBox.create(string.Format("{0}", cobroHistorico.numeroAutorizacion),
                                   valueLabelWidth * 0.7f, 0, 0);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.grayText;
                    horizontalStackAux.AddChildren(textBox);
                    paymentInfoVerticalStack.AddChildren(horizontalStackAux);

                    horizontalStackAux = MyGameObject.Instantiate<HorizontalStack>();
                    horizontalStackAux.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                    strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    strokeValueLabel.create(pantalla.getEtiqueta("labelEstado").valor + ":",
                                            valueLabelWidth * 0.3f, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.FontColor = MyColors.grayText;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    horizontalStackAux.AddChildren(strokeValueLabel);
                    textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    textBox.create(cobroHistorico.estado,
                                   valueLabelWidth * 0.7f, 0, 0);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.grayText;
                    horizontalStackAux.AddChildren(textBox);
                    paymentInfoVerticalStack.AddChildren(horizontalStackAux);

                    horizontalStackAux = MyGameObject.Instantiate<HorizontalStack>();
                    horizontalStackAux.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
                    strokeValueLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    strokeValueLabel.create(pantalla.getEtiqueta("labelDescripcion").valor + ":",
                                            valueLabelWidth * 0.3f, 0, 0);
                    strokeValueLabel.FontSize = 0.065f;
                    strokeValueLabel.FontColor = MyColors.grayText;
                    strokeValueLabel.AligmentMode = CCText.AlignmentMode.Left;
                    horizontalStackAux.AddChildren(strokeValueLabel);
                    // Passed as the third create argument, where every other row passes 0.
                    const float fixHeightOffset = -0.008f;
                    textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    textBox.create(cobroHistorico.descripcion_ejecucion,
                                   valueLabelWidth * 0.7f, fixHeightOffset, 0);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.grayText;
                    // Before the row is added, the box grows to at least ccTextYellowDimentions in
                    // width and height, with z unchanged, so the stacks lay out using the larger
                    // size. For example, an actual height of 0.07 and a measured 0.14 gives 0.14.
                    textBox.ActualDimentions = new Vector3(
                        Mathf.Max(textBox.ActualDimentions.x, textBox.ccTextYellowDimentions.x),
                        Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y),
                        textBox.ActualDimentions.z);
                    horizontalStackAux.AddChildren(textBox);
                    paymentInfoVerticalStack.AddChildren(horizontalStackAux);

                    // Created after all seven children are in the info stack, so its height covers
                    // the whole entry.
                    LollipopBar lollipop = MyGameObject.Instantiate<LollipopBar>();
                    lollipop.create(paymentInfoVerticalStack.ActualDimentions.y, -0.03f);
                    horizontalStack.AddChildren(lollipop);

                    paymentInfoVerticalStack.MarginProperty.Left = 0.02f;
                    horizontalStack.AddChildren(paymentInfoVerticalStack);

                    verticalStack.AddChildren(horizontalStack);
                }
                // The scrollable gets its content first, and its height is overridden afterwards.
                scrollable.AddChildren(verticalStack);

                var scrollableDimentions = scrollable.ActualDimentions;
                // Sets the height to 90% of the page height left after the instructions; width and
                // depth keep the scrollable's own values. A page 2.0 high with a 0.2 instruction
                // box gives (2.0 - 0.2) * 0.9 = 1.62.
                scrollableDimentions.y = (ActualDimentions.y - descripcionLabelHeight) * 0.9f;
                scrollable.ActualDimentions = scrollableDimentions;

                // Uses the same 0.10 top gap as the no-results message, so both branches start at
                // the same distance below the instructions.
                scrollable.MarginProperty.Top = 0.10f;
                scrollable.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                menu.Add(scrollable);
            }

            // The menu becomes a child of the page only after all content is built, and
            // correctCenter(false) runs after that.
            AddChildren(menu);
            correctCenter(false);
        }
    }
}
