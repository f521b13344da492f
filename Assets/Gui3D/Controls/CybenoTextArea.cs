/*
 * Sets up a 1.1 by 0.5 multi-line text input in regular grey Cybeno type. The normal and red
 * background textures are loaded once in AwakeContent and swapped on the background renderer by
 * setErrorState and clearErrorState. On losing focus, the owning form's first error for this
 * input, if any, is shown as a notification.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoTextArea : TextInput
	{
		Texture normalMat;
		Texture errorMat;
		
		
		
		public CybenoTextArea ()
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
			
			backgroundDimentions = new Vector3(1.1f, 0.5f, 0.1f);
			
			create(textMaterialPath, textFontPath, textColor, backgroundDimentions, backGroundTexturePath);
			
			LostFocus += (TextInput sender) => {
				
				if (Form!=null)
				{
					string errorMsg = Form.getFirstErrorMessage(this);
					
					// A message that is null, empty or only whitespace counts as no error, so no
					// popup appears.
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
