/*
 * Acts as a plain box whose size is held in pixels and converted through the orthographic camera.
 * Unless a BoxCollider is already present, awakening adds one along with a kinematic Rigidbody.
 * correctColliderSize fits the collider to the size divided by local scale, 2.5 deep.
 */
using Gui3D.Controls;
using UnityEngine;

namespace Gui3D.Controls
{
	public class Images : MyGameObject
	{
		public Images() : base()
		{
		}

		public override void AwakeContent () {
			this.name = "Images";

			if (!this.gameObject.GetComponent<BoxCollider> ()) {
				this.gameObject.AddComponent<Rigidbody>();
				this.gameObject.AddComponent<BoxCollider>();
				Rigidbody tempRigidBody = this.gameObject.GetComponent<Rigidbody> ();
				if (tempRigidBody != null) {
					tempRigidBody.isKinematic = true;
				}
			}
		}
		
		public Vector3 PixelDimentions { get; set; }

		/// <summary>
		/// Reading converts the stored pixels each time, so the world size follows the camera's
		/// current settings.
		/// </summary>
		public override Vector3 ActualDimentions { 
			get {
				return Helpers.FromPixelsToWorldUnits(PixelDimentions, BaseConfiguration.Script.orthographicCamera);
			}
			set {
				PixelDimentions = Helpers.FromWorldUnitsToPixels(value, BaseConfiguration.Script.orthographicCamera);
			}
		}
		
		public override void correctColliderSize(){
			Vector3 parentDimentions = ActualDimentions;
			Vector3 parentScale = this.gameObject.transform.localScale;
			BoxCollider tempCollider = this.gameObject.GetComponent<BoxCollider>();
			tempCollider.size = new Vector3 (parentDimentions.x/ parentScale.x, parentDimentions.y/ parentScale.y, 2.5f);
		}
	}
}
