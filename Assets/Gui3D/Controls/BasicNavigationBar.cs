/*
 * Builds a top bar with a single back button in a horizontal stack on a blue background. Tapping
 * the button navigates backward with a horizontal slide.
 */
using System;
using UnityEngine;
using Gui3D;
using Gui3D.Base;

namespace Gui3D.Controls
{
	public class BasicNavigationBar :MyGameObject
	{
		public BasicNavigationBar ()
		{
		}

		public override void AwakeContent ()
		{
			HorizontalStack horizontalLayout = Instantiate<HorizontalStack> ();
			Gui3D.Base.Button backButton = Instantiate<Gui3D.Base.Button> ();
			backButton.setText ("Atras");
			backButton.TapEvent += delegate (MyGameObject sender, EventArgs e) {
				Navigation.navigateBackward (Navigation.Effect.HorizontalSlide, true, true);
			};
			horizontalLayout.AddChildren (backButton);			
			AddChildren (horizontalLayout);
			setBackground (Color.blue);
		}

		/// <summary>
		/// As wide as the screen in world units, 0.15 high.
		/// </summary>
		public override UnityEngine.Vector3 ActualDimentions {
			get {
				return new Vector3 (Helpers.getScreenWorldDimentions (BaseConfiguration.Script.orthographicCamera).x, 0.15f, 1);
			}
		}
	}
}
