/*
 * Builds a checkbox that shows a 0.08-size image when checked and an empty object passed to
 * deactivateGO when unchecked. Both source objects are destroyed once create returns.
 */
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class GreenCheckBox : CheckBox {

		public GreenCheckBox () : base()
		{
		}

		public override void AwakeContent () {
			this.name = "Checkbox";
			
			GameObject textureCheckedGo = ImageHandler.getImageFromResources("Textures/ElrevanTextures/Other/Checked", 0.08f);
			GameObject textureUncheckedGo = new GameObject();
			MyGameObject.deactivateGO(textureUncheckedGo);
			
			create (textureCheckedGo, textureUncheckedGo, 1f);
			Destroy (textureCheckedGo.gameObject);
			Destroy (textureUncheckedGo.gameObject);
		}
	}
}
