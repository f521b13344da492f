using UnityEngine;

namespace Gui3D.Controls
{
	/// <summary>
	/// Lays out visible children top to bottom, each placed by its margin size; its size is the
	/// larger of its content size and the set minimum. The vertical sibling of HorizontalStack.
	/// </summary>
	public class VerticalStack : MyGameObject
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

		/// <summary>
		/// Width of the widest child and sum of the children's heights, margins included; depth is
		/// this stack's own local z. Hidden or destroyed children add nothing.
		/// </summary>
		public Vector3 InnerActualDimentions{
			get{
				float tempMaxX = 0;
				float totalHeight = 0;
				float tempZ = this.gameObject.transform.localPosition.z;
				foreach (MyGameObject child in GetChildren()) {
					if(child == null || child.gameObject == null || child.Hidden){
						continue;
					}

					Vector3 tempObjDimensions = child.MarginDimentions;

					totalHeight += tempObjDimensions.y;
					if (tempObjDimensions.x > tempMaxX) {
						tempMaxX = tempObjDimensions.x;
					}
				}

				return new Vector3 (tempMaxX, totalHeight, tempZ);
			}
		}

		public override Vector3 ActualDimentions {
			get {
				Vector3 innerDimention = InnerActualDimentions;
				Vector3 minDimentions = _minDimentions;

				return new Vector3(Mathf.Max(innerDimention.x , minDimentions.x), Mathf.Max(innerDimention.y , minDimentions.y), Mathf.Max(innerDimention.z , minDimentions.z));
			}
			// Setting the size only raises the minimum; content larger than it still grows the
			// stack.
			set {
				_minDimentions = value;
			}
		}

		public override void correctCenter(bool animated = false){
			Vector3 dimentions = ActualDimentions;
			Vector3 innerDimentions = InnerActualDimentions;

			float x = 0;

			// Starts at the top edge and moves down by half a child height before and after each
			// child. Example: children 1 and 2 tall in a 3-tall stack get y 1 and -0.5.
			float localY = dimentions.y /2;

			if(VerticalAligment == VerticalAligmentOption.Center){
				localY -= (dimentions.y - innerDimentions.y) /2;
			}else if(VerticalAligment == VerticalAligmentOption.Bottom){
				localY -= dimentions.y - innerDimentions.y;
			}

			foreach (MyGameObject child in GetChildren()) {
				if (child == null || child.gameObject == null || child.Hidden) {
					continue;
				}

				// Children are laid out first so MarginDimentions reflects their current size.
				child.correctCenter(animated);
				child.correctColliderSize();

				Vector3 childDimentions = child.MarginDimentions;

				switch(HorizontalAligment){
				case HorizontalAligmentOption.Left:
					x = -((dimentions.x /2) - childDimentions.x /2);
					break;
				case HorizontalAligmentOption.Center:
					x = 0;
					break;
				case HorizontalAligmentOption.Right:
					x = (dimentions.x /2) - childDimentions.x /2;
					break;
				}

				localY -= (childDimentions.y/2);

				// All children are placed at local z -0.5, in front of the stack.
				Vector3 newPos = new Vector3(x + (child.MarginProperty.Left - child.MarginProperty.Right)/2, localY + (child.MarginProperty.Bottom - child.MarginProperty.Top)/2, -0.5f);
				child.gameObject.transform.localPosition = newPos;

				localY -= childDimentions.y/2;
			}
		}
	}
}
