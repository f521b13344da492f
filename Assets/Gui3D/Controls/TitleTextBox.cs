/*
 * A text box preset to the Cybeno headline bold font and material, with grey text at size 0.08 and
 * the Text Box/Smooth shader. All of it is applied in AwakeContent through the base create.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class TitleTextBox : Gui3D.Base.TextBox
	{
		public TitleTextBox()
		{
		}
		
		public override void AwakeContent() 
		{
			string materialPath = "Unity3DGUIResources/Fonts/Cybeno/HeadlineBold/materialCybenoHeadlineBold";
			string fontPath = "Unity3DGUIResources/Fonts/Cybeno/HeadlineBold/fontCybenoHeadlineBold";
			Color fontColor = MyColors.TEXT_GREY;
			float fontSize = 0.08f;
			string shader = "Text Box/Smooth";
			
			create(materialPath, fontPath, fontColor, fontSize, shader);
			
		}
	}
	
}
