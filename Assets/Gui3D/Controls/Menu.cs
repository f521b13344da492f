/*
 * Holds a vertical list of items that moves into a scrollable container once the items grow taller
 * than the menu, and back out when they fit again. Update tracks the left mouse button itself.
 * While the button is held, it raycasts every frame and sends mouse-down to the menu button under
 * the pointer. It sends mouse-up to the previous button when the pointer leaves it, and again on
 * release.
 */
using UnityEngine;
using System.Collections.Generic;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class Menu : MyGameObject
	{
		private VerticalStack verticalStack;
		private Scrollable scrollable;
		
		private bool _hasScrollable;
		
		private bool mouseDown;
		
		/// <summary>
		/// This is the menu button hit most recently while the mouse was held. It is never cleared,
		/// so every later release of the mouse sends it another mouse-up.
		/// </summary>
		private MenuButton lastRaycastedMenuButton;

		public Menu ()
		{
		}

		public int Length
		{
			get{ return verticalStack.GetChildren().Count; }
		}
		
		public void remove(MyGameObject mygo)
		{
			verticalStack.RemoveChildren(mygo);
			refresh();
		}
		
		public bool Contains(MyGameObject mygo)
		{
			return verticalStack.GetChildren().Contains(mygo);
		}
		
		public List<MyGameObject> getStackChildren()
		{
			return verticalStack.GetChildren();
		}
		
		public int IndexOf(MyGameObject mygo)
		{
			return verticalStack.GetChildren().IndexOf(mygo);
		}
		
		public override Vector3 ActualDimentions 
		{
			get
			{
				return base.ActualDimentions;
			}
			set
			{
				// Both the menu and its inner stack take the new size; a scrollable that already
				// exists keeps its old size.
				base.ActualDimentions = value;
				verticalStack.ActualDimentions = value;
			}
		}
		
		public VerticalStack.VerticalAligmentOption VerticalAlignment
		{
			get{ return verticalStack.VerticalAligment; }
			set{ verticalStack.VerticalAligment = value; }
		}

		public override void AwakeContent ()
		{
			verticalStack = Instantiate<VerticalStack>();
			verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			AddChildren(verticalStack);
		}
		
		public void AddBeforeScroll(MyGameObject myGo)
		{
			Add(myGo);
			refresh();
		}
		
		public void Add(MyGameObject myGo)
		{
			verticalStack.AddChildren(myGo);
			
			refresh();
		}
		
		public bool hasScrollable
		{
			get{return _hasScrollable;}
			private set{_hasScrollable=value;}
		}
		
		/// <summary>
		/// Compares the stack's content height with the menu's height. Taller content wraps the
		/// stack in a new scrollable of the menu's size; shorter content unwraps it and destroys
		/// the scrollable, its scroll bar and its camera. Equal heights change nothing, and the
		/// hasScrollable flag stops either branch from running twice in a row.
		/// </summary>
		public void refresh()
		{
			if (verticalStack.InnerActualDimentions.y > ActualDimentions.y && !hasScrollable)
			{
				RemoveChildren(verticalStack);
				scrollable = Instantiate<Scrollable>();
				scrollable.ActualDimentions = ActualDimentions;
				scrollable.AddChildren(verticalStack);
				
				AddChildren(scrollable);
				
				hasScrollable = true;
			}
			
			if (verticalStack.InnerActualDimentions.y < ActualDimentions.y && hasScrollable)
			{
				scrollable.RemoveChildren(verticalStack);
				// The stack is reparented to the menu before the scrollable is destroyed, so it is
				// not destroyed along with it.
				verticalStack.transform.parent = transform;
				
				RemoveChildren(scrollable);
				AddChildren(verticalStack);
				
				if (scrollable!=null && scrollable.scrollBar!=null && scrollable.scrollBar.gameObject!=null)
				{
					Destroy(scrollable.scrollBar.gameObject);
				}
				
				if (scrollable!=null && scrollable.gameObject!=null)
				{
					if (scrollable.scrollCamera!=null)
					{
						DestroyImmediate(scrollable.scrollCamera.gameObject);
					}
					
					DestroyImmediate(scrollable.gameObject);
				}

				scrollable = null;
				
				hasScrollable = false;
				
				// Every object under the menu goes back to the OrthographicObjects layer once the
				// stack is no longer wrapped.
				Helpers.setLayerRecursively(gameObject, "OrthographicObjects");
			}
		}
		
		public void OnEnable()
		{
			// Clears a press left over from before the menu was disabled, so re-enabling it does
			// not resume raycasting until a new press.
			mouseDown = false;
		}
		
		public void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				mouseDown = true;
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				mouseDown = false;
				
				if (lastRaycastedMenuButton != null)
				{
					lastRaycastedMenuButton.OnMouseUpHandler(Input.mousePosition);
				}
			}
			
			if (mouseDown)
			{
				int everyThing = 
							  (            1 << LayerMask.NameToLayer("OrthographicObjects")
							  	         | 1 << LayerMask.NameToLayer("Default")
							  	         | 1 << LayerMask.NameToLayer("Scroll0") 
							  			 | 1 << LayerMask.NameToLayer("Scroll1")
							  			 | 1 << LayerMask.NameToLayer("Scroll2")
							  			 | 1 << LayerMask.NameToLayer("Scroll3")
							  			 | 1 << LayerMask.NameToLayer("Scroll4")
							  			 | 1 << LayerMask.NameToLayer("Scroll5")
							  			 | 1 << LayerMask.NameToLayer("Scroll6")
							  			 | 1 << LayerMask.NameToLayer("Scroll7")
							  			 | 1 << LayerMask.NameToLayer("Scroll8")
							  			 | 1 << LayerMask.NameToLayer("Scroll9")
							  			 | 1 << LayerMask.NameToLayer("Scroll10")
							  			 | 1 << LayerMask.NameToLayer("Scroll11")
							  			 | 1 << LayerMask.NameToLayer("Scroll12")
							  			 | 1 << LayerMask.NameToLayer("Scroll13")
							  			 | 1 << LayerMask.NameToLayer("Scroll14")
										 | 1 << LayerMask.NameToLayer("Scroll15")
										 | 1 << LayerMask.NameToLayer("TopOrthCamera")
										 | 1 << LayerMask.NameToLayer("AllOrthCameras")
										);
				
			
				GameObject gameObject = InputHandler.getRaycastedGameObject(Input.mousePosition, BaseConfiguration.Script.orthographicCamera, everyThing);
				
				MenuButton menuButton = Helpers.FindScriptRecursively<MenuButton>(gameObject);
				
				if (menuButton!=null)
				{
					// Mouse-down is sent again on every frame the pointer stays on the same
					// button, not only once.
					menuButton.OnMouseDownHandler(Input.mousePosition);
					
					// When the pointer moves from one button to another while held, the old button
					// gets its release.
					if (lastRaycastedMenuButton!=null && !menuButton.Equals(lastRaycastedMenuButton))
					{
						lastRaycastedMenuButton.OnMouseUpHandler(Input.mousePosition);
					}
					
					lastRaycastedMenuButton = menuButton;
				}
				else //if no gameObject or no menuButton Script MouseUpHandler should be called
				{
					if (lastRaycastedMenuButton!=null)
					{
						lastRaycastedMenuButton.OnMouseUpHandler(Input.mousePosition);
					}
				}
			}
		}
	}
}
