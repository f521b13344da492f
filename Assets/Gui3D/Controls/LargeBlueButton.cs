/*
 * Builds a button with centred text, no initial label and white text at size 0.075, using blue
 * pushed and normal textures sized 0.8 by 0.11.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class LargeBlueButton : Button
	{
		public LargeBlueButton ()
		{
		}
		
		public override void AwakeContent ()
		{
			Vector3 labelBackgroundDimetions = new Vector3(0.8f, 0.11f, 0.1f);
			
			GameObject mouseDownTextureGo = LoadImage("Unity3DGUIResources/Textures/buttonBluePushed", labelBackgroundDimetions.x, labelBackgroundDimetions.y);
			GameObject mouseUpTextureGo = LoadImage("Unity3DGUIResources/Textures/buttonBlueNormal", labelBackgroundDimetions.x, labelBackgroundDimetions.y);
			
			create("", Color.white, 0.075f, mouseDownTextureGo, mouseUpTextureGo, 1.0f);
			
			// Both loaded image objects are destroyed right after create returns, so nothing after
			// this line may rely on them.
			MonoBehaviour.Destroy(mouseUpTextureGo.gameObject);
			MonoBehaviour.Destroy(mouseDownTextureGo.gameObject);		
			
			AlignmentMode = CCText.AlignmentMode.Center;
		}
	}
}
