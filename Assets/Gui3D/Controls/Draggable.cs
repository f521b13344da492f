/*
 * Moves its single child with the pointer and, on release, reports a drop onto the Droppable under
 * the pointer. A press stores the pointer-to-child offset in delta, clears _mouseUp and restacks
 * z. While _mouseUp is false, FixedUpdate keeps the child under the pointer. Release sets _mouseUp
 * and raycasts for a target; droppedOn raises this DroppedEvent before the target's onDrop. After
 * release, with returnOnMouseUp set, FixedUpdate puts the child back on this object's position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Gui3D.Controls
{
	public class Draggable : MyGameObject
	{

		public delegate void DroppedEventHandler(Draggable draggable, Droppable droppable, EventArgs e);

		private DroppedEventHandler _droppedEvent;

		/// <summary>
		/// _mouseUp starts true so FixedUpdate does not follow the pointer before the first press.
		/// scrollSet makes the background planes get built only on the first dragged frame.
		/// </summary>
		private bool _mouseUp = true, scrollSet;
		private List<Draggable> draggableList;
		private Vector3 delta;

		/// <summary>
		/// When true, the child snaps back to this object's position after release. When false, the
		/// child stays where it was left and setChildPosition clamps it to the screen.
		/// </summary>
		public bool returnOnMouseUp = true;

		public Draggable() : base()
		{
		}

		public event DroppedEventHandler DroppedEvent {
			add { _droppedEvent += value; }
			remove { _droppedEvent -= value; }
		}

		public override void AddChildren(MyGameObject child)
		{
			base.AddChildren(child);
			
			if (GetChildren ().Count > 1) {
				throw new UnityException ("This object can only have a maximum of 1 child, currently it has " + GetChildren ().Count);
			}
		}
		public override void AddChildrenFirst(MyGameObject child)
		{
			base.AddChildrenFirst(child);
			
			if (GetChildren ().Count > 1) {
				throw new UnityException ("This object can only have a maximum of 1 child, currently it has " + GetChildren ().Count);
			}
		}

		public override void correctCenter(bool animated = false){
			base.correctCenter(animated);
			// Requires a child to exist. Putting it back on this object's origin after base layout
			// undoes any drag offset.
			children[0].transform.localPosition = Vector3.zero;
		}

		public override void AwakeContent() {
			this.name = "Draggable";
		}

		/// <summary>
		/// Builds one plane per layer 10 through 25, sixteen in all, each sized to the child's
		/// dimensions.
		/// </summary>
		private void addWindowScrollBackground() {
			scrollSet = true;
			for (int k = 10; k <= 25; k++) {
				createWindow (this.ActualDimentions, new Vector3 (0, 0, 0), "Window A", k);
			}
		}

		/// <summary>
		/// this is removed and re-added so it ends up last in draggableList. Every Draggable in the
		/// scene then has its local z reset to 0 while the extreme z bounds across all of them are
		/// collected. Each list entry gets local z = (min − max) × its 1-based position; bounds
		/// −0.5 and 0.5 give −1 for the first entry. Its world z is then raised to at least 100.
		/// </summary>
		private void handleZ() {
			if (draggableList == null) {
				draggableList = new List<Draggable> ();
			}
			if (draggableList.Contains (this)) {
				draggableList.Remove (this);
			}
			draggableList.Add (this);

			float maximoMaxZ = float.NegativeInfinity;
			float minimoMinZ = float.PositiveInfinity;
			Vector3 tempPosition;
			Draggable tempDrag;
			foreach (UnityEngine.Object obj in UnityEngine.Object.FindObjectsOfType(typeof(Draggable))) {
				tempDrag = (Draggable)obj;

				tempPosition = tempDrag.transform.localPosition;
				tempPosition.z = 0f;
				tempDrag.transform.localPosition = tempPosition;

				maximoMaxZ = Mathf.Max (maximoMaxZ, tempDrag.getMaxZBound());
				minimoMinZ = Mathf.Min (minimoMinZ, tempDrag.getMinZBound());
			}
			if (minimoMinZ != float.PositiveInfinity && maximoMaxZ != float.NegativeInfinity) {
				
				float offset = 1;
				foreach (Draggable draggable in draggableList) {
					if (draggable == null) {
						continue;
					}
					tempPosition = draggable.transform.localPosition;
					tempPosition.z = (minimoMinZ - maximoMaxZ) * offset;
					draggable.transform.localPosition = tempPosition;

					tempPosition = draggable.transform.position;
					if (tempPosition.z < 100) {
						tempPosition.z = 100;
					}
					draggable.transform.position = tempPosition;

					offset += 1;
				}
			}
		}

		/// <summary>
		/// Removes a direct child of this object that has the same name. It then builds a green
		/// quad under the first child, turned 180° about Y, with the "Depth Mask" shader, a 1×1
		/// green texture and the given layer.
		/// </summary>
		private void createWindow(Vector2 planeDimentions, Vector3 planePosition, string name, int layer){
			Transform existingTransform = this.gameObject.transform.Find(name);
			if (existingTransform != null) {
				UnityEngine.Object.Destroy (existingTransform.gameObject);
			}

			GameObject go = new GameObject (name);
			go.transform.parent = children [0].transform;
			go.transform.localPosition = planePosition;
			go.transform.localScale = Vector3.one;
			go.transform.Rotate (0, 180, 0);

			MeshFilter meshFilter = (MeshFilter)go.AddComponent (typeof(MeshFilter));
			meshFilter.mesh = Helpers.CreateMesh (planeDimentions.x, planeDimentions.y);

			MeshRenderer meshRenderer = go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			meshRenderer.material.shader = Shader.Find ("Depth Mask");

			Texture2D txt = new Texture2D (1, 1);
			txt.SetPixel(0, 0, Color.green);
			txt.Apply();
			meshRenderer.material.mainTexture = txt;
			meshRenderer.material.color = Color.green;
			go.layer = layer;
		}

		public override Vector3 ActualDimentions {
			get {
				List<MyGameObject> list = GetChildren();
				if (list.Count == 0) {
					return Vector3.zero;
				}
				
				MyGameObject tempChild = list[0];
				
				Vector3 value = tempChild.ActualDimentions;
				return value;
			}
		}

		private Vector3 getChildGlobalPosition(){
			Vector3 res = Vector3.zero;
			List<MyGameObject> list = GetChildren();
			if (list.Count > 0) {
				res = list [0].transform.position;
			}
			return res;
		}

		public void restoreChild(){
			GetChildren()[0].transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// This object's handlers run before the target's onDrop; droppable must be non-null.
		/// </summary>
		public void droppedOn(Droppable droppable){
			if(_droppedEvent != null){
				_droppedEvent(this, droppable, EventArgs.Empty);		
			}
			droppable.onDrop(this);
		}

		public override void OnMouseDownHandler(Vector3 mousePixelPosition){
			if(!this.enabled) return;
			_mouseUp = false;

			Vector3 childPosition = getChildGlobalPosition();

			// Giving the screen point the child's z makes ScreenToWorldPoint convert at the
			// child's depth.
			mousePixelPosition.z = childPosition.z;
			Vector3 mouseWorldPosition = BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint(mousePixelPosition);
			
			
			// Only x and y of delta are applied later. A pointer at world x 2 on a child centred
			// at 1.5 gives delta.x 0.5, so the grabbed spot stays under the pointer.
			delta = new Vector3(mouseWorldPosition.x - childPosition.x, mouseWorldPosition.y - childPosition.y, mouseWorldPosition.z);
			
			handleZ ();
		}

		private Droppable getRaycastedDroppable(){
			Ray mouseRay = BaseConfiguration.Script.orthographicCamera.ScreenPointToRay (InputHandler.MainInputPosition);

			int mask = 1 << LayerMask.NameToLayer ("OrthographicObjects")
				| 1 << LayerMask.NameToLayer ("Default")
				| 1 << LayerMask.NameToLayer ("Scroll0")
				| 1 << LayerMask.NameToLayer ("Scroll1")
				| 1 << LayerMask.NameToLayer ("Scroll2")
				| 1 << LayerMask.NameToLayer ("Scroll3")
				| 1 << LayerMask.NameToLayer ("Scroll4")
				| 1 << LayerMask.NameToLayer ("Scroll5")
				| 1 << LayerMask.NameToLayer ("Scroll6")
				| 1 << LayerMask.NameToLayer ("Scroll7")
				| 1 << LayerMask.NameToLayer ("Scroll8")
				| 1 << LayerMask.NameToLayer ("Scroll9")
				| 1 << LayerMask.NameToLayer ("Scroll10")
				| 1 << LayerMask.NameToLayer ("Scroll11")
				| 1 << LayerMask.NameToLayer ("Scroll12")
				| 1 << LayerMask.NameToLayer ("Scroll13")
				| 1 << LayerMask.NameToLayer ("Scroll14")
				| 1 << LayerMask.NameToLayer ("Scroll15");

			// Hits are scanned in the order RaycastAll returns them, which is not sorted by
			// distance. The first hit for which Helpers.FindDroppableScriptRecursively yields a
			// Droppable wins; null means no target.
			RaycastHit[] hits = Physics.RaycastAll (mouseRay, Mathf.Infinity, mask);
			foreach (RaycastHit hit in hits){
				if(hit.collider != null){

					Droppable tempDroppable = Helpers.FindDroppableScriptRecursively(hit.collider.gameObject);
					if(tempDroppable != null){
						return tempDroppable;
					}
				}
			}
			return null;
		}


		public override void OnMouseUpHandler(Vector3 mousePixelPosition){
			_mouseUp = true;
			
			Droppable droppable = getRaycastedDroppable();
			if(droppable != null){
				droppedOn (droppable);
			}
		}

		public void FixedUpdate(){
			if (!_mouseUp) {
				
				if (!scrollSet) {
					addWindowScrollBackground();
				}

				Vector3 newPosition = BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint(InputHandler.MainInputPosition);
				setChildPosition(newPosition);
				
			}else if(returnOnMouseUp){
				
				setChildPosition(this.gameObject.transform.position);
			}




		}

		private void setChildPosition(Vector3 newPos){
			if(!this.enabled) return;
			
			List<MyGameObject> list = GetChildren();
			if(list.Count == 0){
				return;
			}
			
			MyGameObject tempChild = list[0];
			
			
			if (_mouseUp == false) {
				newPos.x = newPos.x - delta.x;
				newPos.y = newPos.y - delta.y;
			}

			// Clamps the child fully onto a screen centred on the origin. widthLimitX and
			// widthLimitY are the lower and upper x bounds, and heightLimitX and heightLimitY the
			// lower and upper y bounds. For example, world width 10 and child width 2 give x in
			// [−4, 4].
			if(!returnOnMouseUp){
				Vector3 worldDimentions = Helpers.getScreenWorldDimentions();
				
				Vector3 tempChildDimentions = tempChild.ActualDimentions;							
				
				float widthLimitX = -(worldDimentions.x/2 - tempChildDimentions.x /2);
				float widthLimitY = -widthLimitX;
				float heightLimitY = (worldDimentions.y/2 - tempChildDimentions.y /2);
				float heightLimitX = -heightLimitY;
				
				if(newPos.x > widthLimitY){
					newPos.x = widthLimitY;
				}
				if(newPos.x < widthLimitX ){
					newPos.x = widthLimitX ;
				} 
				if(newPos.y > heightLimitY){
					newPos.y = heightLimitY;
				}
				if(newPos.y < heightLimitX){
					newPos.y = heightLimitX;
				}
			}
			
			tempChild.transform.position = new Vector3(newPos.x,newPos.y, tempChild.transform.position.z);		
		}
	}
}
