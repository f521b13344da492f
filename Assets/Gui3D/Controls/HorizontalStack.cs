/*
 * Lays out its visible children in a row from left to right. The content size sums the children's
 * margin-inclusive widths and takes their greatest height. The reported size widens that to any
 * minimum set through ActualDimentions, and correctCenter spreads the slack by the horizontal
 * alignment. Setting either alignment re-runs the layout.
 */
using System;
using UnityEngine;
using Gui3D.Controls;

namespace Gui3D.Controls
{
	public class HorizontalStack : MyGameObject
	{
		public enum HorizontalAligmentOption: int
		{
			Left = 0,
			Center = 1,
			Right = 2
		}
		public enum VerticalAligmentOption: int
		{
			Top = 0,
			Center = 1,
			Bottom = 2
		}

		protected Vector3 _minDimentions = Vector3.zero;
		protected VerticalAligmentOption _verticalAligment = VerticalAligmentOption.Center;
		protected HorizontalAligmentOption _horizontalAligment = HorizontalAligmentOption.Center;

		public HorizontalStack () : base()
		{
		}

		public VerticalAligmentOption VerticalAligment {
			set {
				_verticalAligment = value;
				correctCenter ();
			}
			get {
				return _verticalAligment;
			}
		}
		public HorizontalAligmentOption HorizontalAligment {
			set {
				_horizontalAligment = value;
				correctCenter ();
			}
			get {
				return _horizontalAligment;
			}
		}

		public void removeAt(int index){
			// An out-of-range index throws before anything is removed. Otherwise the child is
			// dropped from the list and destroyed, and the rest are re-laid out.
			MyGameObject toRemove = children [index];

			children.RemoveAt (index);
		
			UnityEngine.Object.Destroy (toRemove.gameObject);
			correctCenter ();
		}

		public override void AwakeContent () {
			this.name = "HorizontalStack";
		}

		public Vector3 InnerActualDimentions{
			get{
				float tempMaxY = 0;
				float totalWidth = 0;
				// z is the stack's own local z, not a child measure.
				float tempZ = this.gameObject.transform.localPosition.z;
				foreach (MyGameObject child in GetChildren()) {
					if(child == null || child.gameObject == null || child.Hidden){
						continue;
					}

					Vector3 tempObjDimensions = child.MarginDimentions;

					totalWidth += tempObjDimensions.x;
					if (tempObjDimensions.y > tempMaxY) {
						tempMaxY = tempObjDimensions.y;
					}
				}

				return new Vector3 (totalWidth, tempMaxY, tempZ);
			}
			set {
				throw new UnityException ("Readonly property");
			}
		}
		
		
		public override Vector3 ActualDimentions {
			get {
				Vector3 innerDimention = InnerActualDimentions;
				Vector3 minDimentions = _minDimentions;

				return new Vector3(Mathf.Max(innerDimention.x , minDimentions.x), Mathf.Max(innerDimention.y , minDimentions.y), Mathf.Max(innerDimention.z , minDimentions.z));

			}
			set {
				// The setter stores a minimum, not a fixed size.
				_minDimentions = value;
			}
		}

		public override void correctCenter(bool animated = false){
			Vector3 dimentions = ActualDimentions;
			
			float y = 0;

			// Starts at the left edge and adds the slack. With minimum width 6 and children 1 and
			// 2 wide, centred, it starts at −3 + 1.5 = −1.5, placing the centres at −1 and 0.5.
			float localX = - dimentions.x /2;

			if(HorizontalAligment == HorizontalAligmentOption.Center){
				localX += (ActualDimentions.x - InnerActualDimentions.x) /2;
			}else if(HorizontalAligment == HorizontalAligmentOption.Right){
				localX += ActualDimentions.x - InnerActualDimentions.x;
			}
			
			foreach (MyGameObject child in GetChildren()) {
				if (child == null || child.gameObject == null || child.Hidden) {
					continue;
				}

				// Each child is laid out and its collider resized before its size is read.
				child.correctCenter(animated);
				child.correctColliderSize();
				
				Vector3 childDimentions = child.MarginDimentions;
				
				
				switch(VerticalAligment){
				case VerticalAligmentOption.Top:
					y =  (dimentions.y /2) - childDimentions.y /2;
					break;
				case VerticalAligmentOption.Center:
					y = 0;
					break;
				case VerticalAligmentOption.Bottom:
					y =  -((dimentions.y /2) - childDimentions.y /2);
					break;
				}
				
				
				localX += (childDimentions.x/2);

				// Children go to local z −0.5, and margins shift them by half the Left−Right and
				// Bottom−Top differences.
				Vector3 newPos = new Vector3(localX + (child.MarginProperty.Left - child.MarginProperty.Right)/2, y + (child.MarginProperty.Bottom - child.MarginProperty.Top)/2, -0.5f);
				child.gameObject.transform.localPosition = newPos;

				localX += childDimentions.x/2;
			}
		}
	}
}
