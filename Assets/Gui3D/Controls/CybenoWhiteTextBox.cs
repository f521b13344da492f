/*
 * Configures a text box in the white Cybeno regular font at scale 0.06 with the smooth outline
 * material, by passing these settings to the inherited create call.
 */
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class CybenoWhiteTextBox : TextBox 
	{

	    public override void AwakeContent()
	    {
		    string fontMaterial 			= "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
		    string fontFile					= "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
		    Color color						= Color.white;
            float floatScale = 0.06f;
		    string outlineMaterial			= "Text Box/Smooth";
		    create(fontMaterial, fontFile, color, floatScale, outlineMaterial);
	    }

	}
}
