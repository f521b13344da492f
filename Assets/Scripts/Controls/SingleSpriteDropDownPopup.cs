using System;
using System.Collections.Generic;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    /// <summary>
    /// Pop-up del componente de selección simple de información, puede ser utilizado tanto con el manager, mappager o de forma separada.
    /// Aqui se implementa la visualización de las opciones dentro del pop-up.
    /// </summary>
    public class SingleSpriteDropDownPopup : MyGameObject
    {
        private Dictionary<string, string> options;
        private string chosenKey;

        /// <summary>
        /// Este delegado es un evento que se activa luego que se selecciona una de las opciones
        /// en el pop-up.
        /// </summary>
        public delegate void SelectedValueHandler(string value);

        private Scrollable scroll;

        public event SelectedValueHandler OnSelectedValue;

        /// <summary>
        /// Everything goes to TopOrthCamera, except that the full-screen backdrop moves to
        /// AllOrthCameras when a scroll view is used.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            Helpers.setLayerRecursively(this.gameObject, "TopOrthCamera");
            if (this.scroll != null)
            {
                this.backgroundPlaneGo.layer = LayerMask.NameToLayer("AllOrthCameras");
            }
        }

        /// <summary>
        /// Creación del pop-up con las opciones del diccionario. También instancia el evento que lleva a cabo las acciones despues de
        /// seleccionar una opción.
        /// </summary>
        /// <param name="options">Diccionario donde los keys son el texto de la opcion, y el valor es el indice de la imagen.</param>
        /// <param name="fontScale">Tamaño de la fuente del texto del pop-up.</param>
        /// <param name="dropdown">SingleSpriteDropDown que manda a llamar este pop-up.</param>
        public void create(Dictionary<string, string> options, float fontScale, SingleSpriteDropDown dropdown)
        {
            this.options = options;

            var vStack = Instantiate<VerticalStack>();
            vStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            vStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;

            // Counts from 1 so the last option can be found and drawn without a divider line.
            var currentElement = 1;
            var totalElements = options.Keys.Count;

            var selectionItemWidth = Helpers.getScreenWorldDimentions().x;

            foreach (var key in options.Keys)
            {
                var selectionStackItem = Instantiate<VerticalStack>();
                selectionStackItem.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

                var valueTextBox = Instantiate<CybenoBlackTextBox>();
                // Option text wraps at 45% of the screen width.
                valueTextBox.create(options[key], selectionItemWidth * 0.45f);
                valueTextBox.MarginProperty.Top = 0.03f;
                valueTextBox.FontSize = fontScale;
                valueTextBox.FontColor = MyColors.blueInput;
                valueTextBox.AligmentMode = CCText.AlignmentMode.Left;
                valueTextBox.ActualDimentions = new Vector3(Mathf.Max(valueTextBox.ActualDimentions.x, valueTextBox.ccTextYellowDimentions.x), Mathf.Max(valueTextBox.ActualDimentions.y, valueTextBox.ccTextYellowDimentions.y), 0.1f);

                selectionStackItem.AddChildren(valueTextBox);

                var emptyBottom = Instantiate<EmptySpace>();
                emptyBottom.ActualDimentions = new Vector3(valueTextBox.ActualDimentions.x, 0.005f);
                if (currentElement != totalElements)
                {
                    emptyBottom.setBackground(MyColors.blueInput, "Mobile/Particles/Alpha Blended");
                }
                emptyBottom.MarginProperty.Top = 0.03f;

                selectionStackItem.AddChildren(emptyBottom);

                // The key is kept as the item's name; the tap handler reads it back from
                // sender.name.
                selectionStackItem.name = key;
                selectionStackItem.createColiderBackground();
                selectionStackItem.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                {
                    this.chosenKey = sender.name;
                    // Closing the dropdown reads chosenKey, so it must be set before
                    // hideDropDownList runs.
                    if (dropdown != null)
                    {
                        dropdown.hideDropDownList();
                    }
                    if (this.OnSelectedValue != null)
                    {
                        this.OnSelectedValue(sender.name);
                    }
                };

                vStack.AddChildren(selectionStackItem);

                currentElement++;
            }

            var maxHeight = Helpers.getScreenWorldDimentions().y * 0.9f;
            // Lists reaching 90% of the screen height go into a vertical scroll view limited to
            // that height.
            if (vStack.ActualDimentions.y >= maxHeight)
            {
                this.scroll = Instantiate<Scrollable>();
                this.scroll.ActualDimentions = new Vector3(vStack.ActualDimentions.x, maxHeight, vStack.ActualDimentions.z);
                this.scroll.hideScrollBar = true;
                this.scroll.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Vertical;

                this.scroll.AddChildren(vStack);

                this.scroll.setBackground("Textures/ElrevanTextures/Backgrounds/backgroundPopupDropDownList", true);
                this.AddChildren(this.scroll);
            }
            else
            {
                vStack.setBackground("Textures/ElrevanTextures/Backgrounds/backgroundPopupDropDownList", true);

                this.AddChildren(vStack);
            }

            // The popup covers the whole screen; a tap outside the options closes it without
            // changing the selection.
            this.ActualDimentions = Helpers.getScreenWorldDimentions();
            this.setBackground("Textures/ElrevanTextures/Backgrounds/backgroundPopupDropDown", true);
            this.createColiderBackground();

            this.TapEvent += (MyGameObject sender, System.EventArgs e) =>
            {
                dropdown.hideDropDownList();
            };
        }

        /// <summary>
        /// Devuelve la última llave guardada en el campo chosenKey.
        /// </summary>
        public string getChosenKey()
        {
            return this.chosenKey;
        }

        /// <summary>
        /// Devuelve el valor de la opción seleccionada en el pop-up con base a la última llave guardada en el campo chosenKey.
        /// </summary>
        public string getChosenValue()
        {
            // Returns an empty string when nothing is chosen or the key is not in the options.
            if (this.chosenKey != null && this.options != null && this.options.ContainsKey(this.chosenKey))
            {
                return this.options[this.chosenKey];
            }

            return string.Empty;
        }
    }
}
