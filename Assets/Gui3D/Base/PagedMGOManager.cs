/*
 * Shows a list of pages inside a scroll view and adds a page below or above when the view is
 * scrolled to an end. AwakeContent builds the scroll view and the inner stack. ready then loads
 * the first page and turns on the Update checks. Each new page is created from PageType, numbered
 * one past MaxPageNumber or one below MinPageNumber, stamped with a rising load-order id,
 * initialised, and added to the end or the front of the stack. A load can run inline or in a
 * coroutine behind a loading popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Gui3D.Controls;

namespace Gui3D.Base
{	
	public class PagedMGOManager : MyGameObject
	{
		/// <summary>
		/// Stays false until ready has loaded the first page, so Update does nothing to the stack
		/// or scroll view before then.
		/// </summary>
		private bool ready_flag = false;

		public int FirstPageNumber = 0;
		/// <summary>
		/// Must name a PagedMGO type, since each instance made from it is cast to PagedMGO.
		/// </summary>
		public Type PageType = typeof(PagedMGO);

		VerticalStack stack;
		Scrollable scrollable;

		/// <summary>
		/// Last page number seen under the view's centre; it is kept when no page is found there.
		/// </summary>
		public int currentPageNumber;
		
		public PagedMGOManager() : base()
		{

		}

		public void ready()
		{
			loadFirstPage(PageType);
			ready_flag = true;
		}

		/// <summary>
		/// Reads the page under the centre through getCurrentPage and caches its number; when no
		/// page is hit, returns the cached value.
		/// </summary>
		virtual public int CurrentPageNumber
		{
			get
			{
				PagedMGO current = getCurrentPage();
				if(current != null)
				{
					currentPageNumber = current.PageNumber;
				}
				return currentPageNumber;
			}
			set
			{
				currentPageNumber = value;
			}
		}

		virtual public int MinPageNumber
		{
			get;
			set;
		}

		virtual public int MaxPageNumber
		{
			get;
			set;
		}

		virtual public int PagesLoadedCount
		{
			get;
			set;
		}

		/// <summary>
		/// A page is appended only when the centred page is the highest loaded and the scroll
		/// percentage y is approximately 1. The mirror case, at the lowest page and percentage 0,
		/// prepends a page. Speed is stopped before and after each load.
		/// </summary>
		public void Update()
		{
			if(ready_flag)
			{
				int paginaActual = CurrentPageNumber;
				if(paginaActual == MaxPageNumber)
				{
					if(Mathf.Approximately(scrollable.getScrollPositionPercentage().y,1))
					{
						scrollable.stopSpeed();
						loadNextPage(PageType, true);
						scrollable.stopSpeed();

						float tamPaginas =  getLastPage().ActualDimentions.y;
						// Offsets the inner content by minus half the height reported for the last
						// page in the stack.
						scrollable.offsetInnerPosOnY(-tamPaginas/2);
					}
				}
				if(paginaActual == MinPageNumber)
				{
					if(Mathf.Approximately(scrollable.getScrollPositionPercentage().y,0))
					{
						scrollable.stopSpeed();
						loadPrevPage(PageType, true);
						scrollable.stopSpeed();

						float tamPaginas =  getLastPage().ActualDimentions.y;
						scrollable.offsetInnerPosOnY(tamPaginas/2);
					}	
				}
			}
		}

		public override Vector3 ActualDimentions {
			get {
				return scrollable.ActualDimentions;
			}
			set {
				scrollable.ActualDimentions = value;
			}
		}

		public override void AwakeContent ()
		{
			base.name = "PagedMGOManager";
			// The stack sits inside the scroll view and pages go into the stack, so scrolling
			// moves all pages together.
			scrollable = Instantiate<Scrollable>();
			stack = Instantiate<VerticalStack>();
			scrollable.AddChildren(stack);

			scrollable.setBackground(Color.red);
			base.AddChildren(scrollable);
		}

		void loadFirstPage(Type type)
		{
			// Only the first page uses FirstPageNumber; this call also resets Min, Max and the
			// cached current number to it.
			PagedMGO newPage = Instantiate(type) as PagedMGO;

			// The order id counts every page created, apart from its page number: pages loaded as
			// 0, 1 and -1 get ids 0, 1 and 2.
			newPage.PageOrderID = PagesLoadedCount;
			PagesLoadedCount++;
			newPage.PageNumber = FirstPageNumber;
			MinPageNumber = FirstPageNumber;
			MaxPageNumber = FirstPageNumber;
			currentPageNumber = FirstPageNumber;

			newPage.initializePage();

			stack.AddChildren(newPage);
			correctCenter(false);
		}

		/// <summary>
		/// Yielding one frame after the popup is shown lets it render before the blocking load runs
		/// on the next frame.
		/// </summary>
		System.Collections.IEnumerator loadNextPageIEnum(Type type)
		{
			Loading.showLoadingPopup("Cargando");

			yield return null;
			
			loadNextPageBlocking(type);
			
			Loading.hideLoadingPopup();
		}

		void loadNextPageBlocking(Type type)
		{
			scrollable.stopSpeed();
			PagedMGO newPage = Instantiate(type) as PagedMGO;

			newPage.PageOrderID = PagesLoadedCount;
			PagesLoadedCount++;
			// Max is raised before it is assigned, so with pages 0 to 2 loaded the new page gets
			// number 3.
			MaxPageNumber++;
			newPage.PageNumber = MaxPageNumber;
			newPage.initializePage();

			stack.AddChildren(newPage);
			correctCenter(false);
			scrollable.stopSpeed();
		}

		/// <summary>
		/// Needs a non-empty stack.
		/// </summary>
		public PagedMGO getLastPage()
		{
			int childrenCount = stack.GetChildren().Count;
			return stack.GetChildren()[childrenCount-1] as PagedMGO;		
		}

		public PagedMGO getFirstPage()
		{
			return stack.GetChildren()[0] as PagedMGO;		
		}
			
		/// <summary>
		/// With showLoading false the page is in the stack when this returns. With true it arrives
		/// in a later frame through the coroutine, which runs on the MonoBehaviour that
		/// GetComponent finds on this object.
		/// </summary>
		public void loadNextPage(Type type, bool showLoading)
		{
			if(!showLoading)
            {
				loadNextPageBlocking(type);
                return;
            }
			
            Loading.showLoadingPopup("Cargando");
            GetComponent<MonoBehaviour>().StartCoroutine(loadNextPageIEnum(type));
		}

		void loadPrevPageBlocking(Type type)
		{
			scrollable.stopSpeed();
			PagedMGO newPage = Instantiate(type) as PagedMGO;
			
			newPage.PageOrderID = PagesLoadedCount;
			PagesLoadedCount++;
			// Min is lowered first, so with pages 0 to 2 loaded the new page gets -1, and it is
			// inserted at the front of the stack.
			MinPageNumber--;
			newPage.PageNumber = MinPageNumber;
			newPage.initializePage();
			
			stack.AddChildrenFirst(newPage);
			correctCenter(false);
			scrollable.stopSpeed();
		}

		System.Collections.IEnumerator loadPrevPageIEnum(Type type)
		{
			Loading.showLoadingPopup("Cargando");
			
			yield return null;
			
			loadPrevPageBlocking(type);
			
			Loading.hideLoadingPopup();
		}

		/// <summary>
		/// Loads inline, without the popup.
		/// </summary>
		public void loadPrevPage(Type type)
		{
			loadPrevPage(type, false);
		}

		public void loadPrevPage(Type type, bool showLoading)
		{
			if(!showLoading)
			{
				loadPrevPageBlocking(type);
				return;
			}
			
			Loading.showLoadingPopup("Cargando");
			GetComponent<MonoBehaviour>().StartCoroutine(loadPrevPageIEnum(type));
		}

		/// <summary>
		/// Projects this object's x and y at z 0 to screen space with the orthographic camera and
		/// casts a ray back through that point. Returns the PagedMGO found from the collider that
		/// is hit, or null if nothing is hit.
		/// </summary>
		public PagedMGO getCurrentPage(){
			RaycastHit hit = new RaycastHit();
			
			Vector3 centralObjeto = new Vector3(gameObject.transform.position.x,gameObject.transform.position.y,0);
			Vector3 screenPosEsquinaHijo = BaseConfiguration.Script.orthographicCamera.WorldToScreenPoint(centralObjeto);
			Ray ray = BaseConfiguration.Script.orthographicCamera.ScreenPointToRay(screenPosEsquinaHijo);
			if (Physics.Raycast(ray, out hit, Mathf.Infinity))
			{
				if(hit.collider != null)
				{
					PagedMGO script = Helpers.FindScriptRecursively<PagedMGO>(hit.collider.gameObject);
					if(script != null)
					{
						try{
							return (script);
						}catch(Exception){}
					}
				}
			}

			return null;
		}
	}
}
