/*
 * Configures a text box with the bold Cybeno font, the menu-button grey text colour, a text size
 * of 0.08 and the smooth background, and passes all five settings to the inherited create call
 * during AwakeContent.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoBlackBoldTextBox : TextBox
	{
		public CybenoBlackBoldTextBox ()
		{
		}
		
		public override void AwakeContent ()
		{
			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/materialCybenoBold";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/fontCybenoBold";
			
			Color textColor = MyColors.MENU_BUTTON_GREY;
			float defaultTextSize = 0.08f;
			
			string backGroundTexturePath = "Text Box/Smooth";
			
			create(textMaterialPath, textFontPath, textColor, defaultTextSize, backGroundTexturePath);
		}
	}
}
