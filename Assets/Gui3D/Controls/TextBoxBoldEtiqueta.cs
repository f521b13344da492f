/*
 * A text box preset to the Cybeno bold font and material, black, size 0.07, with the Text
 * Box/Smooth shader. All of it is applied in AwakeContent through the base create.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class TextBoxBoldEtiqueta : Gui3D.Base.TextBox {
		public TextBoxBoldEtiqueta() {
		}
		
		public override void AwakeContent() {
			string materialPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/materialCybenoBold";
			string fontPath = "Unity3DGUIResources/Fonts/Cybeno/Bold/fontCybenoBold";
			Color fontColor = Color.black;
			float fontSize = 0.07f;
			string shader = "Text Box/Smooth";
			
			create(materialPath, fontPath, fontColor, fontSize, shader);

		}
	}
}
