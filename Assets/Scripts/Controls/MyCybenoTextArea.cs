/*
 * Sets up a fixed-size multi-line text input with a textured background as soon as it wakes.
 * AwakeContent loads a normal texture and a red texture, then builds the base input at 1.1 by 0.5.
 * On focus loss it asks the owning form for this field's first error message and shows it in a
 * notification. setErrorState and clearErrorState only swap the background texture between the two
 * loaded ones.
 */
using System;
using UnityEngine;
using Gui3D.Base;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts;

namespace Scripts.Controls
{
    public class MyCybenoTextArea : TextInput
    {
        

        

        private Texture normalMat;
        private Texture errorMat;

        public MyCybenoTextArea()
            : base()
        {
            
        }

        public override void AwakeContent()
        {
            // Both textures are loaded up front so the error methods can swap them without
            // reloading; normalMat is the same resource as backgroundPath below.
            this.normalMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxArea") as Texture;
            this.errorMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxAreaRed") as Texture;
            gameObject.name = "CybenoTextInput";
            String materialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
            String fontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";

            Color fontColor = MyColors.TEXT_GREY;

            String backgroundPath = "Textures/ElrevanTextures/TextInputs/TextBoxArea";

            this.backgroundDimentions = new Vector3(1.1f, 0.5f, 0.1f);


            this.create(materialPath, fontPath, fontColor, backgroundDimentions, backgroundPath);

            this.LostFocus += new TextInput.LostFocusEventHandler(
                delegate(TextInput sender)
                {
                    // Without a form nothing is checked, and an empty or blank message shows no
                    // notification.
                    if (this.Form != null)
                    {
                        String errorStr = this.Form.getFirstErrorMessage(this);
                        if (errorStr != null && errorStr.Trim().Length > 0)
                        {
                            MyMessageBox.Notification(errorStr, "Aceptar", "Cybeno");
                        }
                    }

                });
        }

        public override void setErrorState(string errorMsg)
        {
            // errorMsg is ignored here; the message is shown by the focus-loss handler instead.
            this.backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = this.errorMat;
        }

        public override void clearErrorState()
        {
            this.backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = this.normalMat;
        }






    }
}
