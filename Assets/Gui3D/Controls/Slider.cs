/*
 * A horizontal slider: a black separator bar as the track, with a knob image in front of it.
 * create builds both and places the knob from a 0 to 1 percentage. While the mouse is down on the
 * control, Update follows the pointer's world x and clamps the knob inside the width, and
 * Percentage maps the knob's local x back to 0 to 1.
 */
using System;
using UnityEngine;

namespace Gui3D.Controls
{
	public class Slider : MyGameObject
	{
		private GameObject knobImage;
		private Vector2 knobDimentions;
		private SeparatorBar sb;
		/// <summary>
		/// Set by MouseDownEvent and cleared by MouseUpEvent; Update moves the knob only while it
		/// is true.
		/// </summary>
		private bool mouseDown = false;
		public Slider ()
		{}

		public override void correctCenter (bool animated = false)
		{
			base.correctCenter (animated);
			// After the base repositioning, the track is put back at the local origin, at z -3.
			sb.transform.localPosition = new Vector3 (0f, 0f, -3f);
		}

		public void create (float worldWidth, float percentage)
		{
			this.knobImage = ImageHandler.getImageFromResources ("Textures/ElrevanTextures/Button/mapKnob", 0.08f);
			this.sb = MyGameObject.Instantiate<SeparatorBar> ();
			this.sb.create (worldWidth);
			this.sb.transform.localPosition = new Vector3 (0f, 0f, -0.9f);
			this.AddChildren (this.sb);
			this.knobDimentions = ImageHandler.getImageWorldDimentions (this.knobImage);
			this.ActualDimentions = new Vector3 (worldWidth, this.knobDimentions.y, 0.01f);
			this.knobImage.transform.parent = base.transform;
			// The knob starts at (percentage - 0.5) * (width - knob), so 0.5 places it at the centre.
			this.knobImage.transform.localPosition = new Vector3 ((percentage - 0.5f) * (worldWidth - this.knobDimentions.x), 0f, -3f);
			BoxCollider component = this.knobImage.AddComponent<BoxCollider> ();
			// The knob's collider is 1.5 times the knob's size in every axis.
			component.size = (1.5f * new Vector3 (this.knobDimentions.x, this.knobDimentions.y, 0.01f));
			base.MouseDownEvent += this.HandleMouseDownEvent;
			base.MouseUpEvent += this.HandleMouseUpEvent;
		}

		private void HandleMouseUpEvent (MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e)
		{
			this.mouseDown = false;
		}

		private void HandleMouseDownEvent (MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e)
		{
			this.mouseDown = true;
		}

		public float Percentage
		{
			get {
				// Inverse of the start formula. With width 1 and a knob 0.1 wide, local x 0.45
				// gives 0.45 / 0.9 + 0.5 = 1, and -0.45 gives 0.
				return (this.knobImage.transform.localPosition.x / (this.ActualDimentions.x - this.knobDimentions.x)) + 0.5f;
			}
		}

		public void Update ()
		{
			if (this.mouseDown) {
				// Converts the pointer's screen position through the orthographic camera. Only x
				// of the result is used.
				Vector3 vector = BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint (InputHandler.MainInputPosition);
				Vector3 position = this.knobImage.transform.position;
				position.x = vector.x;
				this.knobImage.transform.position = position;
				Vector3 localPosition = this.knobImage.transform.localPosition;
				// The clamp is applied in local space after the world move. With width 1 and knob
				// 0.1, x stays within -0.45 to 0.45, which Percentage maps to 0 to 1.
				localPosition.x = Mathf.Max (localPosition.x, (-this.ActualDimentions.x / 2f) + (this.knobDimentions.x / 2f));
				localPosition.x = Mathf.Min (localPosition.x, (this.ActualDimentions.x / 2f) - (this.knobDimentions.x / 2f));
				this.knobImage.transform.localPosition = localPosition;
			}
		}
	}
}
