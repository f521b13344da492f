/*
 * A screen-wide title: centered white text in a blue band, followed by a white separator bar,
 * stacked vertically.
 */
using UnityEngine;
using Gui3D;
using Gui3D.Base;

namespace Gui3D.Controls
{
	public class BlueTitle : MyGameObject
	{
		public BlueTitle ()
		{
		}
		EmptySpace es;
		//Height not needed.
		public void create (string text, float width = -1)
		{
			// A width of -1 means the full screen width in world units.
			if (width == -1) {
				width = Helpers.getScreenWorldDimentions ().x;
			}
			es = Instantiate<EmptySpace> ();
			TitleTextBox ttb = Instantiate<TitleTextBox> ();
			ttb.Text = text;
			ttb.FontColor = Color.white;
			ttb.MarginProperty.Left = 0.04f;
			ttb.MarginProperty.Right = 0.04f;
			ttb.MarginProperty.Top = 0.02f;
			ttb.MarginProperty.Bottom = 0.02f;
			Vector3 newDimentions = ttb.ActualDimentions;
			// The text spans the width minus its 0.04 side margins, for example 1.92 when width is
			// 2.
			newDimentions.x = width - ttb.MarginProperty.Left - ttb.MarginProperty.Right;
			ttb.ActualDimentions = newDimentions;
			ttb.ActualDimentions = ttb.ccTextYellowDimentions;
			ttb.AligmentMode = CCText.AlignmentMode.Center;
			es.AddChildren (ttb);
			es.ActualDimentions = new Vector3 (width, ttb.MarginDimentions.y, 0.1f);
			es.setBackground (MyColors.Blue);
			SeparatorBar seaparatorBar = Instantiate<SeparatorBar> ();
			seaparatorBar.create (width);
			seaparatorBar.setBackground (Color.white);
			VerticalStack verticalStack = Instantiate<VerticalStack> ();
			verticalStack.AddChildren (es);
			verticalStack.AddChildren (seaparatorBar);
			AddChildren (verticalStack);
		}

		/// <summary>
		/// Returns only the blue band, so the separator bar below it is not counted.
		/// </summary>
		public override Vector3 ActualDimentions {
			get {
				return es.ActualDimentions;
			}
		}
	}
}
