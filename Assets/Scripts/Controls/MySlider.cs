/*
 * A slider control that draws a background track, a filled bar whose width is the current
 * percentage of the track, and a knob at the bar's right end, with optional min, max and
 * current-value labels above it. create (or createDiscrete, which first turns a step count into a
 * percentage) builds every child, and correctCenter must run afterwards to place them. While
 * editable, a touch-down on the track sets isChanging, Update then follows the first touch and
 * calls setPercentage every frame, and touch-up ends the drag, snaps to the nearest step in
 * discrete mode and raises OnChange.
 */
using UnityEngine;
using Gui3D.Controls;
using System;

namespace Scripts.Controls
{
	public class MySlider : FormElement
	{

		/// <summary>
		/// Track holding the bar; its width is the full slider width minus controlDim times the
		/// height, which leaves room for the knob.
		/// </summary>
		private VerticalStack container;
		private HorizontalStack bar;
		private EmptySpace control;
		/// <summary>
		/// True only between touchDown and touchUp while editable; Update moves the bar only while
		/// it is set, and correctCenter keeps the value label hidden during a drag.
		/// </summary>
		private bool isChanging;
		/// <summary>
		/// Set only by createDiscrete; parts and actualParts are used only when this is true.
		/// </summary>
		private bool discrete;
		
		private float height;
		private float fontSize;
		private Color color;
		private Color backColor;
		
	
		private int parts;
		private int actualParts;
		/// <summary>
		/// Kept within 0 to 100 by every setter in this class.
		/// </summary>
		private int percentage;
		
		/// <summary>
		/// Knob-to-height ratio; the same factor is subtracted from the width in create and
		/// setNewWidth.
		/// </summary>
		public static readonly float controlDim = 1.45f;


		private CybenoBoldWhiteTextBox minLabel;
		private CybenoBoldWhiteTextBox maxLabel;
		private CybenoBoldWhiteTextBox actualLabel;
		public bool editable { get; set; }

		public delegate void OnChangeEventHandler(MySlider sender);
		public event OnChangeEventHandler OnChange;




		/// <summary>
		/// Puts the knob at the right end of the bar and the min and max labels at the track's left
		/// and right edges, one label height above its top. The value label follows the knob's x
		/// and, when not dragging, is hidden if its left edge reaches the min label's right edge or
		/// its right edge reaches the max label's left edge.
		/// </summary>
		public override void correctCenter (bool animated = false)
		{		
			base.correctCenter (animated);
			
			container.transform.localPosition = new Vector3 (container.transform.localPosition.x, container.transform.localPosition.y, 1);

			if (editable) {
				control.transform.localPosition = new Vector3 (bar.transform.localPosition.x + bar.ActualDimentions.x / 2f, bar.transform.localPosition.y);
			}
			if (this.minLabel != null) {
				this.minLabel.transform.localPosition = new Vector3 (transform.localPosition.x - container.ActualDimentions.x / 2f + this.minLabel.ActualDimentions.x / 2f, this.minLabel.ActualDimentions.y + container.ActualDimentions.y / 2f);
			}
			if (this.maxLabel != null) {
				this.maxLabel.transform.localPosition = new Vector3 (transform.localPosition.x + container.ActualDimentions.x / 2f - this.maxLabel.ActualDimentions.x / 2f, this.maxLabel.ActualDimentions.y + container.ActualDimentions.y / 2f);
			}
			if (this.actualLabel != null) {
				this.actualLabel.transform.localPosition = new Vector3 (this.control.transform.position.x, this.actualLabel.ActualDimentions.y + container.ActualDimentions.y / 2f);
			}

			if (actualLabel != null && editable && !isChanging) {
				float labelMin, labelMax;
				float labelActualLeft, labelActualRight;
				labelActualLeft = actualLabel.transform.localPosition.x - actualLabel.ActualDimentions.x / 2f;
				labelActualRight = labelActualLeft + actualLabel.ActualDimentions.x;
				
				actualLabel.Hidden = false;
				
				if (minLabel != null) {
					labelMin = minLabel.ActualDimentions.x / 2 + minLabel.transform.localPosition.x;
					if (labelActualLeft <= labelMin) {						
						actualLabel.Hidden = true;
					}
				}
				if (maxLabel != null) {
					labelMax = maxLabel.transform.localPosition.x - maxLabel.ActualDimentions.x / 2f;
					if (labelActualRight >= labelMax) {
						actualLabel.Hidden = true;
					}
				}
			}
		}
		
		/// <summary>
		/// Width is track plus knob. Height grows by 0.02 plus one label height only when editable
		/// and a label exists, taking the min label first, then max, then value. The setter resizes
		/// only the track.
		/// </summary>
		public override Vector3 ActualDimentions {
			get{
				if (editable) {
					if (minLabel != null || maxLabel != null || actualLabel != null) {
						float addedHeitht = 0.02f;
						if (minLabel != null) {
							addedHeitht += minLabel.ActualDimentions.y;
						} else if (maxLabel != null) {
							addedHeitht += maxLabel.ActualDimentions.y;
						} else {
							addedHeitht += actualLabel.ActualDimentions.y;
						}
						return new Vector3 (container.ActualDimentions.x + control.ActualDimentions.x, container.ActualDimentions.y + addedHeitht, container.ActualDimentions.z);
                    }
				}
				return new Vector3 (container.ActualDimentions.x + control.ActualDimentions.x, container.ActualDimentions.y, container.ActualDimentions.z);
			}
			set{
				container.ActualDimentions = value;
			}
		}

		/// <summary>
		/// Clamps actualParts to 0..parts and rounds the share away from zero: 1 of 3 gives 33.33,
		/// so 33; 1 of 8 gives 12.5, so 13.
		/// </summary>
		public void createDiscrete (Color color, Color background, float width, float height, float fontSize, int actualParts, bool editable, int parts,
		                            string minLbl, string maxLbl, string actualLbl)
		{
			if (actualParts > parts) {
				actualParts = parts;
			}
			if (actualParts < 0) {
				actualParts = 0;
			}
			this.discrete = true;
			this.actualParts = actualParts;
			this.parts = parts;
			this.create (color, background, width, height, fontSize, (int)Math.Round (actualParts * 100.0 / parts, MidpointRounding.AwayFromZero), editable, minLbl, maxLbl, actualLbl);
		}

		/// <summary>
		/// Builds every child once; the knob is added last, and correctCenter runs at the end
		/// because it needs all children sized.
		/// </summary>
		public void create (Color color, Color background, float width, float height, float fontSize, int percentage, bool editable, 
		                    string minLbl, string maxLbl, string actualLbl)
		{
			if (percentage > 100) {
				percentage = 100;
			}
			if (percentage < 0) {
				percentage = 0;
			}
			this.height = height;
			this.percentage = percentage;
			this.color = color;
			this.backColor = background;
			this.isChanging = false;

			this.editable = editable;		
			this.fontSize = fontSize;

			this.container = MyGameObject.Instantiate<VerticalStack> ();

			this.container.ActualDimentions = new Vector3 (width - controlDim * height, height);
			container.setBackground (background);
			container.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

			bar = MyGameObject.Instantiate<HorizontalStack> ();
			// Bar width is the track width scaled by percentage, so 40 percent of a 2-unit track
			// gives 0.8.
			bar.ActualDimentions = new Vector3 (container.ActualDimentions.x * (percentage / 100f), height);
			bar.setBackground (color);
			
			this.control = MyGameObject.Instantiate<EmptySpace> ();
			// The knob is sized at controlDim times the height while its texture is applied, then
			// shrunk to a square of the height.
			this.control.ActualDimentions = new Vector3 (height * controlDim, height * controlDim);
			this.control.setBackground ("Textures/ElrevanTextures/Button/slider", true);
			
			this.control.ActualDimentions = new Vector3 (height, height);
			
			if (!this.editable) {
				this.control.Hidden = true;
			}

			// A label is created only for non-empty text; the set*Label methods later do nothing
			// for a label that was never created.
			if (!String.IsNullOrEmpty (minLbl)) {
				minLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
				minLabel.create (minLbl, this.control.ActualDimentions.x * 1.5f, 0, 0);
				minLabel.FontSize = fontSize;
				minLabel.FontColor = Scripts.MyLibs.MyStyle.MyColors.barGray;
				minLabel.AligmentMode = CCText.AlignmentMode.Left;
			}
			if (!String.IsNullOrEmpty (maxLbl)) {
				maxLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
				maxLabel.create (maxLbl, this.control.ActualDimentions.x * 1.5f, 0, 0);
				maxLabel.FontSize = fontSize;
				maxLabel.FontColor = Scripts.MyLibs.MyStyle.MyColors.barGray;
				maxLabel.AligmentMode = CCText.AlignmentMode.Right;
			}
			if (!String.IsNullOrEmpty (actualLbl)) {
				actualLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
				actualLabel.create (actualLbl, this.control.ActualDimentions.x * 1.5f, 0, 0);
				actualLabel.FontColor = Scripts.MyLibs.MyStyle.MyColors.barGray;
				actualLabel.AligmentMode = CCText.AlignmentMode.Left;
			}
			
			if (minLabel != null && !this.editable) {
				minLabel.Hidden = true;
			}
			if (maxLabel != null && !this.editable) {
				maxLabel.Hidden = true;
			}
			
			if (actualLabel != null && !this.editable) {
				actualLabel.Hidden = true;
			}
			
			container.AddChildren (bar);
			container.createColiderBackground ();
			
			// Drag start and end come from the track's collider created just above.
			container.MouseDownEvent += touchDown; 
			container.MouseUpEvent += touchUp;
			
			this.AddChildren (container);
			if (actualLabel != null) {
				this.AddChildren (actualLabel);
			}
			if (minLabel != null) {
				this.AddChildren (minLabel);
			}
			if (maxLabel != null) {
				this.AddChildren (maxLabel);
			}
			
			this.AddChildren (this.control);
			
			
			this.correctCenter ();
		}

		/// <summary>
		/// Clamps the value, resizes the bar from the track width, then reapplies its colour and
		/// layer before relaying out.
		/// </summary>
		public void setPercentage (int percentage)
		{
			if (percentage > 100) {
				percentage = 100;
			}
			if (percentage < 0) {
				percentage = 0;
			}
			this.percentage = percentage;		
			if (bar != null) {
				bar.ActualDimentions = new Vector3 (container.ActualDimentions.x * (percentage / 100f), height);
			}
			bar.setBackground (this.color);

            // Copies the bar's layer onto its children so the rebuilt background stays on the same
            // layer.
            Helpers.setLayerRecursively(bar.gameObject, bar.gameObject.layer);

			this.correctCenter ();
		}

		public int getPercentage ()
		{
			return percentage;
		}

		/// <summary>
		/// Recomputes the percentage from the current actualParts over the new count, then snaps.
		/// For example, 5 parts with the count changed to 4 gives 125, capped to 100, and
		/// processPercentage then lowers actualParts to 4.
		/// </summary>
		public void setParts (int parts)
		{
			if (discrete) {
				this.parts = parts;
				percentage = (int)Math.Round (actualParts * 100.0 / this.parts, MidpointRounding.AwayFromZero);
				if (percentage > 100) {
					percentage = 100;
				}
				this.processPercentage ();
			}
		}

		/// <summary>
		/// Returns -1 when the slider was not made with createDiscrete.
		/// </summary>
		public int getParts ()
		{
			if (discrete) {
				return parts;
			}
			return -1;
		}

		/// <summary>
		/// Clamps the step to 0..parts before turning it into a percentage and snapping.
		/// </summary>
		public void setActualParts (int parts)
		{
			if (discrete) {
				actualParts = parts;
				if (parts > this.parts) {
					actualParts = this.parts;
				}
				if (parts < 0) {
					actualParts = 0;
				}
				percentage = (int)Math.Round (actualParts * 100.0 / this.parts, MidpointRounding.AwayFromZero);
				if (percentage > 100) {
					percentage = 100;
				}
				this.processPercentage ();
			}
		}
		
		public int getActualParts(){
			if (discrete) {
				return actualParts;
			}
			return -1;
		}

		/// <summary>
		/// Reapplies the stored font size after the text change.
		/// </summary>
		public void setMinLabel (string text)
		{
			if (minLabel != null && !String.IsNullOrEmpty (text)) {
				minLabel.Text = text;
				minLabel.FontSize = fontSize;
			}
		}

		public void setActualLabel (string text)
		{
			if (actualLabel != null && !String.IsNullOrEmpty (text)) {
				actualLabel.Text = text;
				actualLabel.FontSize = fontSize;
			}
		}

		public void setMaxLabel (string text)
		{
			if (maxLabel != null && !String.IsNullOrEmpty (text)) {
				maxLabel.Text = text;
				maxLabel.FontSize = fontSize;
			}
		}

		/// <summary>
		/// Does nothing when the state is unchanged; otherwise shows or hides the knob and every
		/// label together.
		/// </summary>
		public void setEditable (bool valor)
		{
			if (editable != valor) {
				this.control.Hidden = !valor;
				if (minLabel != null) {
					minLabel.Hidden = !valor;
				}
				if (maxLabel != null) {
					maxLabel.Hidden = !valor;
				}
				if (actualLabel != null) {
					actualLabel.Hidden = !valor;
				}				
				this.editable = valor;
				this.correctCenter ();
			}

		}

		/// <summary>
		/// Goes through setPercentage because that is where the bar's background colour is
		/// reapplied.
		/// </summary>
		public void setBarColor (Color color)
		{
			this.color = color;
			this.setPercentage (this.percentage);
		}

		public void setBarBackground (Color color)
		{
			if (container != null) {
				this.backColor = color;
				container.setBackground (color);
				this.correctCenter ();
			}
		}

		/// <summary>
		/// Repeats the track, bar and knob sizing from create for the new width, keeping the
		/// current percentage.
		/// </summary>
		public void setNewWidth (float width)
		{
			bar.ActualDimentions = new Vector3 ((width - controlDim * height) * (percentage / 100f), height);
			bar.setBackground (this.color);

			container.ActualDimentions = new Vector3 ((width - controlDim * height), height);
			container.setBackground (this.backColor);

			control.ActualDimentions = new Vector3 (height * controlDim, height * controlDim);
			control.setBackground ("Textures/ElrevanTextures/Button/slider", true);
			
			control.ActualDimentions = new Vector3 (height, height);

			this.correctCenter ();
		}

		#region Private methods

		/// <summary>
		/// Snaps the percentage to the first step whose window of plus or minus half a step
		/// contains it. With 4 parts the step is 25 and the half is 13: 60 falls in 37..63 around
		/// 50, so the bar moves to 50 and actualParts becomes 2. Where two windows overlap, such as
		/// 63, the lower step wins.
		/// </summary>
		private void processPercentage ()
		{
			if (actualParts > parts) {
				actualParts = parts;
			}
			int half = (int)Math.Round (50.0 / parts, MidpointRounding.AwayFromZero);
			for (int i = 0; i <= parts; i++) {
				int ppart = (int)Math.Round (i * 100.0 / parts, MidpointRounding.AwayFromZero);
				if (percentage >= ppart - half && percentage <= ppart + half) {
					setPercentage (ppart);
					actualParts = i;
					break;
				}
			}
		}

		/// <summary>
		/// Ends the drag, snaps in discrete mode and relays out, which lets the value label show
		/// again; OnChange fires once per release.
		/// </summary>
		private void touchUp (MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e)
		{
			if (editable) {
				isChanging = false;
				if (discrete) {
					this.processPercentage ();
				}
				correctCenter ();
				if (OnChange != null) {
					OnChange (this);
				}
			}
		}

		/// <summary>
		/// Hides the value label for the whole drag and starts tracking in Update.
		/// </summary>
		private void touchDown (MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e)
		{
			if (editable) {
				if (actualLabel != null) {
					actualLabel.Hidden = true;	
				}
				this.isChanging = true;
			}
		}

		/// <summary>
		/// Converts the first touch to world x measured from the screen centre, then maps it to a
		/// percentage with 0 at the centre as 50. For a 2-unit-wide slider, a touch 0.5 units right
		/// of centre gives 0.5 / 2 * 100 + 50 = 75. Touches beyond the slider's world edges give 0
		/// or 100.
		/// </summary>
		private void Update ()
		{
			if (isChanging) {
				Vector2 position = Input.GetTouch (0).position;
				Vector2 centered = new Vector2 (position.x - Screen.width / 2f, position.y - Screen.height / 2f);
				
				float centeredWorldX = centered.x * Helpers.getScreenWorldDimentions ().x / Screen.width;
				
				float left = transform.position.x - ActualDimentions.x / 2;
				float right = left + ActualDimentions.x;
				
				int percentage = (int)(centeredWorldX / (right - left) * 100f) + 50;
				
				
				if (centeredWorldX > right) {
					percentage = 100;
				} else if (centeredWorldX < left) {
					percentage = 0;
				}				
				this.setPercentage (percentage);
			}
		}

        #endregion
    }
}
