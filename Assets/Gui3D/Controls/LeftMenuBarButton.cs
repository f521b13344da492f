/*
 * Builds one menu row: a 0.11-square icon with 0.02 margins on each side, next to a vertical stack
 * with a bold title and a description line, both in blue. The row's dimensions are those of its
 * horizontal stack, so create must run before ActualDimentions is read or set.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class LeftMenuBarButton : MyGameObject
	{
		private HorizontalStack horizontalStack;
		
		public LeftMenuBarButton ()
		{
		}
		
		public override UnityEngine.Vector3 ActualDimentions {
			get {
				return horizontalStack.ActualDimentions;
			}
			set {
				horizontalStack.ActualDimentions = value;
			}
		}
		
		public void create(string iconPath, string titleStr, string descriptionStr, bool iconIsResource = true)
		{
			VerticalStack textStack = null;
			
			horizontalStack = Instantiate<HorizontalStack>();
			
			textStack = Instantiate<VerticalStack>();
			
			// This is three quarters of the screen world width, the same as the panel width in
			// LeftMenuBar. Each text gets this width minus the icon's width including its margins.
			float stackMargin = Helpers.getScreenWorldDimentions().x*0.75f;
			
			EmptySpace iconSpace = Instantiate<EmptySpace>();
			iconSpace.ActualDimentions = new Vector3(0.11f, 0.11f, 0.01f);
			// setBackground(string, bool) ignores its flag and always loads a resource; a URL goes
			// through the download overload.
			if (iconIsResource)
				iconSpace.setBackground(iconPath, true);
			else
				iconSpace.setBackground(iconPath);
			
			iconSpace.MarginProperty.Left = 0.02f;
			iconSpace.MarginProperty.Right = 0.02f;
			
			TextBoxBoldEtiqueta titleTextBox = Instantiate<TextBoxBoldEtiqueta>();
			titleTextBox.create(titleStr, stackMargin-iconSpace.MarginDimentions.x, 0, 0);
			titleTextBox.FontColor = MyColors.Blue;

			CybenoBlackTextBox descriptionTextBox = Instantiate<CybenoBlackTextBox>();
			descriptionTextBox.create(descriptionStr, stackMargin-iconSpace.MarginDimentions.x, 0, 0);
			descriptionTextBox.FontColor = MyColors.Blue;

			textStack.AddChildren(titleTextBox);
			textStack.AddChildren(descriptionTextBox);
			
			horizontalStack.AddChildren(iconSpace);
			horizontalStack.AddChildren(textStack);
			
			AddChildren(horizontalStack);
		}
	}
}
