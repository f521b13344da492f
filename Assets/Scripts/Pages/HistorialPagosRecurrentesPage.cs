/*
 * Builds a screen that lists records from a response object, with text labels looked up by key
 * from the account screen's label model. `create` fills a `Menu` with two header texts. It then
 * adds either a single "no records" message or a vertically scrolling list, with one row per
 * record. Each row has a bar and four label/value lines (date, amount, time, issuer, operation).
 * `activateAll` later copies the scrollable child's layer onto the stored label objects, so it
 * only has an effect after `create` has assigned `menu`.
 */
using UnityEngine;
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Gui3D;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.Pages;

namespace Scripts.Pages
{
    public class HistorialPagosRecurrentesPage : MyPage
    {
        /// <summary>
        /// Stays null until `create` runs, which `activateAll` relies on to skip the layer copy.
        /// </summary>
        private Menu menu;
        private readonly Title title;
        /// <summary>
        /// Holds the second header text (the "labelDeslizaDedo" key), not the first description
        /// text, so only that one gets its layer copied in `activateAll`.
        /// </summary>
        private CybenoBlackTextBox descripcionLabel;

        public HistorialPagosRecurrentesPage()
            : base()
        {
        }

        public override void activateAll()
        {
            base.activateAll();
            // The `Find` result is tested through Unity's implicit object-to-bool conversion, so a
            // missing "Scrollable" child skips the block instead of throwing on `.gameObject`.
            if (menu != null && menu.transform.Find("Scrollable"))
            {
                // Every label moved here ends up on the same layer as the scrollable container,
                // including all nested children via the recursive helper.
                GameObject go = menu.transform.Find("Scrollable").gameObject;
                if (title != null)
                    Helpers.setLayerRecursively(title.gameObject, go.layer);
                if (descripcionLabel != null)
                    Helpers.setLayerRecursively(descripcionLabel.gameObject, go.layer);
            }
        }

        public void create(Scripts.JsonModels.Actualizacion.RequestHistorialPagosRecurrentes.RootObject rootObject)
        {
            // One label model serves every lookup in this method, so all keys below must exist
            // under that screen code.
            Scripts.DataModels.PantallaModel pantalla = new Scripts.DataModels.PantallaModel(Scripts.DataModels.CodPantalla.miCuenta);
            // `init` runs before `ActualDimentions` is read below, which the header widths and the
            // scrollable height depend on.
            init(pantalla.getEtiqueta("tituloCobrosRecurrentes").valor);
            menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = ActualDimentions;
            menu.VerticalAlignment = VerticalStack.VerticalAligmentOption.Top;
            CybenoBlackTextBox text = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // Header texts use 90% of the page width; with a page width of 2 each wraps at 1.8.
            text.create(pantalla.getEtiqueta("descripcionCobrosRecurrentes").valor, ActualDimentions.x * 0.9f, 0);
            text.AligmentMode = CCText.AlignmentMode.Left;
            text.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
            text.FontColor = MyColors.grayInput;
            menu.Add(text);
            // Running total of header heights that will stay outside the scroll area. It sums only
            // each text's `ActualDimentions.y`, not its margins.
            float unscrollable = text.ActualDimentions.y;
            text = MyGameObject.Instantiate<CybenoBlackTextBox>();
            text.create(pantalla.getEtiqueta("labelDeslizaDedo").valor, ActualDimentions.x * 0.9f);
            text.FontSize = 0.06f;
            text.FontColor = MyColors.grayInput;
            menu.Add(text);
            unscrollable += text.ActualDimentions.y;
            this.descripcionLabel = text;
            // True only when at least one record has all five fields non-null and non-blank after
            // trimming. A null or empty `retorno` list leaves it false, so the loop in the else
            // branch never sees a null list.
            bool hasData = false;
            if (rootObject.retorno != null && rootObject.retorno.Count > 0)
            {
                foreach (var retorno in rootObject.retorno)
                {
                    // The check stops at the first complete record. Once any record passes, the
                    // list below renders every record, including ones with blank fields.
                    if (retorno.montof != null && retorno.montof.Trim().Length > 0 &&
                        retorno.hora != null && retorno.hora.Trim().Length > 0 &&
                        retorno.emisor != null && retorno.emisor.Trim().Length > 0 &&
                        retorno.operacion != null && retorno.operacion.Trim().Length > 0 &&
                        retorno.fecha != null && retorno.fecha.Trim().Length > 0)
                    {
                        hasData = true;
                        break;
                    }
                }
            }
            // With no complete record, the page shows a single blue message and no scroll area is
            // built.
            if (!hasData)
            {
                text = MyGameObject.Instantiate<CybenoBlackTextBox>();
                text.create(pantalla.getEtiqueta("labelNoPagosRecurrentes").valor, ActualDimentions.x * 0.9f, 0);
                text.AligmentMode = CCText.AlignmentMode.Left;
                text.MarginProperty.Top = 0.1f;
                text.FontColor = MyColors.blue;
                menu.Add(text);
            }
            else
            {
                VerticalStack verticalStack = MyGameObject.Instantiate<VerticalStack>();
                verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                Scrollable scrollable = MyGameObject.Instantiate<Scrollable>();
                scrollable.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Vertical;
                // Fixed row width for every record. Labels get 30% of it and values get 70%, i.e.
                // 0.36 and 0.84.
                float width = 1.2f;
                foreach (var retorno in rootObject.retorno)
                {
                    // Each row is a horizontal pair, bar on the left and the stacked info on the
                    // right.
                    HorizontalStack collectionLine = MyGameObject.Instantiate<HorizontalStack>();
                    VerticalStack infoStack = MyGameObject.Instantiate<VerticalStack>();
                    infoStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                    CybenoBlackBoldTextBox textBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    // The date line is a bold green heading that spans the full row width above
                    // the label/value lines.
                    textBox.create(retorno.fecha, width);
                    textBox.FontSize = 0.065f;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    textBox.FontColor = MyColors.greenText;
                    textBox.MarginProperty.Top = 0.03f;
                    infoStack.AddChildren(textBox);
                    HorizontalStack info = MyGameObject.Instantiate<HorizontalStack>();
                    info.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;
                    textBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    textBox.create(pantalla.getEtiqueta("montoTabla").valor, width * .3f);
                    textBox.FontSize = 0.065f;
                    textBox.FontColor = MyColors.grayText;
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    info.AddChildren(textBox);
                    text = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    text.create(retorno.montof, width * .7f);
                    text.FontSize = 0.065f;
                    text.AligmentMode = CCText.AlignmentMode.Left;
                    text.FontColor = MyColors.grayText;
                    // Enlarges the box in x and y to at least `ccTextYellowDimentions`, keeping z
                    // unchanged. A box of (0.84, 0.05) with inner size (0.8, 0.12) becomes (0.84,
                    // 0.12), so long wrapped values are not clipped by the stack layout.
                    text.ActualDimentions = new Vector3(Mathf.Max(text.ActualDimentions.x, text.ccTextYellowDimentions.x), Mathf.Max(text.ActualDimentions.y, text.ccTextYellowDimentions.y), text.ActualDimentions.z);
                    info.AddChildren(text);
                    infoStack.AddChildren(info);
                    // A fresh `HorizontalStack` is created for each label/value line; the `info`
                    // variable is reused only as a handle.
                    info = MyGameObject.Instantiate<HorizontalStack>();
                    info.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;
                    textBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    textBox.create(pantalla.getEtiqueta("horaTabla").valor, width * .3f);
                    textBox.FontSize = 0.065f;
                    textBox.FontColor = MyColors.grayText;
                    textBox.ActualDimentions = new Vector3(Mathf.Max(textBox.ActualDimentions.x, textBox.ccTextYellowDimentions.x), Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y), textBox.ActualDimentions.z);
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    info.AddChildren(textBox);
                    text = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    text.create(retorno.hora, width * .7f);
                    text.FontSize = 0.065f;
                    text.AligmentMode = CCText.AlignmentMode.Left;
                    text.FontColor = MyColors.grayText;
                    textBox.ActualDimentions = new Vector3(Mathf.Max(textBox.ActualDimentions.x, textBox.ccTextYellowDimentions.x), Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y), textBox.ActualDimentions.z);
                    text.ActualDimentions = new Vector3(Mathf.Max(text.ActualDimentions.x, text.ccTextYellowDimentions.x), Mathf.Max(text.ActualDimentions.y, text.ccTextYellowDimentions.y), text.ActualDimentions.z);
                    info.AddChildren(text);
                    infoStack.AddChildren(info);
                    info = MyGameObject.Instantiate<HorizontalStack>();
                    info.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;
                    textBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    textBox.create(pantalla.getEtiqueta("tarjetaTabla").valor, width * .3f);
                    textBox.FontSize = 0.065f;
                    textBox.FontColor = MyColors.grayText;
                    textBox.ActualDimentions = new Vector3(Mathf.Max(textBox.ActualDimentions.x, textBox.ccTextYellowDimentions.x), Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y), textBox.ActualDimentions.z);
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    info.AddChildren(textBox);
                    text = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    text.create(retorno.emisor, width * .7f);
                    text.FontSize = 0.065f;
                    text.AligmentMode = CCText.AlignmentMode.Left;
                    text.FontColor = MyColors.grayText;
                    text.ActualDimentions = new Vector3(Mathf.Max(text.ActualDimentions.x, text.ccTextYellowDimentions.x), Mathf.Max(text.ActualDimentions.y, text.ccTextYellowDimentions.y), text.ActualDimentions.z);
                    info.AddChildren(text);
                    infoStack.AddChildren(info);
                    info = MyGameObject.Instantiate<HorizontalStack>();
                    info.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;
                    textBox = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    textBox.create(pantalla.getEtiqueta("transaccionTabla").valor, width * .3f);
                    textBox.FontSize = 0.065f;
                    textBox.FontColor = MyColors.grayText;
                    textBox.ActualDimentions = new Vector3(Mathf.Max(textBox.ActualDimentions.x, textBox.ccTextYellowDimentions.x), Mathf.Max(textBox.ActualDimentions.y, textBox.ccTextYellowDimentions.y), textBox.ActualDimentions.z);
                    textBox.AligmentMode = CCText.AlignmentMode.Left;
                    info.AddChildren(textBox);
                    text = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    text.create(retorno.operacion, width * .7f);
                    text.FontSize = 0.065f;
                    text.AligmentMode = CCText.AlignmentMode.Left;
                    text.FontColor = MyColors.grayText;
                    text.ActualDimentions = new Vector3(Mathf.Max(text.ActualDimentions.x, text.ccTextYellowDimentions.x), Mathf.Max(text.ActualDimentions.y, text.ccTextYellowDimentions.y), text.ActualDimentions.z);
                    info.AddChildren(text);
                    infoStack.AddChildren(info);
                    LollipopBar lollipopBar = MyGameObject.Instantiate<LollipopBar>();
                    // Created after all four lines are added so the bar's height matches the full
                    // info stack.
                    lollipopBar.create(infoStack.ActualDimentions.y, -0.03f);
                    collectionLine.AddChildren(lollipopBar);
                    // Left margin separates the info column from the bar.
                    infoStack.MarginProperty.Left = 0.02f;
                    collectionLine.AddChildren(infoStack);
                    verticalStack.AddChildren(collectionLine);
                }
                // The scrollable takes its width and depth from the stacked rows. Only its height
                // is overridden next.
                scrollable.AddChildren(verticalStack);
                Vector3 scrollableDimentions = scrollable.ActualDimentions;
                // Visible height is 90% of what the headers leave. For a page height of 3 with
                // headers of 0.4 and 0.2, this gives (3 − 0.6) × 0.9 = 2.16.
                scrollableDimentions.y = (ActualDimentions.y - unscrollable) * 0.9f;
                scrollable.ActualDimentions = scrollableDimentions;
                scrollable.MarginProperty.Top = 0.1f;
                scrollable.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                // The inner stack is given the same dimensions as the scroll window.
                verticalStack.ActualDimentions = scrollable.ActualDimentions;
                menu.Add(scrollable);
            }
            // Added to the page last so that every child is already placed inside `menu`.
            AddChildren(menu);
            // Recenters the page after its content size has been set.
            correctCenter();
        }
    }
}
