/*
 * Applies one vertical gradient across the whole text block. The vertical position of each vertex
 * within the text's y bounds sets how far its color sits between bottomColor and topColor.
 */
using UnityEngine;

public sealed class CCTextVerticalColorer : CCTextModifier
{
	public Color topColor    = Color.white;
	public Color bottomColor = Color.red;
	
	public override void Modify (CCText text)
	{
		float min = text.minBounds.y;
		// Stores the reciprocal of the height. With min 0 and max 2, range is 0.5, so a vertex at
		// y 1 gets the midpoint color.
		float range = 1.0f/(text.maxBounds.y-min);
		
		Vector3[] vertices = text.vertices;
		Color[]   colors   = text.colors;
		
		for(int i = 0, vertexIndex = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if(ch<=' ') continue;
			
			// Vertices 0 and 2 of each quad give the top and bottom heights, and each color is
			// shared by a pair of vertices.
			Color topChColor    = Color.Lerp(bottomColor, topColor, (vertices[vertexIndex+0].y-min)*range);
			Color bottomChColor = Color.Lerp(bottomColor, topColor, (vertices[vertexIndex+2].y-min)*range);
			
			// store the current color
			colors[vertexIndex+0] = topChColor;
			colors[vertexIndex+1] = topChColor;
			colors[vertexIndex+2] = bottomChColor;
			colors[vertexIndex+3] = bottomChColor;
			
			vertexIndex += 4;
		}
		
		text.mesh.colors = colors;
	}
}
