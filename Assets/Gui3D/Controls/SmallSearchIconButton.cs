/*
 * A small blue button, 0.225 by 0.1, carrying the iconLupa image just left of centre in front at
 * local z -1. The loaded pushed and normal images are destroyed after create, and the empty text
 * box is shifted right and left-aligned.
 */
using UnityEngine;


namespace Gui3D.Controls
{
	public class SmallSearchIconButton : Gui3D.Base.Button
	{
		public SmallSearchIconButton ()
		{
		}

		public override void AwakeContent ()
		{
			Vector3 size = new Vector3 ( 0.225f, 0.1f, 0.1f );
			GameObject pushedImage = LoadImage( "Unity3DGUIResources/Textures/buttonBluePushed", size.x, size.y );
			GameObject normalImage = LoadImage( "Unity3DGUIResources/Textures/buttonBlueNormal", size.x, size.y );
			create( "", Color.white, 0.06f, pushedImage, normalImage, 1f );
			Destroy( normalImage.gameObject );
			Destroy( pushedImage.gameObject );

			GameObject arrow = ImageHandler.getImageFromResources ("Textures/ElrevanTextures/icons/iconLupa", 0.08f);
			arrow.transform.parent = transform;
			arrow.transform.localPosition = new Vector3 (-0.007f, 0f, -1f);

			transform.Find ("TextBox").transform.localPosition = new Vector3(0.066f, 0, -0.1f);

			this.AlignmentMode = CCText.AlignmentMode.Left;
		}
	}
}
