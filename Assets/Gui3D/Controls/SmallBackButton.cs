/*
 * A small blue button with a back arrow. It builds the base button from pushed and normal blue
 * images sized 0.225 by 0.1, then destroys those loaded image objects. The arrow sits at the left,
 * in front at local z -1, and the text box is shifted right and left-aligned.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class SmallBackButton : Gui3D.Base.Button
	{
		public SmallBackButton ()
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

			GameObject arrow = ImageHandler.getImageFromResources ("Textures/ElrevanTextures/Navigation/ArrowSmall", 0.08f);
			arrow.transform.parent = transform;
			arrow.transform.localPosition = new Vector3 (-0.07f, 0f, -1f);

			transform.Find ("TextBox").transform.localPosition = new Vector3(0.066f, 0, -0.1f);

			this.AlignmentMode = CCText.AlignmentMode.Left;
		}
	}
}
