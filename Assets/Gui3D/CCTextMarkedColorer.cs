/*
 * Colors the text of a CCText that lies between a begin and an end marker character. It walks the
 * visible characters in order and writes one color to each character's four vertices. It switches
 * to this modifier's color after the begin marker and back to the text's own color at the end
 * marker.
 */
using UnityEngine;

public sealed class CCTextMarkedColorer : CCTextModifier
{
	public Color color;
	public string beginSymbol = "[";
	public string endSymbol = "]";
	
	public override void Modify (CCText text)
	{
		// Only the first character of each symbol string counts, so both strings must be
		// non-empty.
		char begSymb = beginSymbol[0];
		char endSymb = endSymbol[0];
		
		Color defaultColor = text.Color;
		Color[] newColors = text.colors;
		
		Color color = defaultColor;
		
		for(int i = 0, vertexIndex = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			// Characters at or below space are skipped without advancing vertexIndex, so each
			// visible character owns the next four color entries.
			if(ch<=' ') continue;
			
			// The begin marker keeps the color that was active before it. For "a[bc]d", the
			// characters a, [, ] and d get the default color, and b and c get the marker color.
			if(ch==begSymb)
			{
				// store the current color
				newColors[vertexIndex+0] = color;
				newColors[vertexIndex+1] = color;
				newColors[vertexIndex+2] = color;
				newColors[vertexIndex+3] = color;
				
				color = this.color;
			}
			else if(ch==endSymb)
			{
				color = text.Color;
				
				// store the current color
				newColors[vertexIndex+0] = color;
				newColors[vertexIndex+1] = color;
				newColors[vertexIndex+2] = color;
				newColors[vertexIndex+3] = color;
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
