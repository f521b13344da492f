/*
 * A 0.09-square button that uses the same cancel image for both its pushed and normal states. The
 * loaded image objects are destroyed after create, and the empty text box is shifted right and
 * left-aligned.
 */
using UnityEngine;


namespace Gui3D.Controls
{
	public class SmallCancelButton : Gui3D.Base.Button
	{
		public SmallCancelButton ()
		{
		}

		public override void AwakeContent ()
		{
			Vector3 size = new Vector3 ( 0.09f, 0.09f, 0.1f );
			GameObject pushedImage = LoadImage( "Textures/ElrevanTextures/Button/cancelSearch", size.x, size.y );
			GameObject normalImage = LoadImage( "Textures/ElrevanTextures/Button/cancelSearch", size.x, size.y );
			create( "", Color.white, 0.06f, pushedImage, normalImage, 1f );
			Destroy( normalImage.gameObject );
			Destroy( pushedImage.gameObject );

			transform.Find ("TextBox").transform.localPosition = new Vector3(0.066f, 0, -0.1f);

			this.AlignmentMode = CCText.AlignmentMode.Left;
		}
	}
}
