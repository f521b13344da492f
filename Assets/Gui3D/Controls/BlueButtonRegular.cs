/*
 * Builds a blue button whose width follows a 4.32 aspect ratio: 0.125 * 4.32 = 0.54 wide by 0.125
 * high. Both states use one texture, the pressed copy flipped about x. The templates are destroyed
 * after create.
 */
using UnityEngine;
using Gui3D;
using Gui3D.Base;

namespace Gui3D.Controls
{
	public class BlueButtonRegular :  Gui3D.Base.Button
	{
		public BlueButtonRegular ()
		{
		}
						
		public override void  AwakeContent ()
		{
			float aspectRatio = 4.32f; //el asset esta pensado para el Asus Transformer
			float height = 0.125f;
			float width = height * aspectRatio;
			Vector3 backgroundDimentions = new Vector3 (
				width,
				height,
				0.1f);

			GameObject BlueButtonGo = LoadImage("Textures/ElrevanTextures/Button/ButtonBlue", backgroundDimentions.x, backgroundDimentions.y);
			GameObject BlueButtonSelectedGo = LoadImage("Textures/ElrevanTextures/Button/ButtonBlue", backgroundDimentions.x, backgroundDimentions.y);
			BlueButtonSelectedGo.transform.Rotate (180f, 0f, 0f);
			
			create("_", Color.white, 0.08f, BlueButtonGo, BlueButtonSelectedGo, 1f);
			
			GameObject.Destroy (BlueButtonSelectedGo.gameObject);
			GameObject.Destroy (BlueButtonGo.gameObject);
		}

	}
}
