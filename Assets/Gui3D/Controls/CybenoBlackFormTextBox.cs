/*
 * Configures a form text box with the regular Cybeno font, black text, a smaller 0.07 text size
 * and the smooth background, and passes these settings to the inherited create call in
 * AwakeContent.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoBlackFormTextBox : TextBox
	{
		public CybenoBlackFormTextBox ()
		{
		}
		
		public override void AwakeContent ()
		{
			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			
			Color textColor = Color.black;
			float defaultTextSize = 0.07f;

			string backGroundTexturePath = "Text Box/Smooth";
			
			create(textMaterialPath, textFontPath, textColor, defaultTextSize, backGroundTexturePath);
		}
	}
}
