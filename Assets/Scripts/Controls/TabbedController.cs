/*
 * Draws a two-tab switch: two equal-width coloured tabs side by side over a thin white indicator
 * line. The selected tab is shown in the lighter green and the other in the darker one. Tapping
 * the unselected tab swaps the colours, updates activeTab and reports the new tab to an optional
 * callback.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using UnityEngine;

namespace Scripts.Controls
{
	public class TabbedController : MyGameObject
	{
		public enum ActiveTab
		{
			Left,
			Right
		}

		private VerticalStack wrapper;
		private HorizontalStack left;
		/// <summary>
		/// Right tab stack; create assigns it, and toggle compares the tap sender against it.
		/// </summary>
		public HorizontalStack right;
		/// <summary>
		/// Called by toggle with the newly active tab; create stores it but never invokes it.
		/// </summary>
		private Action<ActiveTab> callback;
		private ActiveTab activeTab;

		public TabbedController () : base ()
		{
		}

		override public Vector3 ActualDimentions {
			get {
				return wrapper.ActualDimentions;
			}
			set {
				wrapper.ActualDimentions = value;
			}
		}

		public ActiveTab getActiveTab {
			get {
				return activeTab;
			}
		}

		/// <summary>
		/// Each tab is tabWidth wide and 0.15 high. The tab named by activeTab starts in the
		/// lighter green RGB(141,215,77) and the other in the darker RGB(91,197,0).
		/// </summary>
		public void create (string leftLabelStr, string rightLabelStr, float tabWidth, ActiveTab activeTab = ActiveTab.Left, Action<ActiveTab> callback = null)
		{
			this.activeTab = activeTab;
			this.callback = callback;
			wrapper = Instantiate<VerticalStack> ();
			HorizontalStack horizontalStack = Instantiate<HorizontalStack> ();
			left = Instantiate<HorizontalStack> ();
			left.ActualDimentions = new Vector3 (tabWidth, 0.15f, 1f);
			left.createColiderBackground ();
			left.TapEvent += toggle;
			CybenoWhiteTextBox leftLabel = Instantiate<CybenoWhiteTextBox> ();
			leftLabel.create (leftLabelStr, left.ActualDimentions.x, 0f);
			leftLabel.AligmentMode = CCText.AlignmentMode.Center;

			left.AddChildren (leftLabel);
			if (activeTab == ActiveTab.Left)
				left.setBackground (Helpers.RGBColor (141f, 215f, 77f), "Mobile/Particles/Alpha Blended");
			else
				left.setBackground (Helpers.RGBColor (91f, 197f, 0f), "Mobile/Particles/Alpha Blended");

			horizontalStack.AddChildren (left);
			right = Instantiate<HorizontalStack> ();
			// Right copies left's size, which is why the right label can be sized from left's
			// width.
			right.ActualDimentions = left.ActualDimentions;
			right.createColiderBackground ();
			right.TapEvent += toggle;
			CybenoWhiteTextBox rightLabel = Instantiate<CybenoWhiteTextBox> ();
			rightLabel.create (rightLabelStr, left.ActualDimentions.x, 0f);
			rightLabel.AligmentMode = CCText.AlignmentMode.Center;
			right.AddChildren (rightLabel);
			if (activeTab == ActiveTab.Left)
				right.setBackground (Helpers.RGBColor (91f, 197f, 0f), "Mobile/Particles/Alpha Blended");
			else
				right.setBackground (Helpers.RGBColor (141f, 215f, 77f), "Mobile/Particles/Alpha Blended");

			horizontalStack.AddChildren (right);

			wrapper.AddChildren (horizontalStack);
			EmptySpace indicator = Instantiate<EmptySpace> ();
			indicator.ActualDimentions = new Vector3 (horizontalStack.ActualDimentions.x, 0.005f, 0.1f);
			indicator.setBackground (Color.white
                );
			wrapper.AddChildren (indicator);
			AddChildren (wrapper);
			correctCenter ();
		}

		/// <summary>
		/// Taps on the already active tab return early, so with only two tabs any tap that passes
		/// flips the state. For example, with Left active, a tap on right darkens left, lightens
		/// right, sets Right and calls callback(Right).
		/// </summary>
		private void toggle (MyGameObject sender, EventArgs e)
		{
			if (sender.Equals (left) && activeTab == ActiveTab.Left)
				return;
			if (sender.Equals (right) && activeTab == ActiveTab.Right)
				return;
			if (activeTab == ActiveTab.Left) {
				left.setBackground (Helpers.RGBColor (91f, 197f, 0f), "Mobile/Particles/Alpha Blended");
				right.setBackground (Helpers.RGBColor (141f, 215f, 77f), "Mobile/Particles/Alpha Blended");
				activeTab = ActiveTab.Right;
			} else {
				left.setBackground (Helpers.RGBColor (141f, 215f, 77f), "Mobile/Particles/Alpha Blended");
				right.setBackground (Helpers.RGBColor (91f, 197f, 0f), "Mobile/Particles/Alpha Blended");
				activeTab = ActiveTab.Left;
			}
			// After the tab backgrounds are replaced, this object's layer is reapplied to every
			// child.
			Helpers.setChildrenLayer (gameObject, gameObject.layer);
			if (callback != null)
				callback (activeTab);
		}
	}
}
