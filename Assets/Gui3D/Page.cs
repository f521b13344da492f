using System;
using UnityEngine;
using Gui3D.Controls;

public class Page : MyGameObject {
    
    public void OnDestroy() {
        // Runs for every destroyed page, so each removal forces a full collection and an unload of
        // unused assets.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
	
	#region Navigation callbacks 
	//^ in the case this page is our current page 
	public virtual void navigatedToPage()
    {
        Navigation.NavigationInProcess = false;
        this.transform.localScale = Vector3.one;
        // Particles are only destroyed when a previous page exists; the first page keeps them.
        if (Navigation.PreviousPage != null)
        {
            GameObject.Destroy(Navigation.particles);
        }
        
    }
	//^ this page is shown again, because we navigated back to it.
	public virtual void navigatedBackToPage()
    {
        Navigation.NavigationInProcess = false;
        this.transform.localScale = Vector3.one;
    }
	//^ this page is about to be hidden, because we navigated to another page.
	public virtual void navigatedFromPage()
    {
        this.transform.localScale = Vector3.one;

        this.deactivateAll();
    }
	//^ this page is about to be destroyed by the navigation template 
	public virtual void navigatedBackFromPage(bool destroy)
    {
        if (destroy)
            GameObject.Destroy(this.gameObject);
    }
	#endregion

    //this method is called at the 'awake' phase of a MyGameObject class, it's not recommended to place code here unless you call base.init()
    protected virtual void init(string pageName = "Page") 
    {
		gameObject.name = pageName;
		
		gameObject.transform.parent =  BaseConfiguration.Script.orthographicCamera.transform;
		// Z of 1000 matches the depth that navigateToStack uses for visible pages.
		gameObject.transform.localPosition = new Vector3(0,0,1000); // it shouuld be odd z to be at the center.
		gameObject.transform.localRotation = Quaternion.identity;
		
		iTween.Init(gameObject);
    }
	
	public override void AwakeContent()
    {
        init();
    }
	
    /// <summary>
    /// Every page reports the full screen size in world units, which is the distance every slide
    /// uses.
    /// </summary>
    public override Vector3 ActualDimentions { get {
            return Helpers.getScreenWorldDimentions(BaseConfiguration.Script.orthographicCamera); 
        } 
    }

    /// <summary>
    /// Sent by iTween as the onstart message of the forward slide; empty unless a subclass
    /// overrides it.
    /// </summary>
    public virtual void setParticles() { }

    //this only shows this page, since this page is a child from a child of the scene, all the children are going to be shown, so that we dont need to worry to that.
    public override void activateAll ()
    {
        base.activateAll();
    }

	
    //this only hide this page, since this page is a child from a child of the scene, all the children are going to be hidden, so that we dont need to worry to that.
    public override void deactivateAll()
    {
        base.deactivateAll();
    }

}
