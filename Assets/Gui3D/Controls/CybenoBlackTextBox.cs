/*
 * Configures a text box with the regular Cybeno font, the grey text colour, a size of 0.08 and the
 * smooth background; AwakeContent passes these settings to the inherited create call.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoBlackTextBox : TextBox
	{
		public CybenoBlackTextBox ()
		{
		}
		
		public override void AwakeContent ()
		{
			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			
			Color textColor = MyColors.TEXT_GREY;
			float defaultTextSize = 0.08f;
			
			string backGroundTexturePath = "Text Box/Smooth";
			
			create(textMaterialPath, textFontPath, textColor, defaultTextSize, backGroundTexturePath);
		}
	}
}
