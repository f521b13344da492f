/*
 * Configures a bold Cybeno text box with white text at size 0.07 over the smooth background, and
 * passes the settings to the inherited create call from AwakeContent.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoBoldWhiteTextBox : TextBox
	{
		public CybenoBoldWhiteTextBox ()
		{
		}
		
		public override void AwakeContent ()
		{
			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/materialCybenoBold";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/fontCybenoBold";
			
			Color textColor = Color.white;
			float defaultTextSize = 0.07f;
			
			string backGroundTexturePath = "Text Box/Smooth";
			
			create(textMaterialPath, textFontPath, textColor, defaultTextSize, backGroundTexturePath);
		}
	}
}
