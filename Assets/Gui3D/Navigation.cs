/*
 * Keeps several stacks of pages, one of them active at a time, and moves between pages with iTween
 * slides or by placing them at once. navigateForwardTo pushes a page onto the active stack,
 * navigateBackward pops one, and navigateToStack switches the active stack or trims it to its
 * bottom page. Each of these refreshes currentPage and previousPage, which mirror the top two
 * entries of the active stack. A slide ends when iTween sends the Page callback named in the
 * string fields to the moved page; those callbacks, or the instant path, clear
 * NavigationInProcess. initializeNavigationStack must run before any other member reads the
 * stacks.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Gui3D.Controls;
using System.Linq;

public class Navigation {
    /// <summary>
    /// Default and HorizontalSlide both run the sliding carousel; None places the pages at once,
    /// without tweening.
    /// </summary>
    public enum Effect{ Default = 0, HorizontalSlide = 1, None = 2 };

	public static iTween.EaseType navigationInEaseType = iTween.EaseType.easeInOutExpo;
	
	public static iTween.EaseType navigationOutEaseType = iTween.EaseType.easeInOutExpo;
	
	/// <summary>
	/// These are names of Page methods that iTween invokes by message on the tweened page when its
	/// slide completes, so they must match the Page method names exactly.
	/// </summary>
	private static string navigatedToPageCallback = "navigatedToPage";
	private static string navigatedFromPageCallback = "navigatedFromPage";
	private static string navigatedBackFromPageCallback = "navigatedBackFromPage";
	private static string navigatedBackToPageCallback = "navigatedBackToPage";

    /// <summary>
    /// These cache the top and second-from-top entries of the active stack; previousPage is null
    /// when that stack holds fewer than two pages.
    /// </summary>
    private static Page currentPage= null;
    private static Page previousPage= null;
	
	public static float navigationTime = 1.0f;

    [HideInInspector]
    public static GameObject particles;

    /// <summary>
    /// Every page gets the same vertical offset from BaseConfiguration; the page argument is not
    /// read.
    /// </summary>
    private static float getPageOffset( Page page) {
        return BaseConfiguration.Script.PageOffset;
    }

    /// <summary>
    /// Set to true when a forward or backward move starts, and set back to false by
    /// Page.navigatedToPage, Page.navigatedBackToPage or the end of navigateBackwardEffectNone.
    /// </summary>
    public static bool NavigationInProcess { get; set; }

    /// <summary>
    /// Holds one list per stack, with the bottom page at index 0 and the shown page at Count - 1.
    /// </summary>
    private static List<Page>[] pageStackMatrix;
    
    //Look, don't touch this, test it and proov me wrong before you think on modifying it like, using just one stack
    private static int pageStackMatrixIndex = 0;

	public static Page CurrentPage { get { return currentPage; } }

	public static Page PreviousPage { get { return previousPage; } }

    /// <summary>
    /// Returns the same list as CurrentNavigationStack.
    /// </summary>
    public static List<Page> pageStack{ get { 
            
            return pageStackMatrix[pageStackMatrixIndex];
        }
    }

    public static int CurrentNavigationStackIndex
    {
        get { return Navigation.pageStackMatrixIndex;}
    }

    public static List<Page> CurrentNavigationStack
    {
        get { return Navigation.pageStackMatrix[Navigation.pageStackMatrixIndex];}
    }
    /// <summary>
    /// Should be called once only.
    /// </summary>
    /// <param name="numberOfStacks"></param>
    /// 
    public static void initializeNavigationStack(int numberOfStacks)
    {
        // Replacing the array drops any earlier stacks without destroying their pages.
        Navigation.pageStackMatrix = new List<Page>[numberOfStacks];

        for (int index = 0; index < Navigation.pageStackMatrix.Length; index++)
        {
            Navigation.pageStackMatrix[index] = new List<Page>();
        }
    }

    /// <summary>
    /// Destroy the existing pages and initialize the stack for a fresh navigation.
    /// </summary>
    /// <param name="stackIndex"></param>
    /// <param name="page"></param>
    public static void initializeStack(int stackIndex, Page page)
    {
        // Object.Destroy takes effect at the end of the frame, so the list can still be read while
        // this loop runs.
        for (int i = 0; i < Navigation.pageStackMatrix[stackIndex].Count; i++)
        {
            UnityEngine.Object.Destroy(Navigation.pageStackMatrix[stackIndex][i].gameObject);
        }

        Navigation.pageStackMatrix[stackIndex] = new List<Page>();

        Navigation.pageStackMatrix[stackIndex].Add(page);

        // The new page is parented to the orthographic camera, hidden, and parked one screen width
        // to the left (x = -10 for a width of 10), so it stays off screen until a navigation moves
        // it to x = 0.
        page.transform.parent = BaseConfiguration.Script.orthographicCamera.transform;
        
        page.deactivateAll();
        
        Vector3 localPosition = page.transform.localPosition;

        localPosition.x = -page.ActualDimentions.x;

        page.transform.localPosition = localPosition;
    }


    public static void navigateBackwardToPageIndex(int pageIndex, bool animate = true)
    {
        // navigateBackward returns without popping when previousPage is null, a single page
        // remains or a page state is restored, so the loop stops once no further pop is possible.
        while(true){
            // The loop pops until the stack holds pageIndex pages, and only the last pop is
            // animated. For example, with Count 5 and pageIndex 2 it pops at Count 5 and 4 without
            // animation, pops at Count 3 with animation, then stops at Count 2.
            if (Navigation.CurrentNavigationStack.Count > pageIndex
                && Navigation.CurrentNavigationStack.Count > 1
                && Navigation.previousPage != null)
            {
                try
                {
                    bool real_animate = 
                        (Navigation.CurrentNavigationStack.Count != pageIndex + 1)
                         ?false:animate;
                    // Exceptions from navigateBackward are swallowed, and the loop checks its
                    // conditions again.
                    Navigation.navigateBackward(
                                                Navigation.Effect.Default,
                                                true, 
                                                real_animate);
                    
                }catch (Exception) {}
            }else
                break;
        }
    }

	/// <summary>
	/// Switches to another navigation stack, or clears the current one when it is selected again.
	/// </summary>
	/// <param name="newStackIndex">New stack index.</param>
	public static void navigateToStack(int newStackIndex)
	{
		Page left = null;
		Page right = null;
		
		// Selecting the active stack again destroys every page except the bottom one and recenters
		// that page. These branches set world positions, while the other methods set local
		// positions.
		if (newStackIndex == Navigation.pageStackMatrixIndex)
        {
            //this is a clear stack.
            left = Navigation.CurrentNavigationStack[0];
            left.transform.position = new Vector3(0, getPageOffset(left), 1000);
            right = null;

            // The pages are gathered first so the stack is not changed while foreach enumerates
            // it, which would throw InvalidOperationException.
            List<Page> pagesToRemove = new List<Page>();

            foreach (Page p in Navigation.CurrentNavigationStack)
            {
                if (!p.Equals(left))
                    pagesToRemove.Add(p);
            }

            for (int index = 0; index < pagesToRemove.Count; index++)
            {
                if (!pagesToRemove[index].Equals(left))
                {
                    Navigation.CurrentNavigationStack.Remove(pagesToRemove[index]);
                    UnityEngine.Object.Destroy(pagesToRemove[index].gameObject);
                }
            }
        }
        else if (newStackIndex > Navigation.pageStackMatrixIndex)
        {
            //move top of stack to screen center
            left = getCurrentPageFromStack(newStackIndex);
            left.transform.position = new Vector3(0, getPageOffset(left), 1000);
            //hide current stack
            left = getCurrentPageFromStack(Navigation.pageStackMatrixIndex);
            // right is the old stack's top page; it moves one screen width to the left here, and
            // to the right in the branch below, which handles a lower stack index.
            right = left;
            right.transform.position = new Vector3(-right.ActualDimentions.x, getPageOffset(right), 1000);
		}
		else
		{
            //move top of stack to screen center
            left = getCurrentPageFromStack(newStackIndex);
            left.transform.position = new Vector3(0, getPageOffset(left), 1000);
            //hide current stack
            left = getCurrentPageFromStack(Navigation.pageStackMatrixIndex);
            right = left;
            right.transform.position = new Vector3(right.ActualDimentions.x, getPageOffset(right), 1000);
        }

		// Current and previous page are recomputed for the new stack; the new previous page and
		// the old top page (right) are hidden, so only the new top page stays active.
		Navigation.pageStackMatrixIndex = newStackIndex;
		Navigation.currentPage  =  Navigation.getCurrentPageFromStack(Navigation.pageStackMatrixIndex);
        Navigation.previousPage = Navigation.getPreviousPageFromStack(Navigation.pageStackMatrixIndex);
        
        if (Navigation.currentPage != null)
            Navigation.currentPage.activateAll();
        
        if (Navigation.previousPage != null)
            Navigation.previousPage.deactivateAll();
        
        if (right != null)
            right.deactivateAll();

        // navigatedToPage is called on the page now shown on top of the active stack.
        Navigation.currentPage.navigatedToPage();
    }

    /// <summary>
    /// Gets the current page from the stack, unsafe, throws null pointer exception if this is called without making
    /// sure that "CurrentStack didnt get empty.
    /// </summary>
    /// <returns>The current page from stack.</returns>
    /// <param name="stackIndex">Stack index.</param>
    private static Page getCurrentPageFromStack(int stackIndex)
    {
        // An empty stack makes the index -1, and the List indexer throws
        // ArgumentOutOfRangeException.
        return Navigation.pageStackMatrix[stackIndex][Navigation.pageStackMatrix[stackIndex].Count - 1];
    }

    private static Page getPreviousPageFromStack(int stackIndex)
    {
        // Returns null when the stack holds fewer than two pages.
        if (Navigation.pageStackMatrix[stackIndex].Count - 2 < 0)
            return null;

        return Navigation.pageStackMatrix[stackIndex][Navigation.pageStackMatrix[stackIndex].Count - 2]; 
    }

    
	#region Navigate forward
	
	public static void navigateForwardTo(Page newPage, Effect effect = Effect.Default)
	{
		// The page is pushed before the effect runs. On an empty stack previousPage becomes null,
		// and only the incoming page moves.
		NavigationInProcess = true;
        Navigation.previousPage = Navigation.currentPage;
		Navigation.currentPage = newPage;
		
		Navigation.pageStack.Add(Navigation.currentPage);
		
		switch(effect)
		{
            case Effect.Default:
            case Effect.HorizontalSlide:
				Navigation.nextCarrousell( Navigation.previousPage, Navigation.currentPage);
                break;
            case Effect.None:
                Navigation.navigateForwardEffectNone(Navigation.previousPage, Navigation.currentPage);
                break;
		}
	}
	
	#endregion
	
	public static bool CanNavigateBack    
    {
        get
        {
            // True when the current page can step back through its own states, a previous page
            // exists, or the active stack holds more than one page.
            if (currentPage.hasStates()
                ||Navigation.previousPage != null ||
                    Navigation.pageStack.Count > 1)
                
                return true;
            else
                return false;
        }
    }

	#region Navigate backward
	
	public static void navigateBackward(Effect effect = Effect.Default, bool destroy= true, bool animate = true)
	{
        // A page that restores an earlier internal state uses up the back action, and nothing is
        // popped.
        if (currentPage.restorePrevState())
            return;

		// With no previous page, or only one page on the stack, there is nothing to return to.
		if (Navigation.previousPage == null || Navigation.pageStack.Count == 1 )
            return;

		NavigationInProcess = true;

		// The returning page is activated before it moves so that it is visible during the slide.
		if ( Navigation.previousPage != null )
            Navigation.previousPage.activateAll();
		
		if ( Navigation.pageStack.Count - 1 >= 0)
			Navigation.pageStack.RemoveAt(Navigation.pageStack.Count - 1);

        // The page is already popped at this point, and the effect gets the outgoing and returning
        // pages as arguments. With animate false the instant path runs, whatever the effect is.
        if (animate)
        {
            switch (effect)
            {
                case Effect.Default:
                case Effect.HorizontalSlide:
                    Navigation.prevCarrousell(Navigation.currentPage, Navigation.previousPage, destroy);
                    break;
                case Effect.None:
                    Navigation.navigateBackwardEffectNone(Navigation.currentPage, Navigation.previousPage, destroy);
                    break;
            }
        }
        else
        {
            Navigation.navigateBackwardEffectNone(Navigation.currentPage, Navigation.previousPage, destroy);
        }
		
		// The cached pages are rebuilt from the stack after the pop. For example, a stack of 3
		// becomes 2, currentPage becomes entry 1 and previousPage entry 0.
		if (Navigation.pageStack.Count - 1 >= 0)
		{
			Navigation.currentPage = Navigation.pageStack[Navigation.pageStack.Count - 1];
		}
		else
		{
			Navigation.currentPage = null;
		}
		
		if(Navigation.pageStack.Count - 2 >= 0)
		{
			Navigation.previousPage = Navigation.pageStack[Navigation.pageStack.Count - 2];
		}
		else
		{
			Navigation.previousPage = null;
		}
	}
	
	#endregion
	#region Effect animations
	
	#region Effect none
	/// <summary>
	/// The parameters shadow the static fields: previousPage is the page being left and currentPage
	/// is the page being shown. Both are placed at the center, the left page is hidden, and
	/// navigatedToPage on the new page clears NavigationInProcess.
	/// </summary>
	private static void navigateForwardEffectNone( Page previousPage, Page currentPage)
	{
		if( previousPage != null)
		{
			Vector3 previousPageTransform = previousPage.transform.localPosition;
			
			previousPageTransform.x = 0;
            previousPageTransform.y = getPageOffset(previousPage);
			
			previousPage.transform.localPosition = previousPageTransform;

            previousPage.deactivateAll();

            previousPage.navigatedFromPage();
		}
		
		if(currentPage != null)
		{
			Vector3 currentPagePosition = currentPage.gameObject.transform.localPosition;
			currentPagePosition.y = getPageOffset(currentPage);
			currentPagePosition.x = 0;
			
			currentPage.gameObject.transform.localPosition = currentPagePosition;

            currentPage.activateAll();

			currentPage.navigatedToPage();
		}
	}
	
	/// <summary>
	/// Here previousPage is the page being removed and currentPage is the page returned to.
	/// navigatedBackFromPage runs at once, so with destroy true the removed page is destroyed right
	/// away rather than after a slide.
	/// </summary>
	private static void navigateBackwardEffectNone(Page previousPage, Page currentPage, bool destroy)
	{
		if(previousPage != null)
		{
			Vector3 previousPageTransform = previousPage.transform.localPosition;
			
			previousPageTransform.x = 0;
            previousPageTransform.y = getPageOffset(previousPage);
			
			previousPage.transform.localPosition = previousPageTransform;

            previousPage.navigatedBackFromPage(destroy);
		}
		
		if(currentPage != null)
		{
			Vector3 currentPagePosition = currentPage.transform.localPosition;
			
			currentPagePosition.x = 0;
            currentPagePosition.y = getPageOffset(currentPage);
			
			currentPage.transform.localPosition = currentPagePosition;

			currentPage.navigatedBackToPage();
		}

        // Also cleared here, after both callbacks, since no tween runs on this path.
        Navigation.NavigationInProcess = false;
	}
	#endregion
	#region Carrousell
	
	/// <summary>
	/// In the forward slide the outgoing page moves from x = 0 to minus one screen width while the
	/// incoming page enters from plus one width, both over navigationTime seconds.
	/// </summary>
	private static void nextCarrousell( Page centerToLeft, Page leftToCenter)
	{
        if (centerToLeft != null)
        {
			Vector3 centerToLeftPosition = centerToLeft.transform.localPosition;
			
			centerToLeftPosition.x = 0;
            centerToLeftPosition.y = getPageOffset(centerToLeft);

            centerToLeft.transform.localPosition = centerToLeftPosition;

            // When the tween starts, iTween calls setParticles on the outgoing page; when it
            // completes, iTween calls navigatedFromPage, which deactivates that page. activateAll
            // below keeps the page visible while it slides.
            iTween.MoveTo(centerToLeft.gameObject, iTween.Hash(
                "x" , -centerToLeft.ActualDimentions.x,
                "y", getPageOffset(centerToLeft),
                "islocal" , true,
                "time" ,  Navigation.navigationTime ,
                "onstart" , "setParticles",
                "oncomplete" , navigatedFromPageCallback,
				"easetype" ,  navigationOutEaseType
				));

            centerToLeft.activateAll();
        }

        if (leftToCenter != null)
        {
			Vector3 leftToCenterPosition = leftToCenter.gameObject.transform.localPosition;
			leftToCenterPosition.y = getPageOffset(leftToCenter);
			leftToCenterPosition.x = 0;

			leftToCenter.gameObject.transform.localPosition = leftToCenterPosition;

            // MoveFrom treats x as the starting point and animates back to the position just set,
            // so with a width of 10 the page goes from x = 10 to 0; navigatedToPage then clears
            // NavigationInProcess.
            iTween.MoveFrom(leftToCenter.gameObject, iTween.Hash(
                "x", leftToCenter.ActualDimentions.x,
                "y", getPageOffset(leftToCenter),
                "islocal" , true,
                "time" , Navigation.navigationTime,
                "oncomplete" , navigatedToPageCallback,
				"easetype" ,  navigationInEaseType
				));

            leftToCenter.activateAll();
        }
	}
	
	/// <summary>
	/// The backward slide mirrors nextCarrousell: the removed page moves right to plus one width,
	/// and the returning page enters from minus one width.
	/// </summary>
	private static void prevCarrousell( Page centerToRightPage, Page leftToCenterPage, bool destroy)
	{

        if (centerToRightPage != null)
        {
			Vector3 centerToRightPosition = centerToRightPage.transform.localPosition;
			centerToRightPosition.x = 0;
            centerToRightPosition.y = getPageOffset(centerToRightPage);
			centerToRightPage.transform.localPosition = centerToRightPosition;

            // oncompleteparams passes destroy to navigatedBackFromPage, so the removed page is
            // destroyed only after its slide ends.
            iTween.MoveTo(centerToRightPage.gameObject, iTween.Hash(
                "x" , centerToRightPage.ActualDimentions.x,
                "y" , getPageOffset(centerToRightPage),
                "islocal" , true ,
                "time" , Navigation.navigationTime ,
                "oncomplete" , navigatedBackFromPageCallback ,
                "oncompleteparams" , destroy,
				"easetype" ,  navigationOutEaseType
				));
        }

        if (leftToCenterPage != null)
        {
            Vector3 leftToCenterPosition = leftToCenterPage.gameObject.transform.localPosition;
            leftToCenterPosition.x = 0;
            leftToCenterPosition.y = getPageOffset(leftToCenterPage);

            leftToCenterPage.gameObject.transform.localPosition = leftToCenterPosition;

            // With a width of 10 the returning page goes from x = -10 to 0, and then
            // navigatedBackToPage clears NavigationInProcess.
            iTween.MoveFrom(leftToCenterPage.gameObject, iTween.Hash(
                "x" ,- leftToCenterPage.ActualDimentions.x,
                "y" , getPageOffset(leftToCenterPage),
                "islocal" , true,
                "time" , Navigation.navigationTime,
                "oncomplete" , navigatedBackToPageCallback,
				"easetype" ,  navigationInEaseType
				));
        }
	}
	#endregion
	#endregion
}
