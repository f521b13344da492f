/*
 * One selectable option, drawn as a round icon and a grey text label side by side in a horizontal
 * stack. AwakeContent makes the stack, and create must follow before any other member is used,
 * since it makes the icon and label, adds a box collider and wires the tap. A tap is forwarded to
 * the owning RadioButtonList, which sets parent and decides which button is selected. isSelected
 * swaps the icon texture to match.
 */
using UnityEngine;
using System;

using Gui3D.Base;
namespace Gui3D.Controls
{
    public class RadioButton : MyGameObject
    {

        private readonly string checkedMaterial = "Textures/ElrevanTextures/Other/Encuesta/true";
        private readonly string uncheckedMaterial = "Textures/ElrevanTextures/Other/Encuesta/false";

        private string layer = "Default";
        private bool isChecked = false;
        private HorizontalStack stack;
        private EmptySpace icon;
        /// <summary>
        /// Set by RadioButtonList.create; a tap before that finds it null.
        /// </summary>
        public RadioButtonList parent;
        private CybenoBlackTextBox label;

        public RadioButton()
        {
            
        }

        public Gui3D.Base.TextBox Label
        {
            get { return label; }
        }

        public EmptySpace Icon
        {
            get { return icon; }
        }

        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            // Applies the layer named in create to the whole hierarchy after centring.
            Helpers.setLayerRecursively(this.gameObject, LayerMask.NameToLayer(this.layer));
        }

        public string selectedValue
        {
            get
            {
                return label.Text;
            }
        }

        public override void correctColliderSize()
        {
            base.correctColliderSize();
            BoxCollider collider = this.gameObject.GetComponent<BoxCollider>();
            // Makes the collider match the stack size. create adds the BoxCollider before calling
            // this.
            collider.size = ActualDimentions;
        }
        public override Vector3 ActualDimentions
        {
            get
            {
                return stack.ActualDimentions;
            }
            set
            {
                stack.ActualDimentions = value;
            }
        }

        public bool isSelected
        {
            get
            {
                return isChecked;
            }
            set
            {
                // The icon's layer is read before the texture swap and reapplied to the whole
                // button afterwards. It therefore overrides the layer that correctCenter sets from
                // the layer name.
                int layer = icon.gameObject.layer;
                

                if (value)
                {
                    this.icon.setBackground(checkedMaterial);
                }
                else
                {
                    this.icon.setBackground(uncheckedMaterial);
                }
                this.correctCenter();
                 
				Helpers.setLayerRecursively(this.gameObject, layer);
                this.isChecked = value;
            }
        }
        public override void AwakeContent()
        {
            gameObject.name = "RadioButton";
            this.stack = MyGameObject.Instantiate<HorizontalStack>();
            this.stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
        }

        public void create(string value, string layer = "Default", float width = 1f)
        {
            this.layer = layer;

            //The icon
            icon = MyGameObject.Instantiate<EmptySpace>();
            icon.ActualDimentions = new Vector3(0.1f, 0.1f, 0.1f);
            icon.setBackground(uncheckedMaterial);
            // The icon is indented by half of the page left margin.
            icon.MarginProperty.Left = Margins.MARGIN_LEFT_PAGES/2f;
            stack.AddChildren(icon);

            //The value
            label = MyGameObject.Instantiate<CybenoBlackTextBox>();
            label.create(value,0.1f);
            label.MarginProperty.Left = 0.02f;
            label.FontColor = MyColors.TEXT_GREY;
            stack.AddChildren(label);

            // The sender is cast to RadioButton, so the event is expected to come from this
            // button.
            this.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                RadioButton element = (RadioButton)sender;
                parent.radioButtonTapped(element);
            };
            this.AddChildren(stack);
            // The width is applied after both children are added. It overrides the stack's width
            // but keeps its height and depth.
            stack.ActualDimentions = new Vector3(width, stack.ActualDimentions.y, stack.ActualDimentions.z);
            this.gameObject.AddComponent<BoxCollider>();
            this.correctColliderSize();
            this.correctCenter();
        }
    }
}
