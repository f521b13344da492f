/*
 * Builds a button of fixed 0.225 × 0.1 world size from two background images, which are destroyed
 * as soon as create returns. A 0.08 map icon is added at local z −1.
 */
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class GPSButton : Button {

		public GPSButton () : base()
		{
		}

		public override void AwakeContent () {
			Vector3 dimentions= new Vector3(0.225f, 0.1f, 0.1f);
			
			GameObject pushedTexture = LoadImage ("Unity3DGUIResources/Textures/buttonBluePushed", dimentions.x, dimentions.y);
			GameObject normalTexture = LoadImage ("Unity3DGUIResources/Textures/buttonBlueNormal", dimentions.x, dimentions.y);
			
			create ("", Color.white, 0.06f,  pushedTexture, normalTexture, 1f);
			
			Destroy(normalTexture.gameObject);
			Destroy(pushedTexture.gameObject);


			GameObject star = ImageHandler.getImageFromResources("Textures/ElrevanTextures/Navigation/iconmapa" ,0.08f);
			star.transform.parent = transform;
			star.transform.localPosition = new Vector3(0, 0, -1);
			// Expects create to have made a child named "TextBox", and moves it to z −0.1.
			transform.Find("TextBox").transform.localPosition = new Vector3(0, 0, -0.1f);
		}
	}
}
