/*
 * Builds a fixed 0.1-unit square checkbox that shows a gold or grey icon according to status.
 * AwakeContent builds both icon quads under itself, deactivates them, adds a collider and
 * subscribes HandleTapEvent to taps. correctCenter then activates only the icon that matches
 * status.
 */
using UnityEngine;
using Gui3D.Base;

namespace Gui3D.Controls
{
	public class FavCheckBox : CheckBox {

		public FavCheckBox () : base()
		{
		}

		public override void AwakeContent () {
			this.name = "Checkbox";

			trueTexture = LoadImage ("Textures/ElrevanTextures/Icons/iconFavGold", ActualDimentions.x, ActualDimentions.y);
			falseTexture = LoadImage ("Textures/ElrevanTextures/Icons/iconFavGrey", ActualDimentions.x, ActualDimentions.y);
			
			trueTexture.gameObject.transform.parent = this.gameObject.transform;
			falseTexture.gameObject.transform.parent = this.gameObject.transform;
			
			deactivateGO (falseTexture);
			deactivateGO (trueTexture);
			
			// Collider
			this.gameObject.AddComponent<BoxCollider>();
			
			TapEvent += new TapEventHandler (HandleTapEvent);
		}


		public override Vector3 ActualDimentions {
			get {
				return new Vector3(0.1f, 0.1f, 0.1f);
			}
		}
		
		public override void correctColliderSize(){
			Vector3 parentDimentions = ActualDimentions;
			Vector3 parentScale = this.gameObject.transform.localScale;
			BoxCollider tempCollider = this.gameObject.GetComponent<BoxCollider>();
			// Dividing by local scale makes the collider cover 0.1 world units once scaled; scale
			// 2 gives size 0.05. Depth is fixed at 0.2.
			tempCollider.size = new Vector3 (parentDimentions.x/ parentScale.x, parentDimentions.y/ parentScale.y, 0.2f);
		}

		
		public override void correctCenter(bool animated = false){
			base.correctCenter(animated);
			
			if(status){
				activateGO(trueTexture);
				deactivateGO(falseTexture);
			}else{
				activateGO(falseTexture);
				deactivateGO(trueTexture);
			} 
		}

		private static GameObject LoadImage(string path, float worldWidth, float worldHeight){

			GameObject image = new GameObject("Image");
			
			// Set before the image has a parent, so this is a world position. Assigning
			// transform.parent in AwakeContent keeps it.
			image.transform.localPosition = new Vector3(0f, 0f, 2f);
			image.transform.localScale = Vector3.one;
			image.transform.Rotate(0, 180, 90);
			
			MeshFilter meshFilter = (MeshFilter)image.AddComponent (typeof(MeshFilter));
			// Width and height are passed swapped; the 90° turn about Z above swaps them back.
			meshFilter.mesh = Helpers.CreateMesh (worldHeight, worldWidth);
			
			MeshRenderer meshRenderer = image.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

			meshRenderer.material.shader = Shader.Find ("Mobile/Particles/Alpha Blended");

			meshRenderer.material.color = new Color(1f, 1f, 1f, 1f);

			Texture2D textura = Resources.Load(path) as Texture2D;
			meshRenderer.material.mainTexture = textura;

			return image;
		}

	}
}
