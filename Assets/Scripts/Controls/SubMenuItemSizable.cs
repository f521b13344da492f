/*
 * Builds a full-screen-width menu row in which an optional icon, a title and a forward arrow sit
 * in a horizontal stack, above a thin separator bar, all inside a vertical wrapper. The create
 * method sets the row's colours from the chosen SubMenuItemColor. The ActualDimentions setter
 * later resizes the row's height and rescales both icons to match. Press and release handlers on
 * the wrapper swap the background to give tap feedback.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
	public class SubMenuItemSizable : MyGameObject
	{
		/// <summary>
		/// Wrapper holds the row and the separator bar, and its size is what ActualDimentions
		/// reports.
		/// </summary>
		private VerticalStack wrapper;
		private HorizontalStack horizontalStack;
		private EmptySpace icon;
		private EmptySpace forwardIcon;

		/// <summary>
		/// Row height at which the icons are drawn at scale 1; create overwrites it with its own
		/// baseHeight argument.
		/// </summary>
		private float baseHeight = 0.2f;

		public enum SubMenuItemColor
		{
			White,
			Blue,
			Green,
			Gray
		}

		public SubMenuItemSizable () : base ()
		{
		}

		/// <summary>
		/// Getter and setter both need wrapper and horizontalStack, which are assigned only in
		/// create, so create must run first.
		/// </summary>
		override public Vector3 ActualDimentions {
			get {
				return wrapper.ActualDimentions;
			}
			set {
				// Height is clamped to 0.1–0.7 before use, so a requested 0.05 becomes 0.1 and 0.9
				// becomes 0.7.
				if (value.y < .1f)
					value.y = .1f;
				if (value.y > .7f)
					value.y = .7f;
				horizontalStack.ActualDimentions = new Vector3 (horizontalStack.ActualDimentions.x, value.y, horizontalStack.ActualDimentions.y);
				// Icons scale by the ratio to baseHeight: with baseHeight 0.2 and a new height 0.4
				// they are drawn at twice their created size.
				if (icon != null)
					icon.transform.localScale = Vector3.one * (value.y / baseHeight);
				if (forwardIcon != null)
					forwardIcon.transform.localScale = Vector3.one * (value.y / baseHeight);
			}
		}

		public void create (string title, byte[] image = null, SubMenuItemColor color = SubMenuItemColor.Gray, string imageUrl = null, float baseHeight = .2f)
		{ 
			this.baseHeight = baseHeight;
			wrapper = Instantiate<VerticalStack> ();
			horizontalStack = Instantiate<HorizontalStack> ();
			horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			horizontalStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
			float width = Helpers.getScreenWorldDimentions ().x;
			horizontalStack.ActualDimentions = new Vector3 (width, baseHeight, 0.1f);

			// An icon from bytes is 0.8 of the row height, while one from a URL is 0.4.
			if (image != null) {
				icon = Instantiate<EmptySpace> ();
				icon.ActualDimentions = Vector3.one * horizontalStack.ActualDimentions.y * 0.8f;
				icon.setBackgroundFromBytes (image);
				icon.MarginProperty.Left = 0.08f;
				icon.MarginProperty.Right = icon.MarginProperty.Left;
			}
			// When both image and imageUrl are given, icon ends up holding the one built here from
			// the URL.
			if (imageUrl != null) {
				icon = Instantiate<EmptySpace> ();
				icon.ActualDimentions = Vector3.one * horizontalStack.ActualDimentions.y * 0.4f;
				// URLs starting with "file" are loaded with the alpha-blended particle shader; any
				// other URL goes through the overload that takes a bool.
				if (imageUrl.StartsWith("file")) {
					icon.setBackground(imageUrl,Shader.Find("Mobile/Particles/Alpha Blended"));
				}else{
					icon.setBackground(imageUrl,true);
				}
				icon.MarginProperty.Left = 0.08f;
				icon.MarginProperty.Right = icon.MarginProperty.Left;
			}

			forwardIcon = Instantiate<EmptySpace> ();
			forwardIcon.ActualDimentions = Vector3.one * horizontalStack.ActualDimentions.y * 0.4f;
			// Only Blue rows get the white arrow texture; White, Green and Gray rows get the plain
			// one.
			if(color==SubMenuItemColor.White || color==SubMenuItemColor.Green || color==SubMenuItemColor.Gray)
				forwardIcon.setBackground ("Textures/ElrevanTextures/Icons/forwardIcon",true);
			else
				forwardIcon.setBackground ("Textures/ElrevanTextures/Icons/forwardIconWhite",true);
			forwardIcon.MarginProperty.Right = 0.08f;

			CybenoBlackTextBox titleTextbox = Instantiate<CybenoBlackTextBox> ();
			// Title width is whatever the icons leave. With a screen width of 3, baseHeight 0.2
			// and a byte icon: 3 − (0.16 + 0.08 + 0.08 + 0.08) − 0.08 − 0.08 = 2.44.
			titleTextbox.create (title,width - (icon != null ? icon.ActualDimentions.x + icon.MarginProperty.Left + icon.MarginProperty.Right + 0.08f : 0) - forwardIcon.ActualDimentions.x - forwardIcon.MarginProperty.Right, 0.08f, 0);

			if(color == SubMenuItemColor.Blue)
				titleTextbox.FontColor = Color.white;
			else if(color == SubMenuItemColor.Green)
				titleTextbox.FontColor = MyColors.greenText;
			else
				titleTextbox.FontColor = MyColors.grayText;

			if (icon != null) {
				horizontalStack.AddChildren (icon);
			}
			horizontalStack.AddChildren (titleTextbox);
			horizontalStack.AddChildren (forwardIcon);
			wrapper.AddChildren (horizontalStack);

			// Separator under the row, full row width and 0.004 high, in light gray.
			EmptySpace bottomBar = Instantiate<EmptySpace> ();
			bottomBar.ActualDimentions = new Vector3 (horizontalStack.ActualDimentions.x, 0.004f, 0.1f);
			bottomBar.setBackground (MyColors.lightGray, "Mobile/Particles/Alpha Blended");
			wrapper.AddChildren (bottomBar);

			wrapper.createColiderBackground ();

			AddChildren (wrapper);

			// Resting background: White is white, Gray is light gray, and both Blue and Green fall
			// to light blue.
			if(color == SubMenuItemColor.White)
				setBackground(Color.white, "Mobile/Particles/Alpha Blended");
			else if(color == SubMenuItemColor.Gray)
				setBackground(MyColors.lightGray, "Mobile/Particles/Alpha Blended");
			else 
				setBackground(MyColors.lightBlue, "Mobile/Particles/Alpha Blended");
			// Press feedback. Gray rows turn white and all others turn light gray; color is
			// captured by the closure from create's argument.
			wrapper.MouseDownEvent += delegate {
				if(color == SubMenuItemColor.Gray)
					setBackground(Color.white, "Mobile/Particles/Alpha Blended");
				else 
					setBackground(MyColors.lightGray, "Mobile/Particles/Alpha Blended");
			};
			// Release restores the same resting colour chosen above.
			wrapper.MouseUpEvent += delegate {
				if(color == SubMenuItemColor.White)
					setBackground(Color.white, "Mobile/Particles/Alpha Blended");
				else if(color == SubMenuItemColor.Gray)
					setBackground(MyColors.lightGray, "Mobile/Particles/Alpha Blended");
				else 
					setBackground(MyColors.lightBlue, "Mobile/Particles/Alpha Blended");
			};
		}
	}
}
