/*
 * One filter row above a white separator bar. The row holds an image at the left, a white text box
 * and a green checkbox at the right. A tap anywhere on the filter is forwarded to the checkbox's
 * tap handler.
 */
using System;
using UnityEngine;
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;

namespace Gui3D.Controls
{
	public class BlueFilter :MyGameObject
	{
		VerticalStack verticalStack;
		public GreenCheckBox checkBox;
		public BlueFilter ()
		{
		}

		/// <summary>
		/// A width of -1 means the full screen width in world units.
		/// </summary>
		public void create (String imagePath,string text, bool imageIsURL,float width = -1)
		{
			float imageDimensions = 0.08f;
			float imageMargin = 0.08f;
			if(width == -1)
			{
				width = Helpers.getScreenWorldDimentions().x;
			}
			verticalStack = Instantiate<VerticalStack> ();
			HorizontalStack hStack = Instantiate<HorizontalStack> ();
			EmptySpace emptySpace1 = Instantiate<EmptySpace> ();
			emptySpace1.ActualDimentions = new Vector3 (imageDimensions, 0.08f, 0.1f);
			// With no path a fixed placeholder icon is used. A URL path is loaded with a shader,
			// and any other path is loaded as a resource.
			if (imagePath == null) {
					emptySpace1.setBackground ("Textures/ElrevanTextures/Navigation/iconFotoLat",true);
			} else if (imageIsURL) {
				emptySpace1.setBackground (imagePath, Resources.Load ("Mobile/Particles/Alpha Blended") as Shader, null);
			} else {
				emptySpace1.setBackground (imagePath, true);
			}
			emptySpace1.MarginProperty.Left = 0.04f;
			hStack.AddChildren (emptySpace1);
			CybenoWhiteTextBox cybenoWhiteTextBox = Instantiate<CybenoWhiteTextBox> ();
			cybenoWhiteTextBox.Text = text;
			cybenoWhiteTextBox.FontColor = Color.white;
			cybenoWhiteTextBox.MarginProperty.Left = 0.04f;
			cybenoWhiteTextBox.MarginProperty.Right = 0.04f;
			cybenoWhiteTextBox.MarginProperty.Top = 0.02f;
			cybenoWhiteTextBox.MarginProperty.Bottom = 0.02f;
			Vector3 newDimentions = cybenoWhiteTextBox.ActualDimentions;
			//Imagen a la izquierda, checkbox a la derecha
			newDimentions.x = width - cybenoWhiteTextBox.MarginProperty.Left - cybenoWhiteTextBox.MarginProperty.Right - imageDimensions - imageMargin - 0.12f;
			cybenoWhiteTextBox.ActualDimentions = newDimentions;
			cybenoWhiteTextBox.ActualDimentions = cybenoWhiteTextBox.ccTextYellowDimentions;
			cybenoWhiteTextBox.AligmentMode = CCText.AlignmentMode.Left;
			hStack.AddChildren (cybenoWhiteTextBox);

			checkBox = Instantiate<GreenCheckBox> ();
			checkBox.MarginProperty.Right = 0.04f;
			hStack.AddChildren (checkBox);

			verticalStack.AddChildren (hStack);
			SeparatorBar seaparatorBar = Instantiate<SeparatorBar> ();
			seaparatorBar.create (width);
			seaparatorBar.setBackground (Color.white);
			verticalStack.AddChildren (seaparatorBar);



			AddChildren (verticalStack);

			// Forwarding the whole filter's taps lets the row toggle the checkbox, not only the
			// checkbox itself.
			TapEvent += checkBox.HandleTapEvent;

		}

		/// <summary>
		/// Valid only after create, since verticalStack is built there.
		/// </summary>
		public override Vector3 ActualDimentions {
			get {
				return verticalStack.ActualDimentions;
			}
		}
	}
}
