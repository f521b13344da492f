/*
 * Lays out a search row: a horizontal stack holding a placeholder text input in the gray input
 * color and a 0.08 square iconLupa image with a 0.02 left margin. The whole control gets 0.04
 * margins above and below. ActualDimentions reports the stack's size, so it must not be read
 * before create has run.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    public class Buscador : MyGameObject
    {
        private HorizontalStack horizontalStack;

        public Button button { get; set; }

        public MyCybenoPlaceholderTextInput textInput { get; set; }

        public EmptySpace imageButton { get; set; }

        public override Vector3 ActualDimentions
        {
            get
            {
                return this.horizontalStack.ActualDimentions;
            }
        }

        public override void AwakeContent()
        {
            base.name = "Buscador";
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call is a compile error; the flag is
        /// ignored and the method only forwards to create().
        /// </summary>
        [System.Obsolete("", true)]
        public void create(bool largeButton)
        {
            this.create();
        }

        public void create()
        {
            this.horizontalStack = Instantiate<HorizontalStack>();
            this.textInput = Instantiate<MyCybenoPlaceholderTextInput>();
            this.textInput.create(string.Empty, MyColors.grayInput, MyColors.grayInput);
            this.horizontalStack.AddChildren(this.textInput);
            this.imageButton = Instantiate<EmptySpace>();
            this.imageButton.ActualDimentions = Vector3.one * 0.08f;
            this.imageButton.setBackground("Textures/ElrevanTextures/Icons/iconLupa", true);
            this.imageButton.MarginProperty.Left = 0.02f;
            this.horizontalStack.AddChildren(this.imageButton);
            base.MarginProperty.Top = 0.04f;
            base.MarginProperty.Bottom = 0.04f;
            base.AddChildren(this.horizontalStack);
        }
    }
}
