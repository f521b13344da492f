/*
 * Acts as a box with a minimum size stored in pixels that places its children by the chosen
 * alignment. Its world size is the larger, per axis, of that minimum and the first child's size.
 * correctCenter positions every child inside it, and changing either alignment property re-runs
 * that layout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gui3D.Controls
{
	public class EmptySpace: MyGameObject
	{
		public enum VerticalAlignment: int
		{
			Bottom = 0,
			Top = 1,
			Center = 2
		}
		public enum HorizontalAligment: int
		{
			Left = 0,
			Right = 1,
			Center = 2
		}
		private VerticalAlignment childVerticalAligment = VerticalAlignment.Center;
		private HorizontalAligment childHorizontalAligment = HorizontalAligment.Center;

		public EmptySpace () : base()
		{
		}

		public override void AwakeContent(){
			this.name = "EmptySpace";
		}
		
		public Vector3 PixelDimentions { get; set; }


		public VerticalAlignment ChildVerticalAlignmentProperty {
			get {
				return childVerticalAligment;
			}
			set {
				childVerticalAligment = value;
				correctCenter();
			}
		}

		public HorizontalAligment ChildHorizontalAlignmentProperty {
			get {
				return childHorizontalAligment;
			}
			set {
				childHorizontalAligment = value;
				correctCenter();
			}
		}



		public override void correctCenter(bool animated = false){
			base.correctCenter(animated);
			
			Vector3 parentDimentions = this.ActualDimentions;

			foreach(MyGameObject obj in GetChildren()){

				Vector3 objDimentions = obj.MarginDimentions;
				Vector3 position = obj.transform.localPosition;

				switch(ChildVerticalAlignmentProperty){
				case VerticalAlignment.Bottom:
					// Bottom puts the child's lower edge on the box's lower edge. Box height 4 and
					// child height 1 give y = 0.5 − 2 = −1.5; Top gives +1.5.
					position.y = objDimentions.y/2 - parentDimentions.y/2;
					break;
				case VerticalAlignment.Top:
					position.y = -(objDimentions.y/2 - parentDimentions.y/2);
					break;
				case VerticalAlignment.Center:
					position.y = 0;
					break; 
				}
				
				switch(ChildHorizontalAlignmentProperty){
				case HorizontalAligment.Left:
					position.x = objDimentions.x/2 - parentDimentions.x /2;
					break;
				case HorizontalAligment.Right:
					position.x = -(objDimentions.x/2 - parentDimentions.x /2);
					break;
				case HorizontalAligment.Center:
					position.x = 0;
					break;
				}


				// Margins then shift the centre by half their difference; Left 0.2 and Right 0
				// move it 0.1 to the right.
				position.x += (obj.MarginProperty.Left - obj.MarginProperty.Right)/2;
				position.y += (obj.MarginProperty.Bottom - obj.MarginProperty.Top)/2;

				obj.transform.localPosition = position;
			}
		}

		public override Vector3 ActualDimentions { 
			get {
				Vector3 myDimentions = Helpers.FromPixelsToWorldUnits(PixelDimentions, BaseConfiguration.Script.orthographicCamera);
				List<MyGameObject> objs = GetChildren();
				if(objs.Count == 0){
					return myDimentions;
				}
				MyGameObject obj = objs[0];
				
				Vector3 childDimentions = obj.ActualDimentions;
				
				// Only the first child counts toward the size, while correctCenter positions all
				// of them.
				return new Vector3(Mathf.Max(myDimentions.x , childDimentions.x), Mathf.Max(myDimentions.y , childDimentions.y), Mathf.Max(myDimentions.z , childDimentions.z));
			}
			set {
				// Stores the value as a pixel minimum, so reading it back can return more when the
				// child is larger.
				PixelDimentions = Helpers.FromWorldUnitsToPixels(value, BaseConfiguration.Script.orthographicCamera);
			}
		}
	}
}
