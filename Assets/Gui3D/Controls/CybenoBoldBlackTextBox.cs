/*
 * Configures a bold Cybeno text box with black text at size 0.08. Unlike the smooth-background
 * variants, it gives the inherited create call the alpha-blend background path.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class CybenoBoldBlackTextBox : TextBox
	{
		public CybenoBoldBlackTextBox ()
		{
		}
		
		public override void AwakeContent ()
		{
			string textMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/materialCybenoBold";
			string textFontPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/fontCybenoBold";
			
			Color textColor = Color.black;
			float defaultTextSize = 0.08f;
			
			string backGroundTexturePath = "Text Box/Alpha Blend";
			
			create(textMaterialPath, textFontPath, textColor, defaultTextSize, backGroundTexturePath);
		}
	}
}
