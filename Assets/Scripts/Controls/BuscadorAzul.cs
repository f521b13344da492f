/*
 * Builds a row holding a text input and a search button inside a horizontal stack, in two layouts:
 * create(width) fits both into a given width, and create() sizes the stack from the screen's world
 * width. The button background uses two materials: a 1x1 texture filled with MyColors.blue on an
 * alpha-blended mobile particle shader, and the iconBuscar material loaded from Resources.
 * ActualDimentions returns the stack's size, so it throws until one of the create overloads has
 * run.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    public class BuscadorAzul : MyGameObject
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

        /// <summary>
        /// Splits width 90/10 between the input and the button, both at the input's height; for a
        /// width of 1.0 the input is 0.9 wide and the button 0.1 wide.
        /// </summary>
        public void create(float width)
        {
            this.horizontalStack = Instantiate<HorizontalStack>();
            this.horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            this.textInput = Instantiate<MyCybenoTextInput>();
            this.textInput.create("Textures/ElrevanTextures/TextInputs/BlueTextBox", width * 0.9f, 0.092f);
            this.horizontalStack.AddChildren(this.textInput);
            // The input's height after creation drives the height of the stack and of the button.
            float y = this.textInput.ActualDimentions.y;
            this.horizontalStack.ActualDimentions = new Vector3(width, y);
            this.button = Instantiate<EmptySpace>();
            // Starts as a y-by-y square; this size is replaced after the button has been added to
            // the stack.
            this.button.ActualDimentions = new Vector3(y, y);
            Material[] materials = new Material[2];
            Material material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
            Texture2D texture2D = new Texture2D(1, 1, TextureFormat.RGB24, false);
            texture2D.SetPixel(0, 0, MyColors.blue);
            texture2D.Apply();
            material.mainTexture = texture2D;
            materials[0] = material;
            materials[1] = Resources.Load<Material>("Materials/iconBuscar");
            this.button.setBackground(materials);
            this.button.createColiderBackground();
            this.horizontalStack.AddChildren(this.button);
            // Final button size is width * 0.1 by the input height, with its depth kept from
            // before.
            this.button.ActualDimentions = new Vector3(width * 0.1f, y, this.button.ActualDimentions.z);
            // Rotated 180 degrees about z only when the stack has created a background plane.
            if (this.horizontalStack.backgroundPlaneGo != null)
            {
                this.horizontalStack.backgroundPlaneGo.transform.Rotate(new Vector3(0f, 0f, 180f));
            }
            base.AddChildren(this.horizontalStack);
        }

        public void create()
        {
            base.name = "BuscadorVerde";
            this.horizontalStack = Instantiate<HorizontalStack>();
            // The stack spans 95% of the screen width in world units and is 0.22 high; in this
            // layout the button keeps a fixed 0.15 square with 0.02 left and 0.04 top margins.
            this.horizontalStack.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x * 0.95f, 0.22f);
            this.textInput = Instantiate<MyCybenoTextInput>();
            this.textInput.create(MyCybenoTextInput.BackgroundColor.Blue);
            this.textInput.MarginProperty.Top = 0.04f;
            this.horizontalStack.AddChildren(this.textInput);
            this.button = Instantiate<EmptySpace>();
            this.button.ActualDimentions = new Vector3(0.15f, 0.15f);
            Material[] materials = new Material[2];
            Material material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
            Texture2D texture2D = new Texture2D(1, 1, TextureFormat.RGB24, false);
            texture2D.SetPixel(0, 0, MyColors.blue);
            texture2D.Apply();
            material.mainTexture = texture2D;
            materials[0] = material;
            materials[1] = Resources.Load<Material>("Materials/iconBuscar");
            this.button.setBackground(materials);
            this.button.MarginProperty.Left = 0.02f;
            this.button.MarginProperty.Top = 0.04f;
            this.button.createColiderBackground();
            this.horizontalStack.AddChildren(this.button);
            if (this.horizontalStack.backgroundPlaneGo != null)
            {
                this.horizontalStack.backgroundPlaneGo.transform.Rotate(new Vector3(0f, 0f, 180f));
            }
            base.AddChildren(this.horizontalStack);
        }
    }
}
