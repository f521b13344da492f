/*
 * Builds a scrollable vertical list that pages in sample text boxes. AwakeContent nests a
 * VerticalStack in a Scrollable and adds three pages, and FixedUpdate appends another page when
 * the vertical scroll reaches 90 percent. One DynamicSampleTextBoxLoader feeds every page, so the
 * boxes are numbered continuously.
 */
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class PagedScrollableVerticalStack : MyGameObject 
	{
		
		public Scrollable scrollable;
		private VerticalStack verticalStack;
		TextBoxPageLoader loader;
		
		readonly bool loadingBottom25 = false;
		
		public override void AwakeContent()
		{
			gameObject.name = "PagedScrollableVerticalStack";
			
			scrollable = MyGameObject.Instantiate<Scrollable>();
			verticalStack = MyGameObject.Instantiate<VerticalStack>();
			scrollable.AddChildren( verticalStack );
			AddChildren(scrollable);
			
			loader = new TextBoxPageLoader();
			
			// The first page comes from getPrevMyGameObjectPage, which takes the counter to -1,
			// and the next two take it to 0 and 1. Content ignores the page number, so the three
			// pages hold Textbox: 0 to 29 in order.
			MyGameObjectPage pg = loader.getPrevMyGameObjectPage();
			verticalStack.AddChildren(((TextBoxPage)pg).getContent());
			
			pg = loader.getNextMyGameObjectPage();
			verticalStack.AddChildren(((TextBoxPage)pg).getContent());
			
			pg = loader.getNextMyGameObjectPage();
			verticalStack.AddChildren(((TextBoxPage)pg).getContent());
			
			
		}
		
		public void FixedUpdate()
		{
			
			
			float percentageY = scrollable.getScrollPositionPercentage().y;
			// Since loadingBottom25 stays false, a page is added on every fixed step where the
			// position is at least 0.9.
			if(!loadingBottom25 && percentageY >= 0.9f)
			{
				MyGameObjectPage pg = loader.getNextMyGameObjectPage();

				
				verticalStack.AddChildren(((TextBoxPage)pg).getContent());
				correctCenter(false);
				
				
			}
		}
		
		public void agregarHijo(MyGameObject myGameObject)
		{
			verticalStack.AddChildren(myGameObject);
		}
		
		public class BaseDynamicMyGameObjectLoader
		{
			public MyGameObject currentItem;
			
			public virtual MyGameObject getNextMyGameObject()
			{
				return null;
			}
		}
		
		public class BaseDynamicMyGameObjectPageLoader
		{
			public MyGameObjectPage currentPage;
			
			
			public virtual MyGameObjectPage getNextMyGameObjectPage()
			{
				return null;
			}
			
			public virtual MyGameObjectPage getPrevMyGameObjectPage()
			{
				return null;
			}
			
		}
		
		public class DynamicSampleTextBoxLoader : PagedScrollableVerticalStack.BaseDynamicMyGameObjectLoader 
		{
			
			int currentIndex = 0;
			
			public override MyGameObject getNextMyGameObject()
			{
				
				// Produces an endless run of boxes labelled Textbox: 0, Textbox: 1 and so on; it
				// never returns null.
				TextBox temp = MyGameObject.Instantiate<TextBox>();
				temp.Text = "Textbox: " + currentIndex;
				
				currentIndex++;
				return temp;
			}
		}
		
		public class MyGameObjectPage
		{
			
		}
		
		
		public class TextBoxPage : MyGameObjectPage
		{
			readonly VerticalStack stack;
			public TextBoxPage(DynamicSampleTextBoxLoader loader, float minPageHeigh, int pageNum)
			{
				stack = MyGameObject.Instantiate<VerticalStack>();
				float heightUsed = 0;
				
				// Takes up to ten items; a null from the loader ends the page early.
				for( int i = 0; i < 10; i++){
					MyGameObject g =loader.getNextMyGameObject();
					if(g == null)
					{
						return;
					}
					heightUsed += g.ActualDimentions.y;
					stack.AddChildren( g );
				}
				
			}
			
			public VerticalStack getContent()
			{
				return stack;
			}
		}
		
		public class TextBoxPageLoader : BaseDynamicMyGameObjectPageLoader
		{

			int currentPage = 0;

			readonly DynamicSampleTextBoxLoader loader;


			public TextBoxPageLoader()
			{
				loader = new DynamicSampleTextBoxLoader();

			}

			
			public virtual MyGameObjectPage getNextMyGameObjectPage()
			{
				currentPage++;
				return new TextBoxPage(loader, 1, currentPage) as MyGameObjectPage;
			}
			
			
			public virtual MyGameObjectPage getPrevMyGameObjectPage()
			{
				currentPage--;
				return new TextBoxPage(loader, 1, currentPage)as MyGameObjectPage;
			}			
			
		}	
		
	}
}
