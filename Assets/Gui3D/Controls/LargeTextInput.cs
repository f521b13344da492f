/*
 * Configures a wide text input in black regular Cybeno type over the large text-box texture, and
 * passes its dimensions to the inherited create call.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class LargeTextInput : TextInput
	{
		public LargeTextInput ()
		{
		}
		
		public override void AwakeContent ()
		{
			name = "CybenoTextInput";

			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			
			Color textColor = Color.black;
			
			string backGroundTexturePath = "Textures/ElrevanTextures/TextInputs/TextBoxLarge";
			
			float backgroundWith = 8;
			float backgroundHeight = 0.09f;
			
			// The x extent is 0.09 times the width value, so 0.09 × 8 gives 0.72; the height is
			// 0.09 and the depth 0.5.
			float backgroundDepth = 0.09f*backgroundWith;
			backgroundDimentions = new Vector3(backgroundDepth, backgroundHeight, 0.5f);
			
			create(textMaterialPath, textFontPath, textColor, backgroundDimentions, backGroundTexturePath);
		}
	}
}
