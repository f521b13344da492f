/*
 * Sets up a 1.0 by 0.2 text input in regular grey Cybeno type whose background turns to a red
 * texture while in error. AwakeContent loads both textures once. setErrorState and clearErrorState
 * only swap the background renderer's main texture, and they ignore the message argument. When the
 * input loses focus and belongs to a form, the form's first error message for it is shown in a
 * notification with an accept button.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoSmallTextArea : TextInput
	{
		Texture normalMat;
		Texture errorMat;
				
		public CybenoSmallTextArea ()
		{
		}
		
		public override void AwakeContent ()
		{
			this.normalMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxArea") as Texture;
			this.errorMat = Resources.Load("Textures/ElrevanTextures/TextInputs/TextBoxAreaRed") as Texture;
			
			name = "CybenoTextInput";
			
			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			
			Color textColor = MyColors.TEXT_GREY;

			string backGroundTexturePath = "Textures/ElrevanTextures/TextInputs/TextBoxArea";
			
			backgroundDimentions = new Vector3(1.0f, 0.2f, 0.1f);
			
			create(textMaterialPath, textFontPath, textColor, backgroundDimentions, backGroundTexturePath);
			
			LostFocus += (TextInput sender) => {
				
				if (Form!=null)
				{
					string errorMsg = Form.getFirstErrorMessage(this);
					
					if (errorMsg != null && errorMsg.Trim().Length > 0)
					{
						MessageBox.Notification(errorMsg, "Aceptar", "Cybeno");
					}
				}
			};
		}
		
		public override void setErrorState (string errorMsg)
		{
			backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = errorMat;
		}
		
		public override void clearErrorState()
		{
			backGroundGo.gameObject.GetComponent<Renderer>().material.mainTexture = normalMat;
		}
	}
}
