using UnityEngine;
using Gui3D.Controls;

/// <summary>
/// An icon: an Images holder showing one texture from Resources, sized by its height.
/// </summary>
public class Image : Images
{
	/// <summary>
	/// Shows the Resources texture at path, height world units tall and as wide as its aspect ratio
	/// gives; the icon takes that size.
	/// </summary>
	public void createFromResources(string path, float height)
	{
		GameObject plane = ImageHandler.getImageFromResourcesH(path, height);
		Vector2 size = ImageHandler.getImageWorldDimentions(plane);
		ActualDimentions = new Vector3(size.x, size.y, 0);
		plane.transform.parent = transform;
		plane.transform.localPosition = Vector3.zero;
	}
}
