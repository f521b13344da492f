/*
 * Builds a side menu that slides in from the left edge of the screen. A white panel holds a blue
 * title and each given button, with a grey separator after each one. The panel is followed by a
 * narrow shadow strip and a collider strip that covers the rest of the screen, all in a horizontal
 * stack. create stores the newest menu in the static instance and parks the stack just off screen.
 * Setting IsShown animates the stack in or out, and tapping the title, any button, the shadow or
 * the strip hides it again.
 */
using UnityEngine;
using System.Collections.Generic;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class LeftMenuBar : MyGameObject
	{
		/// <summary>
		/// Each call to create overwrites this, so it refers to the most recently built menu; it
		/// stays null until create has run.
		/// </summary>
		protected static LeftMenuBar instance;
		private HorizontalStack horizontalStack;
		
		protected bool isShown;
		
		public LeftMenuBar ()
		{
		}

		static LeftMenuBar ()
		{
		}
		
		public static LeftMenuBar Instance {
			get {
				return instance;
			}
		}
		
		public bool IsShown {
			get {
				return isShown;
			}
			set {
				isShown = value;
				
				float xPosition = 0;
				
				if (isShown)
				{
					// Shown places the stack's left edge on the screen's left edge, and hidden
					// places its right edge there. For example, with a screen 4 wide and a stack 6
					// wide, shown gives -2 + 3 = 1 and hidden gives -2 - 3 = -5.
					xPosition = -Helpers.getScreenWorldDimentions().x/2+ActualDimentions.x/2;
				}
				else
				{
					xPosition = -Helpers.getScreenWorldDimentions().x/2-ActualDimentions.x/2;
				}
				
				// The move uses local coordinates over one second with an exponential ease-out;
				// the flag changes at once, even while the animation is still running.
				iTween.MoveTo(horizontalStack.gameObject, iTween.Hash("x", xPosition, "islocal", true, "time", 1.0f, "easetype", iTween.EaseType.easeOutExpo));
			}
		}
		
		public static LeftMenuBar create(string titleStr, List<LeftMenuBarButton> buttonList)
		{
			instance = Instantiate<LeftMenuBar>();
			instance.createProtected (titleStr, buttonList);
			// correctCenter also resets the stack to the hidden x position, so a freshly created
			// menu starts off screen.
			instance.correctCenter(false);
			
			instance.transform.position = new Vector3(0,0,80);
			
			return instance;
		}
		
		public override UnityEngine.Vector3 ActualDimentions {
			get {
				return horizontalStack.ActualDimentions;
			}
			set {
				horizontalStack.ActualDimentions = value;
			}
		}
		
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter(animated);
			
			Helpers.setLayerRecursively(this.gameObject, LayerMask.NameToLayer("TopOrthCamera"));
			
			Vector3 tempPosition = horizontalStack.transform.localPosition;
			tempPosition.x = -Helpers.getScreenWorldDimentions().x/2-ActualDimentions.x/2;
			
			horizontalStack.transform.localPosition = tempPosition;
		}
		
		protected void createProtected(string titleStr, List<LeftMenuBarButton> buttonList)
		{
			VerticalStack verticalStack = Instantiate<VerticalStack>();
			horizontalStack = Instantiate<HorizontalStack>();

			verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			
			verticalStack.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x*0.75f, Helpers.getScreenWorldDimentions().y, 0.01f);
			
			Title title = Instantiate<Title>();
			title.create(titleStr, Helpers.getScreenWorldDimentions().x*0.75f);
			title.setBackground(MyColors.Blue);
			title.FontColor = Color.white;
			title.createColiderBackground();
			title.TapEvent += (MyGameObject sender, System.EventArgs e) => {
				IsShown = false;
			};
			
			verticalStack.AddChildren(title);
			
			foreach (LeftMenuBarButton button in buttonList)
			{
				verticalStack.AddChildren(button);
				button.TapEvent += (MyGameObject sender, System.EventArgs e) => {
					IsShown = false;
				};

				SeparatorBar separator = Instantiate<SeparatorBar>();
				separator.create(Helpers.getScreenWorldDimentions().x*0.75f, 0.005f);
				separator.setBackground(MyColors.GREY);
				verticalStack.AddChildren(separator);
			}
			
			verticalStack.setBackground(Color.white);
			
			horizontalStack.AddChildren(verticalStack);
			
			{//shadow
				EmptySpace shadowSpace = Instantiate<EmptySpace>();
				
				{
					// The shadow copies the panel's height and depth but is only 0.08 wide.
					Vector3 shadowDimentions = verticalStack.ActualDimentions;
					shadowDimentions.x = 0.08f;
					shadowSpace.ActualDimentions = shadowDimentions;
					shadowSpace.setBackground("Textures/shadow", true);
					shadowSpace.createColiderBackground();
					horizontalStack.AddChildren(shadowSpace);
					
					shadowSpace.MouseDownEvent +=  (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) => {
						IsShown = false;
					};
					
					{//dimmed space
						EmptySpace dimmedSpace = Instantiate<EmptySpace>();
						
						Vector3 dimmedSpaceDimentions = shadowDimentions;

						// This width is the screen width minus the horizontal stack's current
						// width, which at this point holds the panel and the shadow.
						dimmedSpaceDimentions.x = Helpers.getScreenWorldDimentions().x-horizontalStack.ActualDimentions.x;
						dimmedSpace.ActualDimentions = dimmedSpaceDimentions;
						
						dimmedSpace.createColiderBackground();
						
						dimmedSpace.MouseDownEvent +=  (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) => {
							IsShown = false;
						};
						
						horizontalStack.AddChildren(dimmedSpace);
						
						AddChildren(horizontalStack);
					}
				}
			}
			
			// The field is set directly rather than through IsShown, so no slide animation starts
			// during construction.
			isShown = false;
		}
	}
}
