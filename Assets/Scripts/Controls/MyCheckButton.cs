/*
 * A check or toggle button whose state is shown only by the container's background. The type field
 * picks how IsChecked maps to a background. Type 0 swaps between the on and off textures. Type 1
 * switches between a green colour and a fixed check texture. Type 2, set by createSlider, appends
 * "Checked" to the off texture path. One of the create methods must run before IsChecked or
 * ActualDimentions is used, since both touch the container. Each create shows the off state and
 * adds a collider.
 */
using UnityEngine;
using Scripts.MyLibs.MyStyle;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs;
namespace Scripts.Controls
{
    public class MyCheckButton : MyGameObject
    {

        VerticalStack container;
        bool selected;
        /// <summary>
        /// Stays 0 for both create overloads; only createSlider changes it.
        /// </summary>
        int type = 0;
        string offTexture;
        string onTexture;
        /// <summary>
        /// The default width used by the parameterless create. createSlider overwrites it.
        /// </summary>
        float width = 0.11f;

        public MyCheckButton() { }

        public bool IsChecked
        {
            get
            {
                return selected;
            }
            set
            {
                // Only the stored flag changes; no event is raised. The background is re-picked
                // from the type.
                selected = value;
                if (type == 0)
                {
                    container.setBackground(IsChecked ? onTexture : offTexture);
                }
                else if(type==1)
                    if (IsChecked)
                    {
                        container.setBackground(MyColors.green);
                    }
                    else
                    {
                        container.setBackground("Textures/ElrevanTextures/Button/checkButton");
                    }
                else if (type == 2)
                {
                    // For example, "…/slideButton" becomes "…/slideButton" followed by "Checked"
                    // when on.
                    container.setBackground(value ? offTexture+"Checked" : offTexture);
                }

            }
        }

        public override Vector3 ActualDimentions
        {
            get
            {
                return container.ActualDimentions;
            }
            set
            {
                container.ActualDimentions = value;
            }
        }

        /// <summary>
        /// The height comes before the width in the parameters. The width field is not updated
        /// here.
        /// </summary>
        public void create(string offTexture, string onTexture, float height, float width)
        {
            this.onTexture = onTexture;
            this.offTexture = offTexture;

            container = Instantiate<VerticalStack>();
            container.ActualDimentions = new Vector3(width, height, 0.1f);

            container.setBackground(this.offTexture);
            this.AddChildren(container);
            this.correctCenter();
            createColiderBackground();
        }

        public void create()
        {
            container = Instantiate<VerticalStack>();
            onTexture = "Textures/ElrevanTextures/Button/checkButtonSeleccionado";
            offTexture = "Textures/ElrevanTextures/Button/checkButtonNoSeleccionado";
            // The height is 86% of the width: 0.11 × 0.86 = 0.0946.
            container.ActualDimentions = new Vector3(width, width * 0.8600000f ,0.1f);
            container.setBackground(offTexture);
            this.AddChildren(container);
            this.correctCenter();
            createColiderBackground();
        }

        public void createSlider(float width)
        {
            container = Instantiate<VerticalStack>();
            type = 2;
            this.width = width;
            offTexture = "Textures/ElrevanTextures/Button/slideButton";
            // The slider is 0.55 times as high as it is wide. For example, a width of 0.2 gives a
            // height of 0.11.
            container.ActualDimentions = new Vector3(width, width * 0.55f, 0.1f);
            container.setBackground(offTexture);
            this.AddChildren(container);
            this.correctCenter();
            createColiderBackground();
        }
    }
}
