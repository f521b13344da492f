/*
 * Builds a search row for popups: a white text input followed by a 0.125 square green button with
 * a 0.05 left margin. The button carries the iconLupa texture on a child at 80% of its size, which
 * is 0.1 per side. The control adds 0.04 margins above and below. ActualDimentions reads the
 * stack, so create must run before it is queried.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    public class BuscadorPopups : MyGameObject
    {
        private HorizontalStack horizontalStack;

        public EmptySpace button { get; set; }

        public MyCybenoTextInput textInput { get; set; }

        public override Vector3 ActualDimentions
        {
            get
            {
                return this.horizontalStack.ActualDimentions;
            }
        }

        public override void AwakeContent()
        {
            base.name = "BuscadorPopup";
        }

        public void create()
        {
            this.horizontalStack = Instantiate<HorizontalStack>();
            this.textInput = Instantiate<MyCybenoTextInput>();
            this.textInput.create(MyCybenoTextInput.BackgroundColor.White);
            this.horizontalStack.AddChildren(this.textInput);
            this.button = Instantiate<EmptySpace>();
            this.button.ActualDimentions = Vector3.one * 0.125f;
            this.button.setBackground(MyColors.green, "Mobile/Particles/Alpha Blended");
            this.button.MarginProperty.Left = 0.05f;
            // The icon is a separate child, so the green button fill shows around it as a border.
            EmptySpace emptySpace = Instantiate<EmptySpace>();
            emptySpace.ActualDimentions = this.button.ActualDimentions * 0.8f;
            emptySpace.setBackground("Textures/ElrevanTextures/Icons/iconLupa", true);
            this.button.AddChildren(emptySpace);
            this.button.createColiderBackground();
            this.horizontalStack.AddChildren(this.button);
            base.MarginProperty.Top = 0.04f;
            base.MarginProperty.Bottom = 0.04f;
            base.AddChildren(this.horizontalStack);
        }
    }
}
