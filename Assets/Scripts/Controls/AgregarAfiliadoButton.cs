/*
 * Builds a blue push button with no caption that shows an add-user icon. AwakeContent loads pushed
 * and normal images sized 0.225 by 0.125 and passes them to the base create, then destroys the
 * loaded image objects. It then parents the icon at local z -1 and moves the TextBox child to z
 * -0.1.
 */
using System;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Controls
{
    public class AgregarAfiliadoButton : Gui3D.Base.Button
    {
        public AgregarAfiliadoButton()
            : base()
        {

        }
        public override void AwakeContent()
        {
            Vector3 dimentions = new Vector3(0.225f, 0.125f, 0.1f);
            GameObject mouseDown = Gui3D.Base.Button.LoadImage("Unity3DGUIResources/Textures/buttonBluePushed", dimentions.x, dimentions.y);
            GameObject mouseUp = Gui3D.Base.Button.LoadImage("Unity3DGUIResources/Textures/buttonBlueNormal", dimentions.x, dimentions.y);

            base.create(String.Empty, Color.white, 0.06f, mouseDown, mouseUp, 1.0f);

            UnityEngine.Object.Destroy(mouseUp.gameObject);
            UnityEngine.Object.Destroy(mouseDown.gameObject);

            GameObject image = ImageHandler.getImageFromResources("Textures/ElrevanTextures/Navigation/user-add", 0.08f);
            // Parenting comes before positioning, so the z of -1 is measured in the button's local
            // space.
            image.transform.parent = this.transform;

            image.transform.localPosition = new Vector3(0, 0, -1.0f);

            this.transform.FindChild("TextBox").transform.localPosition = new Vector3(0, 0, -0.1f);
        }
    }
}
