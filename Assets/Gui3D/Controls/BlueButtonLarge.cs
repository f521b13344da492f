/*
 * Builds a 0.9 by 0.09 blue button from two copies of one texture, the pressed copy flipped 180
 * degrees about x. It passes them to create with placeholder text and destroys both templates once
 * create returns.
 */
using UnityEngine;
using Gui3D;
using Gui3D.Base;

namespace Gui3D.Controls
{
	public class BlueButtonLarge :  Gui3D.Base.Button
	{
		public BlueButtonLarge ()
		{
		}
						
		public override void  AwakeContent ()
		{
			float height = 0.09f;
			Vector3 backgroundDimentions = new Vector3 (
				0.9f,
				height,
				0.1f);

			GameObject BlueButtonGo = LoadImage ("Textures/ElrevanTextures/Button/ButtonBlue", backgroundDimentions.x, backgroundDimentions.y);
			GameObject BlueButtonSelectedGo = LoadImage ("Textures/ElrevanTextures/Button/ButtonBlue", backgroundDimentions.x, backgroundDimentions.y);
			BlueButtonSelectedGo.transform.Rotate (180f, 0f, 0f);

			create ("_", Color.white, 0.08f, BlueButtonGo, BlueButtonSelectedGo, 1f);

			GameObject.Destroy (BlueButtonSelectedGo.gameObject);
			GameObject.Destroy (BlueButtonGo.gameObject);
		}

	}
}
