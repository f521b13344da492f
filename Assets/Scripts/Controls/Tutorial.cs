/*
 * Shows a full-screen overlay that walks through target objects one tap at a time. It dims the
 * screen around each target with four translucent planes and puts that target's description in a
 * text box. `create` requires both lists to be non-empty and of equal length, captures the
 * orthographic camera's bounds and shows item 0. Each tap on the overlay's collider then shows the
 * next item until the list runs out, when the overlay destroys itself. `setWindow` rebuilds the
 * text box and all four planes each time; `createWindow` replaces any existing plane of the same
 * name. The planes and text box are put on the `TopOrthCamera` layer.
 */
namespace Scripts.Controls
{

	using Gui3D.Base;
	using Gui3D.Controls;

	using UnityEngine;

	using System;
	using System.Collections.Generic;

	public class Tutorial : MyGameObject
	{

		private TextBox textBox;
		private List<MyGameObject> gameObjects;
		private List<string> descriptions;
		/// <summary>
		/// Index of the next item to show; it starts at 1 because `create` shows item 0 itself.
		/// </summary>
		private int currentPos = 1;

		/// <summary>
		/// Filled in `create` from the orthographic camera: `bottomLeft` and `topRight` are the
		/// world points of viewport corners (0,0) and (1,1).
		/// </summary>
		private Vector3 screenDimentions = Vector3.zero;
		private Vector3 bottomLeft = Vector3.zero;
		private Vector3 topRight = Vector3.zero;

		/// <summary>
		/// After base centring, z is pinned at 0.5 and the whole overlay, children included, moves
		/// to the `TopOrthCamera` layer.
		/// </summary>
		public override void correctCenter(bool animated = false)
		{
			base.correctCenter(animated);
			
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.5f);
			
			Helpers.setLayerRecursively(gameObject, "TopOrthCamera");
		}
		
		public void create(List<MyGameObject> gameObjects, List<string> descriptions)
		{
			if(gameObjects == null || gameObjects.Count == 0) {
				throw new ArgumentException("Positions can't be empty");
			}
			
			if(descriptions == null || descriptions.Count == 0) {
				throw new ArgumentException("Descriptions can't be empty");
			}
			
			if (gameObjects.Count != descriptions.Count) {
				throw new ArgumentException("Position count and description count must be the same");
			}
						
			screenDimentions = Helpers.getScreenWorldDimentions(BaseConfiguration.Script.orthographicCamera);

			bottomLeft = BaseConfiguration.Script.orthographicCamera.ViewportToWorldPoint(Vector3.zero);
			topRight = BaseConfiguration.Script.orthographicCamera.ViewportToWorldPoint(Vector3.one);
			
			this.gameObjects = gameObjects;
			this.descriptions = descriptions;

			// Sized at twice the screen's world size, so the collider background created next
			// extends beyond the visible screen.
			ActualDimentions = 2 * Helpers.getScreenWorldDimentions();
			
			createColiderBackground();
			
			this.TapEvent += delegate(MyGameObject sender, EventArgs e) {
				// With 3 items, `create` shows item 0; the first tap shows item 1 (`currentPos`
				// becomes 2), the second shows item 2 (`currentPos` becomes 3) and the third
				// destroys the overlay.
				if (currentPos < this.gameObjects.Count) {
					setWindow(this.gameObjects[currentPos], this.descriptions[currentPos]);
					currentPos++;
				} else {
					DestroyImmediate(gameObject);
				}
			};
			
			textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
			// A blank text box that `setWindow`, called at the end of `create`, removes and
			// replaces straight away.
			textBox.create(string.Empty, 1, 0, 0);
			textBox.FontColor = Color.white;
			textBox.AligmentMode = CCText.AlignmentMode.Center;
			AddChildren(textBox);

			correctCenter(false);

			setWindow(this.gameObjects[0], this.descriptions[0]);
		}
		
		/// <summary>
		/// Extents are measured from the target's world position against the camera corners, while
		/// planes are placed from its local position.
		/// </summary>
		private void setWindow(MyGameObject target, string textDescription)
		{
			if (textBox != null) {
				RemoveChildren(textBox);
				DestroyImmediate(textBox.gameObject);
			}
			
			Vector3 localPlanePosition = new Vector3(target.transform.position.x, target.transform.position.y, 0);
	
			// Left plane width runs from the left screen edge to the target's left edge; with
			// `bottomLeft.x` -3, target x 1 and width 2 it is 1 + 3 - 1 = 3, at full screen
			// height.
			Vector2 planeDiemntions = new Vector2(localPlanePosition.x - bottomLeft.x - target.ActualDimentions.x / 2, screenDimentions.y);

			/*****************************************************
			 * LEFT PLANE
			 * ***************************************************/
			Vector3 planePostition = new Vector3(target.transform.localPosition.x - target.ActualDimentions.x / 2 - planeDiemntions.x / 2, 0, 0.5f);
		
			// The plane is centred half its width left of the target's left edge, so its right
			// edge meets the target.
			createWindow(planeDiemntions, planePostition, "LEFT");

			/*****************************************************
			 * RIGHT PLANE
			 * ***************************************************/
			planeDiemntions = new Vector2(topRight.x - localPlanePosition.x - target.ActualDimentions.x / 2, screenDimentions.y);

			// With `topRight.x` 3, target x 1 and width 2, the right plane is 3 - 1 - 1 = 1 wide
			// and centred at 1 + 1 + 0.5 = 2.5, so its left edge meets the target's right edge.
			planePostition = new Vector3(target.transform.localPosition.x + target.ActualDimentions.x / 2 + planeDiemntions.x / 2, 0,  0.5f);
		
			createWindow(planeDiemntions, planePostition, "RIGHT");
			
			/*****************************************************
			 * TOP PLANE
			 * ***************************************************/
			planeDiemntions = new Vector2(target.ActualDimentions.x, topRight.y - (target.transform.position.y - target.ActualDimentions.y / 2));

			// Top plane is as wide as the target. With `topRight.y` 2, target y 0 and height 1,
			// its height is 2 - (0 - 0.5) = 2.5 and its centre is 0 + 1.25 + 0.5 = 1.75, putting
			// its lower edge at the target's top, 0.5.
			planePostition = new Vector3(target.transform.localPosition.x,  target.transform.position.y + planeDiemntions.y / 2 + target.ActualDimentions.y / 2 , 0.5f);

			createWindow(planeDiemntions, planePostition, "TOP");
			
			textBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
			// The description wraps to the target's width.
			textBox.create(textDescription, target.ActualDimentions.x, 0, 0);
			textBox.FontColor = Color.white;
			textBox.AligmentMode = CCText.AlignmentMode.Center;
			
			AddChildren(textBox);
			
			textBox.correctCenter(false);
			
			Helpers.setChildrenLayer(textBox.gameObject, LayerMask.NameToLayer("TopOrthCamera"));

			// Uses the top plane's values, so it must run before those are overwritten for the
			// bottom plane. With the numbers above, y is 1.75 - 1.25 + 0.5 = 1.0, half a target
			// height above the target's top edge.
			textBox.transform.localPosition = new Vector3(planePostition.x, planePostition.y - planeDiemntions.y / 2 + target.ActualDimentions.y / 2, 0);


			/*****************************************************
			 * BOTTOM PLANE
			 * ***************************************************/
			planeDiemntions = new Vector2(target.ActualDimentions.x, target.transform.position.y + target.ActualDimentions.y / 2 - bottomLeft.y);

			// With `bottomLeft.y` -2, the height is 0 + 0.5 + 2 = 2.5 and the centre is 0 - 1.25 -
			// 0.5 = -1.75, so the upper edge sits at the target's bottom, -0.5.
			planePostition = new Vector3(target.transform.localPosition.x, target.transform.position.y - planeDiemntions.y / 2 - target.ActualDimentions.y / 2, 0.5f);

			createWindow(planeDiemntions, planePostition, "BOTTOM");
		}

		/// <summary>
		/// Builds one translucent plane as a child of the overlay, with a mesh of the given size, a
		/// transparent black texture and colour, and the `TopOrthCamera` layer. If several children
		/// share the name, only the last one found is removed.
		/// </summary>
		private void createWindow(Vector2 planeDimentions, Vector3 planePosition, string name)
		{
			GameObject child = null;

			for (int i = 0; i < this.gameObject.transform.childCount; i++) {
				if (this.gameObject.transform.GetChild(i).name.Equals(name)) {
					child = this.gameObject.transform.GetChild(i).gameObject;
				}
			}

			if(child != null) {
				// `GameObject.Destroy` is deferred to the end of the frame, so the old and new
				// planes coexist until then.
				GameObject.Destroy(child.gameObject);
			}

			GameObject plane = new GameObject(name);

			plane.transform.parent = gameObject.transform;
			plane.transform.localPosition = planePosition;
			plane.transform.localScale = Vector3.one;
			plane.transform.Rotate(0, 180, 0);
	
			MeshFilter Filter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
			Filter.mesh = Helpers.CreateMesh(planeDimentions.x, planeDimentions.y);

			MeshRenderer Renderer = plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			Renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");

			Texture2D texture = new Texture2D(1, 1);
			texture.SetPixel(0, 0, MyColors.TransparentBlack);
			texture.Apply();

			Renderer.material.mainTexture = texture;
			Renderer.material.color = MyColors.TransparentBlack;
			
			Helpers.setChildrenLayer(plane, LayerMask.NameToLayer("TopOrthCamera"));
		}
	}
}
