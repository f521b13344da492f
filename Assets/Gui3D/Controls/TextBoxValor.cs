/*
 * A text box preset to the Cybeno regular font and material, black, size 0.07, with the Text
 * Box/Alpha Blend shader. All of it is applied in AwakeContent through the base create.
 */
using UnityEngine;
namespace Gui3D.Controls
{
	public class TextBoxValor : Gui3D.Base.TextBox
	{
		public TextBoxValor()
		{
		}
		
		public override void AwakeContent() 
		{
			string materialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string fontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			Color fontColor = Color.black;
			float fontSize = 0.07f;
			string shader = "Text Box/Alpha Blend";
			
			create(materialPath, fontPath, fontColor, fontSize, shader);
			
		}
	}
}
