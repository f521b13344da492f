/*
 * Configures a Cybeno-styled text input. AwakeContent loads a normal and a red background texture,
 * builds the control with the Cybeno regular font, grey text and a fixed background size, and adds
 * a handler. When the field loses focus, that handler shows the form's first error for this field
 * in a message box. setErrorState and clearErrorState swap the background texture between the two
 * loaded textures.
 */
using System;
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class CybenoTextInput : TextInput 
	{

        Texture normalMat;
        Texture errorMat;

	    public override void AwakeContent()
        {
		    normalMat 			= Resources.Load( "Textures/ElrevanTextures/TextInputs/TextBoxLarge") as Texture;
            errorMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxLargeRed") as Texture;
		
		    gameObject.name 	= "CybenoTextInput";
		
		    string fontMaterial 				= "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
		    string fontFile						= "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
		    Color color							= MyColors.TEXT_GREY;
		    string backgroundName 				= "Textures/ElrevanTextures/TextInputs/TextBoxLarge";
		
		    backgroundDimentions				= new Vector3(0.76f,0.125f,0.1f);
		    create( fontMaterial, fontFile, color, backgroundDimentions, backgroundName);

            // The handler is registered once per AwakeContent. When no Form is attached, leaving
            // the field shows nothing, and a message that is empty or only whitespace is also
            // suppressed.
            LostFocus += new TextInput.LostFocusEventHandler(delegate(Gui3D.Base.TextInput sender)
            {
                //Hace validaciones y alertas al salir del texto
                if (Form != null)
                {
                    String error = Form.getFirstErrorMessage(this);
                    if (error != null && error.Trim().Length > 0)
                    {
                        MessageBox.Notification(error, "Aceptar", "Cybeno");
                    }
                }
            }
            );

	    }

        public override void setErrorState(String errorMsg)
        {
            // Only the texture changes here. errorMsg is not displayed, because the message box
            // comes from the LostFocus handler instead.
            backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = errorMat;
        }

        public override void clearErrorState()
        {
            backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = normalMat;
        }



    }
}
