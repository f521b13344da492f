using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class CybenoWhiteFormLabel : TextBox 
	{

	    /// <summary>
	    /// The scale is 0.08, larger than the 0.06 of CybenoWhiteTextBox; otherwise the two
	    /// classes share the same font and outline.
	    /// </summary>
	    public override void AwakeContent()
	    {
		    string fontMaterial 			= "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
		    string fontFile					= "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
		    Color color						= Color.white;
		    float floatScale				= 0.08f;
		    string outlineMaterial			= "Text Box/Smooth";
		    create(fontMaterial, fontFile, color, floatScale, outlineMaterial);
	    }

	}
}
