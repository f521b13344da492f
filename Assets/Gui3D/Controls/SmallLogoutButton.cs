/*
 * A small blue button, 0.225 by 0.1, with the logout icon centred in front at local z -1. It
 * builds from the pushed and normal blue images, destroys those loaded image objects after create,
 * and keeps the text box centred.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class SmallLogoutButton : Gui3D.Base.Button
	{
		public SmallLogoutButton ()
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

			GameObject arrow = ImageHandler.getImageFromResources ("Textures/ElrevanTextures/Navigation/logout", 0.08f);
			arrow.transform.parent = transform;
			arrow.transform.localPosition = new Vector3 (0f, 0f, -1f);

			transform.Find ("TextBox").transform.localPosition = new Vector3(0, 0, -0.1f);
		}
	}
}
