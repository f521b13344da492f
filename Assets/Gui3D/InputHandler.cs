/*
 * Turns mouse presses, releases and TouchKit gestures into calls on scene components. A press or
 * tap raycasts the screen point through the orthographic camera, adds hits from the top
 * orthographic camera when useTopOrthCamera is set, and uses the perspective camera only if those
 * found nothing. The press builds mouseDownMyGameObjects, and releases and taps are delivered to
 * that same list, so handleMouseDown must run before handleMouseUp. FixedUpdate samples the
 * pointer into static fields that other code reads for position, per-step speed and last
 * direction, while swipes and pinches become events or broadcasts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Gui3D.Controls;
using System.Diagnostics;

public class InputHandler : MonoBehaviour {

	public delegate void MouseUpHandler (Vector3 mouseUpPosition);
	public event MouseUpHandler OnMouseUp;
	public delegate void MouseDownHandler (Vector3 mouseDownPosition);
	public event MouseDownHandler OnMouseDown;
	public delegate void SwipeLeftHandler ();
	public event SwipeLeftHandler OnSwipeLeft;
	public delegate void SwipeRightHandler ();
	public event SwipeRightHandler OnSwipeRight;

	/// <summary>
	/// Looked up on every access with GetComponent on the orthographic camera, so
	/// BaseConfiguration.Script and that camera must exist and carry this component.
	/// </summary>
	public static InputHandler Script {
		get {
			return BaseConfiguration.Script.orthographicCamera.GetComponent<InputHandler> ();
		}
	}
	
	/// <summary>
	/// Reset to false on each press and latched true by Update once the pointer moves far enough
	/// from the press point. Because it stays true until the next press, a drag that comes back to
	/// its start still blocks the editor tap.
	/// </summary>
	private bool mouseDraggedSignificatively = false;
	
	/// <summary>
	/// Filled by handleMouseDown and null until the first press. Release handlers and the tap
	/// recognizer call OnMouseUpHandler and OnTap on this list, so it is the pressed objects that
	/// get the release and the tap.
	/// </summary>
	private List<MyGameObject> mouseDownMyGameObjects;
	/// <summary>
	/// Rebuilt on each release or tap from raycasts at the release point.
	/// </summary>
	private List<MyGameObject> mouseUpMyGameObjects;
	
	private Vector3 mouseDownPosition;
	private Vector3 mouseUpPosition;
	
	public bool useTopOrthCamera;

	/// <summary>
	/// Created by handleMouseDown and stopped by handleMouseUp, so at least one press must happen
	/// before InputGestureDuration is read or handleMouseUp runs.
	/// </summary>
	private static Stopwatch mouseEventWatch = null;
	/// <summary>
	/// Written by every raycast helper, null included, so it holds the result of the latest
	/// raycast, whichever camera made it.
	/// </summary>
	public static GameObject lastRaycastedGameObject = null;

	public static Vector3 MainInputPosition {
		get {
			return _mainInputPosition;
		}
	}

	/// <summary>
	/// Reports milliseconds, for example 350 for a press held 0.35 s. While held the value keeps
	/// growing; after release it stays at the press length because the watch is stopped.
	/// </summary>
	public static float InputGestureDuration {
		get {
			return (float)mouseEventWatch.ElapsedMilliseconds;
		}
	}

	/// <summary>
	/// These three values are read only once, in Awake, so changing them later does not affect the
	/// swipe recognizer.
	/// </summary>
	[SerializeField]
	float timeToSwipe = 0.5f;

	[SerializeField]
	float minimumSwipeDistance = 2;

	[SerializeField]
	float allowedSwipeVariance = 1.5f;

	/// <summary>
	/// Static, so every InputHandler shares these values, and FixedUpdate keeps overwriting them.
	/// </summary>
	private static Vector3 _mainInputPosition = Vector3.zero;
	private static Vector3 _currentInputPixelPosition = Vector3.zero;
	private static Vector3 _prevInputPixelPosition = Vector3.zero;
	private static Vector3 _inputPixelSpeed = Vector3.zero;
	private static Vector3 _lastInputSpeedDirection = Vector3.zero;

	void Awake() {
		// Swipe
		var swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, minimumSwipeDistance, allowedSwipeVariance);
		swipeRecognizer.timeToSwipe = this.timeToSwipe;
		// The && operators bind tighter than ||. A left swipe is raised when there is no
		// Scrollable child, when the scrollable is not horizontal, or when it is horizontal but
		// not scrolling horizontally at that moment. An active horizontal scroll therefore
		// consumes the swipe.
		swipeRecognizer.gestureRecognizedEvent += (r) => 
		{
			if (r.completedSwipeDirection == TKSwipeDirection.Left && this.OnSwipeLeft != null)
			{
				var scrollable = gameObject.GetComponentInChildren<Scrollable>();
				if (scrollable == null || scrollable.ScrollingDirectionProperty == Scrollable.ScrollingDirection.Horizontal && !scrollable.isScrollingHorizontally ||
					scrollable.ScrollingDirectionProperty != Scrollable.ScrollingDirection.Horizontal)
					this.OnSwipeLeft();
			}
			if (r.completedSwipeDirection == TKSwipeDirection.Right && this.OnSwipeRight != null)
			{
				var scrollable = gameObject.GetComponentInChildren<Scrollable>();
				if (scrollable == null || scrollable.ScrollingDirectionProperty == Scrollable.ScrollingDirection.Horizontal && !scrollable.isScrollingHorizontally ||
					scrollable.ScrollingDirectionProperty != Scrollable.ScrollingDirection.Horizontal)
					this.OnSwipeRight();
			}
		};
		
		var pinchRecognizer = new TKPinchRecognizer();
		pinchRecognizer.gestureCompleteEvent += ( r ) =>
		{
			// Every active MyGameObject under the orthographic camera gets the pinch delta,
			// whatever the pointer is over.
			foreach (var gao in BaseConfiguration.Script.orthographicCamera.transform.GetComponentsInChildren<MyGameObject>())
			{
				if (gao != null && gao.gameObject.activeSelf)
					gao.OnPinchHandler(r.deltaScale);
			}
		};
		TouchKit.addGestureRecognizer(pinchRecognizer);
		
		var tapRecognizer = new TKTapRecognizer();
		tapRecognizer.gestureRecognizedEvent += ( r ) =>
		{
			// mouse up
			this.mouseUpPosition = (Vector3)r.startTouchLocation ();
			this.mouseUpMyGameObjects = MouseUpOrth (this.mouseUpPosition);
			if (this.useTopOrthCamera)
			{
				var gameObjects = MouseUpTopOrth (this.mouseUpPosition);
				this.mouseUpMyGameObjects.AddRange (gameObjects);
			}
			if (this.mouseUpMyGameObjects.Count == 0)
				this.mouseUpMyGameObjects = MouseUpPers (this.mouseUpPosition);
			if (!Navigation.NavigationInProcess)
			{
				foreach (var gao in this.mouseDownMyGameObjects)
				{
					if (gao != null && gao.gameObject.activeSelf)
						gao.OnTap ();
				}
			}
		};
		TouchKit.addGestureRecognizer(tapRecognizer);
		
		TouchKit.addGestureRecognizer(swipeRecognizer);
	}

	// see http://docs.unity3d.com/Documentation/ScriptReference/Input-mousePosition.html
	// Problem with native input data (mouse position) fluctuating up and down between frame updates.
	// http://answers.unity3d.com/questions/551595/mouse-position-getting-changed-in-unity-game-runni.html
	void FixedUpdate ()
	{
		// Sampled per physics step, so the speed is the pixel delta between steps. If the pointer
		// moves from (100,200) to (110,200), the speed is (10,0,0). The direction is taken from
		// the previous speed before the new one is computed, so it lags one step and keeps the
		// last non-zero direction after the pointer stops.
		_mainInputPosition = Input.mousePosition;
		_currentInputPixelPosition = _mainInputPosition;
		if (_inputPixelSpeed != Vector3.zero)
			_lastInputSpeedDirection = _inputPixelSpeed.normalized;
		_inputPixelSpeed = _currentInputPixelPosition - _prevInputPixelPosition;
		_prevInputPixelPosition = _currentInputPixelPosition;
	}

	/// <summary>
	/// A measure of how fast the cursor/finger is moving across the screen
	/// </summary>
	/// <value>The speed of the input pixel.</value>
	public static Vector3 InputPixelSpeed {
		get {
			return _inputPixelSpeed;
		}
	}
	
	/// <summary>
	/// Gets the last input pixel speed direction.
	/// </summary>
	/// <value>The last input pixel speed direction.</value>
	public static Vector3 LastInputPixelSpeedDirection {
		get {
			return _lastInputSpeedDirection;
		}
	}

	void Update() {
		// Gestures are handled first. On a press frame, handleMouseDown resets the drag flag and
		// the press point before the distance check below uses them.
		handleMouseGestures();
		
		// Determine Mouse Up and Mouse Down flag
		this.mouseDraggedSignificatively = this.mouseDraggedSignificatively /*if false, then check if the drag distance is enough to determine a significant drag*/ ||
			Helpers.mouseDistanceRepresentative (InputHandler.MainInputPosition, this.mouseDownPosition);
	}
	
	/// <summary>
	/// Handles the mouse gestures.
	/// </summary>
	private void handleMouseGestures()
	{
		// 1. Mouse down
		if (Input.GetMouseButtonDown(0))
		{
			// Down is checked before up, so if both happen in one frame the press list exists
			// before the release uses it.
			this.handleMouseDown (Input.mousePosition);
		}
		
		// 2. Mouse up
		if (Input.GetMouseButtonUp(0))
		{
			this.handleMouseUp (Input.mousePosition);
		}
	}

	/// <summary>
	/// Handles the mouse down.
	/// </summary>
	/// <param name="screenPos">Screen position.</param>
	public void handleMouseDown (Vector3 screenPos)
	{
		// Starts a new watch on every press and replaces the previous one.
		mouseEventWatch = Stopwatch.StartNew ();
		
		this.mouseDraggedSignificatively = false;
		
		this.mouseDownPosition = screenPos;
		if (this.OnMouseDown != null)
			this.OnMouseDown (this.mouseDownPosition);
		// mouse down
		this.mouseDownMyGameObjects = MouseDownOrth (this.mouseDownPosition);
		if (this.useTopOrthCamera)
		{
			var gameObjects = MouseDownTopOrth (this.mouseDownPosition);
			this.mouseDownMyGameObjects.AddRange (gameObjects);
		}
		if (this.mouseDownMyGameObjects.Count == 0)
			this.mouseDownMyGameObjects = MouseDownPers (this.mouseDownPosition);
		// The list can hold null, for example a missing parent scrollable from MouseDownOrth, and
		// objects deactivated since the raycast; both are skipped.
		foreach (var gao in this.mouseDownMyGameObjects)
		{
			if (gao != null && gao.gameObject.activeSelf)
				gao.OnMouseDownHandler (this.mouseDownPosition);
		}
	}

	/// <summary>
	/// Handles the mouse up.
	/// </summary>
	/// <param name="screenPos">Screen position.</param>
	public void handleMouseUp (Vector3 screenPos)
	{
		mouseEventWatch.Stop ();
		
		this.mouseUpPosition = screenPos;
		if (this.OnMouseUp != null)
			this.OnMouseUp (this.mouseUpPosition);

		// Only in the editor does a release also detect taps. A tap fires when navigation is idle,
		// the release is not representatively far from the press and no significant drag happened.
		// Elsewhere taps come only from the TKTapRecognizer. In both branches OnMouseUpHandler
		// receives the press position, not the release position.
		if (Application.isEditor)
		{
			// mouse up
			this.mouseUpMyGameObjects = MouseUpOrth (this.mouseUpPosition);
			if (this.useTopOrthCamera)
			{
				var gameObjects = MouseUpTopOrth (this.mouseUpPosition);
				this.mouseUpMyGameObjects.AddRange (gameObjects);
			}
			if (this.mouseUpMyGameObjects.Count == 0)
				this.mouseUpMyGameObjects = MouseUpPers (this.mouseUpPosition);
			
			foreach (var gao in this.mouseDownMyGameObjects)
			{
				if (gao != null && gao.gameObject.activeSelf)
					gao.OnMouseUpHandler (this.mouseDownPosition);
			}
			
			if (!Navigation.NavigationInProcess &&
			    !Helpers.mouseDistanceRepresentative (this.mouseUpPosition, this.mouseDownPosition) &&
			    !this.mouseDraggedSignificatively)
			{
				foreach (var gao in this.mouseDownMyGameObjects)
				{
					if (gao != null && gao.gameObject.activeSelf)
						gao.OnTap ();
				}
			}
		}
		else
		{
			foreach (var gao in this.mouseDownMyGameObjects)
			{
				if (gao != null && gao.gameObject.activeSelf)
					gao.OnMouseUpHandler(this.mouseDownPosition);
			}
		}
	}

	/// <summary>
	/// Gets the raycasted game object.
	/// </summary>
	/// <returns>The raycasted game object.</returns>
	/// <param name="origin">Origin.</param>
	/// <param name="cam">The orthographic camera only.</param>
	/// <param name="mask">Mask.</param>
	public static GameObject getRaycastedGameObject (Vector3 origin, Camera cam, int mask)
	{
		// Converts the screen point to a world point with cam and builds the first ray with
		// Helpers.getRaycastFromWorldPoint. Returns null once a cast hits nothing within the mask.
		Vector3 screen_pos = cam.ScreenToWorldPoint(origin);
		Ray ray = Helpers.getRaycastFromWorldPoint (origin, screen_pos, cam);
		
		int recursion = 0;
		string previousLayerName = null;
		RaycastHit hit;
		// The debug ray is red for the top orthographic camera, green for the perspective camera
		// and white otherwise, and lasts 1.1 s.
		if (cam == BaseConfiguration.Script.TopOrthographicCamera)
			UnityEngine.Debug.DrawRay(ray.origin, 1000 * ray.direction, Color.red, 1.1f, true);
		else if (cam == BaseConfiguration.Script.perspectiveCamera)
			UnityEngine.Debug.DrawRay(ray.origin, 1000 * ray.direction, Color.green, 1.1f, true);
		else
			UnityEngine.Debug.DrawRay(ray.origin, 1000 * ray.direction, Color.white, 1.1f, true);
		// Hitting an object whose name contains "window" on a layer containing "scroll"
		// (case-insensitive) records that layer and casts again. Further hits on the recorded
		// layer also cast again, and the first hit on another layer is returned. For example: a
		// window on Scroll3, then a child on Scroll3, then an object on Default returns the
		// Default object.
		while (Physics.Raycast(ray, out hit,Mathf.Infinity,mask))
		{
			// handle scrollables 8to15) layer hitting
			// http://answers.unity3d.com/questions/734006/how-do-i-cast-a-ray-beyond-a-specific-gameobject.html
			GameObject go = hit.collider.gameObject;
			string goLayerName = LayerMask.LayerToName(go.layer);
			// First cast a ray to get the scrollables layers
			if (go.name.ToLowerInvariant().Contains("window") && goLayerName.ToLowerInvariant().Contains("scroll"))
				previousLayerName = goLayerName;
			else if (previousLayerName == null || !previousLayerName.Equals (goLayerName))
			{
				return hit.collider.gameObject;
			}

			// The next ray keeps the original world x and y but takes the depth of the object just
			// hit.
			Vector3 nextNearMousePos = hit.collider.gameObject.transform.position;
			nextNearMousePos.x = screen_pos.x;
			nextNearMousePos.y = screen_pos.y;
			ray = Helpers.getRaycastFromWorldPoint (origin, nextNearMousePos, cam);
			
			recursion++;
		}
		return null;
	}

	/// <summary>
	/// Raycasts the interception of the first gameobject
	/// </summary>
	/// <returns>The pers.</returns>
	/// <param name="origin">Origin.</param>
	private List<MyGameObject> MouseDownTopOrth (Vector3 origin)
	{
		List<MyGameObject> gameObjects = new List<MyGameObject> ();

		// The top orthographic camera contributes at most one MyGameObject, with no scroll or drag
		// handling.
		GameObject go = getRaycastedTopOrthographicGameObject (origin);
		if (go != null)
		{
			MyGameObject mgo = Helpers.FindScriptRecursively(go);
			if (mgo != null)
			{
				gameObjects.Add (mgo);
			}
		}

		return gameObjects;
	}

	/// <summary>
	/// Raycasts the interception of the first orthographic GameObjects
	/// </summary>
	/// <returns>The orth.</returns>
	/// <param name="origin">Origin.</param>
	private List<MyGameObject> MouseDownOrth (Vector3 origin)
	{
		List<MyGameObject> gameObjects = new List<MyGameObject> ();

		GameObject go = getRaycastedGameObject (origin, true);
		if (go != null)
		{
			MyGameObject mgo = Helpers.FindScriptRecursively(go);
			if (mgo != null)
			{
				gameObjects.Add (mgo);
			}
			// When the hit belongs to a Slider, no Scrollable or Draggable is added, so the slider
			// alone handles the drag. Otherwise a scrollable wins over a draggable.
			if (Helpers.FindScriptRecursively<Gui3D.Controls.Slider>(go) == null)
			{
				Scrollable s = Helpers.FindScrollableScriptRecursively(go);
				if (s != null)
				{
					gameObjects.Add (s);
					// Also adds the scrollable found from the scrollable's parent, so a nested
					// scroller and its container both get the press. This requires the scrollable
					// to have a parent, and the result may be null.
					Scrollable ps = Helpers.FindScrollableScriptRecursively(s.transform.parent.gameObject);
					gameObjects.Add (ps);
				}
				else
				{
					Draggable d = Helpers.FindDraggableScriptRecursively(go);
					if (d != null)
					{
						gameObjects.Add (d);
					}
				}
			}
		}

		return gameObjects;
	}

	/// <summary>
	/// Raycasts the interception of the first gameobjects projected from a perspective camera
	/// </summary>
	/// <returns>The pers.</returns>
	/// <param name="origin">Origin.</param>
	private List<MyGameObject> MouseDownPers (Vector3 origin)
	{
		List<MyGameObject> gameObjects = new List<MyGameObject> ();

		GameObject go = getRaycastedGameObject (origin, false);
		if (go != null)
		{
			// Carousel components are added before the generic MyGameObject, so they receive
			// handler calls first.
			Carousel c = Helpers.FindCarouselScriptRecursively (go);
			if (c != null)
			{
				gameObjects.Add (c);
			}
			NovedadesCarousel nc = Helpers.FindNovedadesCarouselScriptRecursively (go);
			if (nc != null)
			{
				gameObjects.Add (nc);
			}
			/* CarouselNovedadesELREVAN */
			CarouselNovedadesELREVAN cna = Helpers.FindCarouselNovedadesELREVANScriptRecursively (go);
			if (cna != null)
			{
				gameObjects.Add (cna);
			}
			MyGameObject mgo = Helpers.FindScriptRecursively(go);
			if (mgo != null)
			{
				gameObjects.Add (mgo);
			}
		}

		return gameObjects;
	}

	/// <summary>
	/// Raycasts the interception of the first gameobject
	/// </summary>
	/// <returns>The pers.</returns>
	/// <param name="origin">Origin.</param>
	private List<MyGameObject> MouseUpTopOrth (Vector3 origin)
	{
		List<MyGameObject> gameObjects = new List<MyGameObject> ();
		
		GameObject go = getRaycastedTopOrthographicGameObject (origin);
		if (go != null)
		{
			MyGameObject mgo = Helpers.FindScriptRecursively(go);
			if (mgo != null)
			{
				gameObjects.Add (mgo);
			}
		}
		
		return gameObjects;
	}
	
	/// <summary>
	/// Raycasts the interception of the first orthographic GameObjects
	/// </summary>
	/// <returns>The orth.</returns>
	/// <param name="origin">Origin.</param>
	private List<MyGameObject> MouseUpOrth (Vector3 origin)
	{
		List<MyGameObject> gameObjects = new List<MyGameObject> ();
		
		GameObject go = getRaycastedGameObject (origin, true);

		if (go != null)
		{
			MyGameObject mgo = Helpers.FindScriptRecursively(go);
			if (mgo != null)
			{
				gameObjects.Add (mgo);
			}

			Scrollable s = Helpers.FindScrollableScriptRecursively(go);
			if (s != null)
			{
				// Mouse Up
				gameObjects.Add (s);
				// When the scroller is mid-scroll, the button's MyGameObject is dropped and only
				// the scroller stays in the list.
				if (s.isScrolling && gameObjects.Contains(mgo))
				{
					gameObjects.Remove(mgo); // only triggers button's action scripts non scrollers
				}
			}
			else
			{
				Draggable d = Helpers.FindDraggableScriptRecursively(go);
				if (d != null)
				{
					gameObjects.Add (d);
				}
			}
		}
		
		return gameObjects;
	}
	
	/// <summary>
	/// Raycasts the interception of the first gameobjects projected from a perspective camera
	/// </summary>
	/// <returns>The pers.</returns>
	/// <param name="origin">Origin.</param>
	private List<MyGameObject> MouseUpPers (Vector3 origin)
	{
		List<MyGameObject> gameObjects = new List<MyGameObject> ();
		
		GameObject go = getRaycastedGameObject (origin, false);
		if (go != null)
		{
			Carousel c = Helpers.FindCarouselScriptRecursively (go);
			if (c != null)
			{
				// Mouse Up
				gameObjects.Add (c);
			}
			NovedadesCarousel nc = Helpers.FindNovedadesCarouselScriptRecursively (go);
			if (nc != null)
			{
				// Mouse Up
				gameObjects.Add (nc);
			}
			/* CarouselNovedadesELREVAN */
			CarouselNovedadesELREVAN cna = Helpers.FindCarouselNovedadesELREVANScriptRecursively (go);
			if (cna != null)
			{
				// Mouse Up
				gameObjects.Add (cna);
			}
			MyGameObject mgo = Helpers.FindScriptRecursively(go);
			if (mgo != null)
			{
				gameObjects.Add (mgo);
			}
		}
		
		return gameObjects;
	}

	// Private routines.

	private GameObject getRaycastedGameObject (Vector3 origin, bool orthographic = true)
	{
		if (orthographic)
		{
			// Includes the sixteen Scroll layers so that window hits reach the layer-skipping loop
			// in the static overload.
			int maskOrth =
				1 << LayerMask.NameToLayer ("OrthographicObjects") |
					1 << LayerMask.NameToLayer ("Default") |
					1 << LayerMask.NameToLayer ("Scroll0") |
					1 << LayerMask.NameToLayer ("Scroll1") |
					1 << LayerMask.NameToLayer ("Scroll2") |
					1 << LayerMask.NameToLayer ("Scroll3") |
					1 << LayerMask.NameToLayer ("Scroll4") |
					1 << LayerMask.NameToLayer ("Scroll5") |
					1 << LayerMask.NameToLayer ("Scroll6") |
					1 << LayerMask.NameToLayer ("Scroll7") |
					1 << LayerMask.NameToLayer ("Scroll8") |
					1 << LayerMask.NameToLayer ("Scroll9") |
					1 << LayerMask.NameToLayer ("Scroll10") |
					1 << LayerMask.NameToLayer ("Scroll11") |
					1 << LayerMask.NameToLayer ("Scroll12") |
					1 << LayerMask.NameToLayer ("Scroll13") |
					1 << LayerMask.NameToLayer ("Scroll14") |
					1 << LayerMask.NameToLayer ("Scroll15") |
					1 << LayerMask.NameToLayer ("TopOrthCamera") |
					1 << LayerMask.NameToLayer ("AllOrthCameras");
			GameObject result = getRaycastedGameObject(origin, BaseConfiguration.Script.orthographicCamera, maskOrth);
			lastRaycastedGameObject = result;
			return result;
		}
		else
		{
			// The perspective camera sees only the PerspectiveObjects layer.
			int maskPers =
				1 << LayerMask.NameToLayer ("PerspectiveObjects");

			GameObject result = getRaycastedGameObject (origin, BaseConfiguration.Script.perspectiveCamera, maskPers);
			lastRaycastedGameObject = result;
			return result;
		}
	}

	private GameObject getRaycastedTopOrthographicGameObject (Vector3 origin)
	{
		// Only objects on the TopOrthCamera layer are hit by the top orthographic camera. That
		// layer is also in the orthographic mask.
		int maskTopOrth =
			1 << LayerMask.NameToLayer ("TopOrthCamera");
		
		GameObject result = getRaycastedGameObject (origin, BaseConfiguration.Script.TopOrthographicCamera, maskTopOrth);
		lastRaycastedGameObject = result;
		return result;
	}
}
