/*
 * A two-state toggle that shows one of two cloned sprites as children and flips between them on
 * tap. create must run first to build the sprites, the collider and the tap handler. After that,
 * IsChecked, activateAll and correctCenter each show the sprite that matches status and hide the
 * other, while deactivateAll hides both.
 */
using UnityEngine;
using Gui3D;
using System;

namespace Gui3D.Base
{
	public class CheckBox : MyGameObject
	{
		protected GameObject trueTexture;
		protected GameObject falseTexture;
		/// <summary>
		/// Starts true, so the checked sprite is the one shown on first activation unless IsChecked
		/// is set earlier.
		/// </summary>
		protected bool status = true;
		
		public CheckBox () : base()
		{
		}
		
		/// <summary>
		/// After the base centring, sets again which sprite is visible, from status.
		/// </summary>
		public override void correctCenter (bool animated = false) {
			base.correctCenter(animated);
			if(status){
				activateGO(trueTexture);
				deactivateGO(falseTexture);
			}
			else{
				activateGO(falseTexture);
				deactivateGO(trueTexture);
			}
		}
		
		public override void activateAll() {
			base.activateAll();
			if(status){
				activateGO(trueTexture);
				deactivateGO(falseTexture);
			}
			else{
				activateGO(falseTexture);
				deactivateGO(trueTexture);
			}
		}
		
		/// <summary>
		/// Hides both sprites but leaves status as it is, so a later activateAll brings back the
		/// matching sprite.
		/// </summary>
		public override void deactivateAll() {
			base.deactivateAll();
			deactivateGO(trueTexture);
			deactivateGO(falseTexture);
		}

		/// <summary>
		/// Must be called before the other members, since each of them uses the two sprite fields.
		/// Each prefab is cloned, so the given prefabs are not changed; both clones are scaled
		/// uniformly by spriteScale and parented under this object.
		/// </summary>
		public void create(GameObject checkedSprite, GameObject unCheckedSprite, float spriteScale){
			name = "Checkbox";
			
			trueTexture = Instantiate(checkedSprite) as GameObject;
			falseTexture = Instantiate(unCheckedSprite) as GameObject;

			trueTexture.transform.localScale = spriteScale * Vector3.one;
			falseTexture.transform.localScale = spriteScale * Vector3.one;
			
			trueTexture.gameObject.transform.parent = gameObject.transform;
			falseTexture.gameObject.transform.parent = gameObject.transform;

			// Gives the object a physics collider; its size is set later by correctColliderSize.
			gameObject.AddComponent<BoxCollider>();

			// Both clones start hidden whatever status is; activation decides which one appears.
			deactivateGO(falseTexture);
			deactivateGO(trueTexture);
			
			// Each tap raised through the base's TapEvent inverts IsChecked.
			base.TapEvent += new MyGameObject.TapEventHandler(HandleTapEvent);
		}
		
		public bool IsChecked {
			get {
				return status;
			}
			set {
				status = value;
				
				if(status){
					activateGO(trueTexture);
					deactivateGO(falseTexture);	
				}
				else{
					activateGO(falseTexture);
					deactivateGO(trueTexture);
				}
			}
		}
		
		public void HandleTapEvent (MyGameObject sender, System.EventArgs e) {
			IsChecked = !IsChecked;
		}

		/// <summary>
		/// Measures the checked sprite's renderer bounds in world units. If that throws, for
		/// example when it has no Renderer, the unchecked sprite is measured instead.
		/// </summary>
		public override Vector3 ActualDimentions {
			get {
				float x,y,z;

				try{
					x = trueTexture.GetComponent<Renderer>().bounds.max.x - trueTexture.GetComponent<Renderer>().bounds.min.x;
					y = trueTexture.GetComponent<Renderer>().bounds.max.y - trueTexture.GetComponent<Renderer>().bounds.min.y;
					z = trueTexture.GetComponent<Renderer>().bounds.max.z - trueTexture.GetComponent<Renderer>().bounds.min.z;
					return new Vector3(x,y,z);	
				}
				catch(Exception){
					x = falseTexture.GetComponent<Renderer>().bounds.max.x - falseTexture.GetComponent<Renderer>().bounds.min.x;
					y = falseTexture.GetComponent<Renderer>().bounds.max.y - falseTexture.GetComponent<Renderer>().bounds.min.y;
					z = falseTexture.GetComponent<Renderer>().bounds.max.z - falseTexture.GetComponent<Renderer>().bounds.min.z;
					return new Vector3(x,y,z);
				}
			}
		}
		
		/// <summary>
		/// Collider size is in local space, so the world width and height are divided by this
		/// object's own scale. A sprite 2 units wide under localScale.x of 4 gives a collider 0.5
		/// wide. Depth is fixed at 1.5.
		/// </summary>
		public override void correctColliderSize () {
			BoxCollider _boxCollider = gameObject.GetComponent<BoxCollider>();
			_boxCollider.size = new Vector3(ActualDimentions.x / gameObject.transform.localScale.x,ActualDimentions.y / gameObject.transform.localScale.y,1.5f);
		}
	}
}
