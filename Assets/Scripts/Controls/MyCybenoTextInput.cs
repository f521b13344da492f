/*
 * Builds a single-line text input whose background texture and size come either from explicit
 * values or from a preset. AwakeContent does nothing, so one of the two create methods must run
 * before the control is used. Each create loads a normal texture and a red texture, calls the base
 * create with the shared font, and hooks a focus-loss handler that shows the form's first error
 * for this field in a notification. The error methods then swap the background texture between the
 * two textures that create loaded.
 */
using System;
using UnityEngine;
using Gui3D.Base;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts;

namespace Scripts.Controls
{
    public class MyCybenoTextInput : TextInput
    {
        
        
        /// <summary>
        /// Presets read by getBackgroundPath to pick the texture and by create(BackgroundColor) to
        /// pick the size.
        /// </summary>
        public enum BackgroundColor { White, Gray, Blue, SmallBlue, SmallGray,ExtraSmallGray,TextAreaGray }



        private Texture normalMat;
        private Texture errorMat;

        public MyCybenoTextInput()
            : base()
        {
        }

        public override void AwakeContent()
        {
            
        }

        /// <summary>
        /// background serves both as the resource path for normalMat and as the base background
        /// path, so clearErrorState restores the same texture the base first showed.
        /// </summary>
        public void create(string background, float width, float height)
        {
                this.normalMat = Resources.Load(background) as Texture;
                this.errorMat = Resources.Load("Textures/ElrevanTextures/TextInputs/RedTextBox") as Texture;
                gameObject.name = "MyCybenoTextInput";
                String materialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
                String fontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";

                Color fontColor = MyColors.grayText;

                // Depth is fixed at 0.1; width and height are taken as given.
                this.backgroundDimentions = new Vector3(width, height, 0.1f);

                this.create(materialPath, fontPath, fontColor, backgroundDimentions, background);

                this.LostFocus += new TextInput.LostFocusEventHandler(
                    delegate(TextInput sender)
                    {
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

        /// <summary>
        /// Maps presets to textures: the three gray presets share one texture, the two blue presets
        /// share another, and TextAreaGray gets the area texture. Every declared value is matched;
        /// any other value cast to the enum yields an empty string.
        /// </summary>
        public static String getBackgroundPath(BackgroundColor backgroundColor)
        {
                String backgroundPath = String.Empty;

                if (backgroundColor == BackgroundColor.Gray || backgroundColor == BackgroundColor.SmallGray || backgroundColor == BackgroundColor.ExtraSmallGray)
                {
                    backgroundPath = "Textures/ElrevanTextures/TextInputs/GrayTextBox";
                }
                else if (backgroundColor == BackgroundColor.White)
                {
                    backgroundPath = "Textures/ElrevanTextures/TextInputs/WhiteTextBox";
                }
                else if (backgroundColor == BackgroundColor.Blue || backgroundColor == BackgroundColor.SmallBlue)
                {
                    backgroundPath = "Textures/ElrevanTextures/TextInputs/BlueTextBox";
                }
                else if (backgroundColor == BackgroundColor.TextAreaGray)
                {
                    backgroundPath = "Textures/ElrevanTextures/TextInputs/GrayTextBoxArea";
                }
                return backgroundPath;
        }
        public void create(BackgroundColor backgroundColor)
        {
            
            String backgroundPath = getBackgroundPath(backgroundColor);

            this.normalMat = Resources.Load(backgroundPath) as Texture;
            this.errorMat = Resources.Load("Textures/ElrevanTextures/TextInputs/RedTextBox") as Texture;
            gameObject.name = "MyCybenoTextInput";
            String materialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
            String fontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";

            Color fontColor = MyColors.grayText;

            // SmallBlue and SmallGray are 0.42 by 0.1 and ExtraSmallGray is 0.21 by 0.1; every
            // other preset, TextAreaGray included, is 0.76 by 0.125.
            if (backgroundColor == BackgroundColor.SmallBlue || backgroundColor == BackgroundColor.SmallGray)
            {
                this.backgroundDimentions = new Vector3(0.42f, 0.1f, 0.1f);
            }
            else if (backgroundColor == BackgroundColor.ExtraSmallGray)
            {
                this.backgroundDimentions = new Vector3(0.21f, 0.1f, 0.1f);
            }
            else
            {
                this.backgroundDimentions = new Vector3(0.76f, 0.125f, 0.1f);
            }
            this.create(materialPath, fontPath, fontColor, backgroundDimentions, backgroundPath);

            // These text tweaks run after base create and act on the text object it built;
            // SmallBlue and SmallGray change only the text width.
            if (backgroundColor == BackgroundColor.SmallBlue || backgroundColor == BackgroundColor.SmallGray)
            {
                this.CCText.Width = 6f;
            }

            // ExtraSmallGray shrinks the font to 0.06 and narrows the text width to 4.57.
            if (backgroundColor == BackgroundColor.ExtraSmallGray)
            {
                this.FontSize = 0.06f;
                this.CCText.Width = 4.57f;
            }
            // Same handler as in the other create: a form must be set, and a blank message is not
            // shown.
            this.LostFocus += new TextInput.LostFocusEventHandler(
                delegate(TextInput sender)
                {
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

        /// <summary>
        /// errorMsg is not used; only the background texture changes.
        /// </summary>
        public override void setErrorState(string errorMsg)
        {
            this.backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = this.errorMat;
        }

        public override void clearErrorState()
        {
            this.backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = this.normalMat;
        }
    }
}
