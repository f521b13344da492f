/*
 * Shows a modal popup asking for a contact number, validated as required and as an exact length
 * taken from the session country's data. create stacks a close icon, a title, the text input and a
 * save button on a gray panel, then adds the translucent backdrop. A valid save destroys the popup
 * and then runs the optional callback, which can read the entered text through numero. An invalid
 * save shows the first validation error and keeps the popup open.
 */
namespace Scripts.Controls
{
    using Gui3D.Controls;
    using Scripts.DataModels;
    using Scripts.MyLibs;
    using MyStyle = Scripts.MyLibs.MyStyle;
    using System;
    using UnityEngine;

    public class PopupIngresarNumeroDTH : MyGameObject
    {

        private BlackTransparentBackground background;
        private VerticalStack mainContainer;
        private MyCybenoTextInput txtNumero;
        private readonly float marginTop = 0.02f;
        private readonly float fontSize = 0.09f;
        private readonly float width = Helpers.getScreenWorldDimentions().x * 0.8f;
        readonly string layer = "AllOrthCameras";

        /// <summary>
        /// Returns the entered text, or an empty string while create has not yet built the input.
        /// </summary>
        public string numero
        {
            get {
                if (this.txtNumero != null) {
                    return this.txtNumero.Text;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Relayers only the panel's background plane and the backdrop, since create sets the layer
        /// on each child as it adds it. The backdrop sits at local z 12 and the root at 81.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            background.transform.localPosition = new Vector3(0f, 0f, 12f);
            Helpers.setLayerRecursively(this.mainContainer.backgroundPlaneGo, layer);
            Helpers.setLayerRecursively(background.gameObject, layer);
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 81f);
        }

        public void create(Action validNumberCallback = null)
        {
            background = Instantiate<BlackTransparentBackground>();
            background.create(Helpers.getScreenWorldDimentions());
            background.BackgroundColor = MyColors.TransparentBlack;
            this.mainContainer = Instantiate<VerticalStack>();
            HorizontalStack cerrarContainer = Instantiate<HorizontalStack>();
            // Right alignment plus a row width of 95% of the popup width keep the close icon near
            // the right edge.
            cerrarContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            EmptySpace cerrarButton = Instantiate<EmptySpace>();
            cerrarButton.ActualDimentions = Vector3.one * 0.1f;
            cerrarButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton",true);
            cerrarButton.createColiderBackground();
            cerrarButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                Destroy(gameObject);
            };
            cerrarButton.MarginProperty.Right = 0.02f;
            cerrarButton.MarginProperty.Top = this.marginTop;
            cerrarContainer.AddChildren(cerrarButton);
            cerrarContainer.ActualDimentions = new Vector3(this.width * 0.95f,cerrarContainer.ActualDimentions.y,cerrarContainer.ActualDimentions.z);
            Helpers.setLayerRecursively(cerrarContainer.gameObject, layer);
            this.mainContainer.AddChildren(cerrarContainer);
            CybenoBlackTextBox titulo = Instantiate<CybenoBlackTextBox>();
            titulo.create(new EtiquetasModel(CodPantalla.contratacionDTH,"popupNumeroDetalle").valor,this.width,0f,0f);
            titulo.FontColor = MyStyle.MyColors.darkGrayText;
            titulo.AligmentMode = CCText.AlignmentMode.Center;
            titulo.FontSize = this.fontSize;
            // A negative top margin pulls the title up toward the close row.
            titulo.MarginProperty.Top = -0.04f;
            Helpers.setLayerRecursively(titulo.gameObject,layer);
            this.mainContainer.AddChildren(titulo);
            this.txtNumero = Instantiate<MyCybenoTextInput>();
            this.txtNumero.create(MyCybenoTextInput.BackgroundColor.White);
            this.txtNumero.MarginProperty.Top = 0.08f;
            txtNumero.MarginProperty.Bottom = 0.08f;
            Helpers.setLayerRecursively(txtNumero.gameObject, layer);
            this.mainContainer.AddChildren(txtNumero);
            PaisesModel paisesModel = new PaisesModel(Session.codPais);
            Form form = new Form();
            form.addValidator(this.txtNumero, new RequiredValidator(new EtiquetasModel(CodPantalla.contratacionDTH,"errorNumeroDeContacto").valor));
            // Minimum and maximum are both the country's maxNumero, so the number must have
            // exactly that length. With 8, "1234567" fails and "12345678" passes, and both
            // validators share one error label.
            form.addValidator(this.txtNumero, new LengthValidator(paisesModel.maxNumero, paisesModel.maxNumero, new EtiquetasModel(CodPantalla.contratacionDTH,"errorNumeroDeContacto").valor));
            MyColorButton guardarButton = Instantiate<MyColorButton>();
            guardarButton.create(new EtiquetasModel(CodPantalla.contratacionDTH,"popupNumeroBoton").valor,MyColorButton.ButtonColor.Green,0.37f);
            guardarButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                if (form.isValid())
                {
                    // Unity defers Destroy until the end of the frame, so the callback that
                    // follows can still read numero from the input.
                    Destroy(gameObject);
                    if (validNumberCallback != null)
                    {
                        validNumberCallback();
                    }
                }
                else
                {
                    // Shows the message from the first failing validator, and the popup stays open
                    // for correction.
                    MyMessageBox.Notification(form.getFirstErrorMessage(),"Aceptar","Cybeno",null);
                }
            };
            guardarButton.MarginProperty.Bottom = 0.055f;
            Helpers.setLayerRecursively(guardarButton.gameObject, layer);
            this.mainContainer.AddChildren(guardarButton);
            this.AddChildren(this.mainContainer);
            this.mainContainer.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            this.mainContainer.setBackground(MyStyle.MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
            // The backdrop is added after the panel; correctCenter then sets its depth and layer.
            this.AddChildren(background);
            this.correctCenter();
        }
    }
}
