/*
 * Colors each visible character whose code lies in the inclusive range from the first character of
 * rangeBeginSymbol to the first of rangeEndSymbol. All other visible characters keep the text's
 * default color. With the defaults "A" and "Z", only uppercase ASCII letters are recolored. Both
 * symbol strings must be non-empty.
 */
using UnityEngine;

public sealed class CCTextRangeColorer : CCTextModifier
{
	public Color color;
	public string rangeBeginSymbol = "A";
	public string rangeEndSymbol = "Z";
	
	public override void Modify (CCText text)
	{
		char begSymb = rangeBeginSymbol[0];
		char endSymb = rangeEndSymbol[0];
		
		Color defaultColor = text.Color;
		Color[] newColors = text.colors;
		
		Color color = defaultColor;
		
		for(int i = 0, vertexIndex = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			// Whitespace has no quad, so vertexIndex stays put for it.
			if(ch<=' ') continue;
			
			if(begSymb<=ch && ch<=endSymb)
			{
				// store the current color
				newColors[vertexIndex+0] = this.color;
				newColors[vertexIndex+1] = this.color;
				newColors[vertexIndex+2] = this.color;
				newColors[vertexIndex+3] = this.color;
			}
			else
			{
				// store the current color
				newColors[vertexIndex+0] = color;
				newColors[vertexIndex+1] = color;
				newColors[vertexIndex+2] = color;
				newColors[vertexIndex+3] = color;
			}
			
			vertexIndex += 4;
		}
		
		text.mesh.colors = newColors;
	}
}
