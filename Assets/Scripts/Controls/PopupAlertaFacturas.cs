/*
 * Builds a modal popup where the user picks a number of days from 1 to 15 and subscribes to
 * invoice alerts with it. create assembles the whole tree once: a screen-sized translucent
 * backdrop, then a gray panel. The panel stacks a header (an empty title and a close icon), an
 * empty spacer, an instruction label with the day dropdown, and a green save button. Saving sends
 * a subscription request built from the selected key. When the request calls back and the user
 * dismisses the confirmation, the session flag is set, the caller's callback gets true and the
 * popup closes through the close button; closing with the icon destroys it without calling the
 * callback.
 */
namespace Scripts.Controls
{
    using Gui3D.Controls;
    using Scripts.DataModels;
    using Scripts.JsonModels.Actualizacion;
    using Scripts.MyLibs;
    using MyStyle = Scripts.MyLibs.MyStyle;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class PopupAlertaFacturas : MyGameObject
    {
        private BlackTransparentBackground background;
        private Action<bool> callback;
        private readonly float marginBottom = 0.02f;
        private readonly float fontSize = 0.1f;
        /// <summary>
        /// Evaluated when the instance is created: 82% of the screen's world width, shared by the
        /// title, spacer, body and button rows.
        /// </summary>
        private readonly float width = Helpers.getScreenWorldDimentions().x * 0.82f;
        /// <summary>
        /// Half the screen's world height; it caps the height of the spacer and body rows.
        /// </summary>
        private readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.5f;
        private readonly string layer = "AllOrthCameras";

        /// <summary>
        /// Fixes depth and layer after the base recentering: the backdrop goes to local z 6, the
        /// whole hierarchy moves to the popup camera layer, and the root goes to local z 100. It
        /// dereferences background, so create must have run first.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            background.transform.localPosition = new Vector3(0f, 0f, 6f);
            Helpers.setLayerRecursively(gameObject, layer);
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 100f);
        }

        public void create(Action<bool> callback)
        {
            this.callback = callback;
            this.background = Instantiate<BlackTransparentBackground>();
            this.background.create(Helpers.getScreenWorldDimentions());
            this.background.BackgroundColor = MyColors.TransparentBlack;
            base.AddChildren(this.background);
            VerticalStack outerStack = Instantiate<VerticalStack>();
            VerticalStack contentStack = Instantiate<VerticalStack>();
            HorizontalStack headerStack = Instantiate<HorizontalStack>();
            CybenoWhiteTextBox component = Instantiate<CybenoWhiteTextBox>();
            component.create(string.Empty, this.width, 0f, 0f);
            component.FontSize = this.fontSize;
            component.FontColor = MyStyle.MyColors.blue;
            component.AligmentMode = CCText.AlignmentMode.Center;
            component.MarginProperty.Bottom = this.marginBottom;
            component.MarginProperty.Left = 0.03f;
            headerStack.AddChildren(component);
            EmptySpace closeButton = Instantiate<EmptySpace>();
            // A square icon sized to the header row's height as measured right after the title was
            // added.
            closeButton.ActualDimentions = new Vector3(headerStack.ActualDimentions.y, headerStack.ActualDimentions.y, 0.1f);
            closeButton.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Right;
            closeButton.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Top;
            closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
            closeButton.createColiderBackground();
            // Destroying the root also removes the backdrop and every panel child, and no callback
            // is invoked on this path.
            closeButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            };
            closeButton.MarginProperty.Right = 0.07f;
            closeButton.MarginProperty.Top = -0.05f;
            headerStack.AddChildren(closeButton);
            contentStack.AddChildren(headerStack);
            VerticalStack spacerStack = Instantiate<VerticalStack>();
            // A freshly created empty stack whose height is only clamped to maxHeight, so it acts
            // as a spacer between header and body.
            spacerStack.ActualDimentions = new Vector3(this.width,Mathf.Min(spacerStack.ActualDimentions.y,this.maxHeight),spacerStack.ActualDimentions.z);
            contentStack.AddChildren(spacerStack);
            Helpers.setLayerRecursively(spacerStack.gameObject,this.layer);
            VerticalStack bodyStack = Instantiate<VerticalStack>();
            component = Instantiate<CybenoWhiteTextBox>();
            component.create(new EtiquetasModel(CodPantalla.saldoPostpago,"labelInstruccionesAlerta").valor,this.width * 0.9f,0.02f,0.03f);
            component.FontSize = 6f * 0.01f;
            component.FontColor= MyStyle.MyColors.darkGrayText;
            component.MarginProperty.Top = 0.04f;
            bodyStack.AddChildren(component);
            List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption>();
            // Produces fifteen options, 1 through 15, each with the same key and label string,
            // such as "7".
            for (int i = 1; i < 16; i++)
            {
                options.Add(new BaseDropDown.DropDownOption(i + string.Empty, i + string.Empty));
            }
            SingleSpriteDropDown dias = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(options, "1", null, BaseDropDown.ButtonConfiguration.RegularWhite);
            dias.labelColor = MyStyle.MyColors.grayText;
            // Preselects "1" so chosenKey holds a day even if the user never opens the list.
            dias.setKey("1");
            dias.MarginProperty.Top = 0.15f;
            // Takes the first EmptySpace found in the dropdown's hierarchy as the tap target; if
            // none is found, the depth adjustment below is never attached.
            EmptySpace dropDownButton = dias.transform.GetComponentInChildren<EmptySpace>();
            if (dropDownButton != null)
            {
                dropDownButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
                {
                    // Looked up on each tap rather than once here; if no option popup is found,
                    // nothing moves.
                    SingleSpriteDropDownPopup popup = dias.transform.GetComponentInChildren<SingleSpriteDropDownPopup>();
                    if (popup != null)
                    {
                        // Moves the opened option list to local z -12, a different depth from the
                        // panel content around it.
                        popup.transform.localPosition = new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, -12f);
                    }
                };
            }
            bodyStack.AddChildren(dias);
            // Body height is clamped to maxHeight; with a screen height of 10 world units, the
            // body can be at most 5.
            bodyStack.ActualDimentions = new Vector3(this.width,Mathf.Min(bodyStack.ActualDimentions.y,this.maxHeight),bodyStack.ActualDimentions.z);
            bodyStack.setBackground(MyColors.TRANSPARENT);
            contentStack.AddChildren(bodyStack);
            Helpers.setLayerRecursively(bodyStack.gameObject, this.layer);
            HorizontalStack buttonStack = Instantiate<HorizontalStack>();
            MyColorButton saveButton = Instantiate<MyColorButton>();
            saveButton.create(new EtiquetasModel(CodPantalla.saldoPostpago,"botonGuardarAlerta").valor,MyColorButton.ButtonColor.Green,0.74f);
            saveButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                // The URL carries the chosen day key and the "ALTA" action. The second argument
                // runs when the request calls back, and the third is the label shown while saving.
                RequestSuscripcionAlertaFacturas request = new RequestSuscripcionAlertaFacturas(Urls.getUrlAlertaFactura(dias.chosenKey,"ALTA"),delegate
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.saldoPostpago,"labelActivacionServicio").valor,"Aceptar","Cybeno",null).Callback += delegate (bool response)
                    {
                        // Runs only after the user dismisses the confirmation, and marks the alert
                        // as active in the session before notifying the caller.
                        Session.idAlertaFacturas = "1";
                        if (this.callback != null)
                        {
                            this.callback(true);
                        }
                        // Reuses the close button's tap handling, so this path also destroys the
                        // popup.
                        closeButton.OnTap();
                    };
                },new EtiquetasModel(CodPantalla.saldoPostpago,"labelGuardandoAlerta").valor);
            };
            saveButton.MarginProperty.Top = 0.1f;
            buttonStack.AddChildren(saveButton);
            buttonStack.ActualDimentions = new Vector3(this.width,buttonStack.ActualDimentions.y,buttonStack.ActualDimentions.z);
            contentStack.AddChildren(buttonStack);
            // Forces the panel to the shared width and adds 14% height as padding (1.0 becomes
            // 1.14); the two-argument Vector3 sets depth to 0.
            contentStack.ActualDimentions = new Vector3(this.width,contentStack.ActualDimentions.y * 1.14f);
            contentStack.setBackground(MyStyle.MyColors.backgroundGray);
            outerStack.AddChildren(contentStack);
            // Grows the outer frame by 0.02 in both width and height around the gray panel.
            outerStack.ActualDimentions = new Vector3(outerStack.ActualDimentions.x + 0.02f,outerStack.ActualDimentions.y + 0.02f,outerStack.ActualDimentions.z);
            base.AddChildren(outerStack);
            // Must come last, because it reads background and relayers every child added above.
            this.correctCenter();
        }
    }
}
