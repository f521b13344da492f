/*
 * Shows a modal app-rating popup with five tappable stars and three choice buttons over a
 * translucent screen-sized backdrop. create builds the tree and wires each star and button to a
 * shared handler, using menuPlaceHolder to carry the star or button index. The star handler keeps
 * valoracion, the 1 to 5 rating, in step with the star icons, starting at 1 with the first star
 * lit. The buttons report to the caller's callback: the current rating for send, 0 for later and
 * -1 for don't send. Only the close icon destroys the popup.
 */
namespace Scripts.Controls
{
    using Gui3D.Controls;
    using Scripts.DataModels;
    using Scripts.MyLibs;
    using MyStyle = Scripts.MyLibs.MyStyle;
    using System;
    using UnityEngine;

    public class PopupEvaluarApp : MyGameObject
    {
        private BlackTransparentBackground background;
        /// <summary>
        /// Star controls in left-to-right order, where index i stands for a rating of i+1.
        /// </summary>
        private EmptySpace[] estrellas;
        /// <summary>
        /// Current rating, from 1 to 5; create sets it to 1 and selectEstrella updates it.
        /// </summary>
        private int valoracion;
        private Action<int> callback;
        private readonly float marginBottom = 0.02f;
        private readonly float fontSize = 0.09f;
        private readonly float width = Helpers.getScreenWorldDimentions().x * 0.8f;
        readonly string layer = "AllOrthCameras";

        /// <summary>
        /// Places the backdrop at local z 12 and the root at local z 90, then relayers the full
        /// tree, so it must run after create has built it.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            this.background.transform.localPosition = new Vector3(0f, 0f, 12f);
            Helpers.setLayerRecursively(base.gameObject, layer);
            base.gameObject.transform.localPosition = new Vector3(base.gameObject.transform.localPosition.x, base.gameObject.transform.localPosition.y, 90f);
        }

        public void create(Action<int> callback)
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
            // A single screen model supplies the title, the description and all three button
            // labels.
            PantallaModel pantallaModel = new PantallaModel(CodPantalla.valoracionApp);
            component.create(pantallaModel.getEtiqueta("titulo").valor, this.width, 0f, 0f);
            component.FontSize = this.fontSize;
            component.FontColor = MyStyle.MyColors.greenText;
            component.AligmentMode = CCText.AlignmentMode.Center;
            component.MarginProperty.Bottom = this.marginBottom;
            component.MarginProperty.Left = 0.03f;
            headerStack.AddChildren(component);
            EmptySpace closeButton = Instantiate<EmptySpace>();
            // The close icon is 5% larger than the header row height measured after the title was
            // added.
            closeButton.ActualDimentions = new Vector3(headerStack.ActualDimentions.y * 1.05f, headerStack.ActualDimentions.y * 1.05f, 0.1f);
            closeButton.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Right;
            closeButton.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Top;
            closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
            closeButton.createColiderBackground();
            closeButton.TapEvent += delegate (MyGameObject sender, EventArgs e)
            {
                UnityEngine.Object.Destroy(base.gameObject);
            };
            closeButton.MarginProperty.Right = 0.02f;
            closeButton.MarginProperty.Top = -0.08f;
            headerStack.AddChildren(closeButton);
            contentStack.AddChildren(headerStack);
            CybenoWhiteTextBox descriptionText = Instantiate<CybenoWhiteTextBox>();
            descriptionText.create(pantallaModel.getEtiqueta("descripcion").valor, this.width, 0f, 0f);
            descriptionText.FontColor = MyStyle.MyColors.grayText;
            descriptionText.MarginProperty.Top = 0.06f;
            descriptionText.FontSize = this.fontSize * 0.75f;
            contentStack.AddChildren(descriptionText);
            HorizontalStack starsStack = Instantiate<HorizontalStack>();
            starsStack.MarginProperty.Top = 0.06f;
            this.estrellas = new EmptySpace[5];
            // Starts at 1 to match the lit first star, so sending without tapping any star reports
            // 1.
            this.valoracion = 1;
            for (int i = 0; i < 5; i++)
            {
                EmptySpace estrella = Instantiate<EmptySpace>();
                estrella.ActualDimentions = Vector3.one * 0.16f;
                if (i == 0)
                {
                    estrella.setBackground("Textures/ElrevanTextures/Icons/estrellaSeleccionada", true);
                }
                else
                {
                    estrella.setBackground("Textures/ElrevanTextures/Icons/estrellaNoSeleccionada", true);
                }
                estrella.createColiderBackground();
                // Stores the index that the handlers read back to know which star was hit.
                estrella.menuPlaceHolder = i;
                estrella.TapEvent += selectEstrella;
                // Mouse down also selects, so a star updates on press as well as on tap; running
                // selectEstrella twice leaves the same state.
                estrella.MouseDownEvent += delegate (MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e)
                {
                    selectEstrella(sender, e);
                };
                starsStack.AddChildren(estrella);
                this.estrellas[i] = estrella;
            }
            // Widens the star row to the content width so far, set by the header and description;
            // depth becomes 0.
            starsStack.ActualDimentions = new Vector3(contentStack.ActualDimentions.x, starsStack.ActualDimentions.y);
            contentStack.AddChildren(starsStack);
            StaticGrid buttonGrid = Instantiate<StaticGrid>();
            buttonGrid.MarginProperty.Top = 0.04f;
            // One row of three cells, and button j goes to cell (0, j).
            buttonGrid.create(1, 3);
            for (int j = 0; j < 3; j++)
            {
                MyColorButton button = Instantiate<MyColorButton>();
                switch (j)
                {
                    case 0:
                        button.create(pantallaModel.getEtiqueta("botonEnviar").valor, "Textures/ElrevanTextures/Button/greenButton", UnityEngine.Color.white, 0.65f);
                        break;
                    case 1:
                        button.create(pantallaModel.getEtiqueta("botonMasTarde").valor, "Textures/ElrevanTextures/Button/blueButton", UnityEngine.Color.white, 0.65f);
                        break;
                    case 2:
                        button.create(pantallaModel.getEtiqueta("botonNoEnviar").valor, "Textures/ElrevanTextures/Button/grayBorderButton", MyStyle.MyColors.grayText, 0.65f);
                        break;
                }

                button.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
                button.createColiderBackground();
                // The index that opcionEvaluar switches on: 0 is send, 1 is later, 2 is don't
                // send.
                button.menuPlaceHolder = j;
                button.TapEvent += opcionEvaluar;
                buttonGrid.addChildren(0, j, button);
            }
            contentStack.AddChildren(buttonGrid);
            // Adds 2% width and 14% height as padding, so a 1.0 by 1.0 panel becomes 1.02 by 1.14.
            contentStack.ActualDimentions = new Vector3(contentStack.ActualDimentions.x * 1.02f,contentStack.ActualDimentions.y * 1.14f);
            contentStack.setBackground(MyStyle.MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
            outerStack.AddChildren(contentStack);
            outerStack.ActualDimentions = new Vector3(outerStack.ActualDimentions.x + 0.02f, outerStack.ActualDimentions.y + 0.02f, outerStack.ActualDimentions.z);
            base.AddChildren(outerStack);
            this.correctCenter();
        }
        
        /// <summary>
        /// Maps the tapped button to a callback value: the current rating for send, 0 for later, -1
        /// for don't send. Nothing here destroys the popup.
        /// </summary>
        private void opcionEvaluar(MyGameObject sender, EventArgs e) {
            int selectedIndex = (int)sender.menuPlaceHolder;
            switch (selectedIndex) 
            {
                case 0:
                    this.callback(this.valoracion);
                    break;
                case 1:
                    this.callback(0);
                    break;
                case 2:
                    this.callback(-1);
                    break;
            }
        }

        /// <summary>
        /// Lights every star up to the tapped one and dims the rest. Tapping the third star (index
        /// 2) gives valoracion 3, with stars 0 to 2 selected and 3 to 4 not.
        /// </summary>
        private void selectEstrella(MyGameObject sender, EventArgs e) {
            this.valoracion = (int)sender.menuPlaceHolder + 1;
            for (int i = 0; i < valoracion; i++) {
                this.estrellas[i].setBackground("Textures/ElrevanTextures/Icons/estrellaSeleccionada", true);
                // The layer is set again after each background change so the stars stay on the
                // popup's camera layer.
                Helpers.setLayerRecursively(this.estrellas[i].gameObject,this.layer);
            }
            for (int i = valoracion; i < 5; i++) {
                this.estrellas[i].setBackground("Textures/ElrevanTextures/Icons/estrellaNoSeleccionada", true);
                Helpers.setLayerRecursively(this.estrellas[i].gameObject,this.layer);
            }
        }
    }
}
