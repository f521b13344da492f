/*
 * Serves as the base component for 3D GUI elements. It keeps its own ordered list of child
 * elements, parented under its transform, and lays them out by float anchor and margins. It shows
 * and hides whole subtrees and builds background planes from colours, textures, bytes, resources
 * or downloads. Tap, mouse, pinch and animate-in events are kept in private delegate fields
 * updated by compare-exchange loops, and a tap with no handler goes up to the parent script.
 * saveState pushes one snapshot per call on this object and on every descendant, and
 * restorePrevState pops the same count down the tree, so the two must be paired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Gui3D.Controls;

public class MyGameObject : MonoBehaviour {

    #region Hidden

    /// <summary>
    /// Backing value for Hidden; activateAll reads it so a hidden node keeps its whole subtree
    /// inactive.
    /// </summary>
    private bool _Hidden;

    #endregion
    /// <summary>
    /// Anchor used by correctCenter: each value picks an edge or corner of the parent's
    /// ActualDimentions, and Disabled or any axis not named by the value leaves that axis centred
    /// at 0 before the margin offset.
    /// </summary>
    public enum FloatOption
    {
        Disabled,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
    }

    /// <summary>
    /// Extra space per side, added to the element's size by MarginDimentions and used by
    /// correctCenter to shift the element by half the difference between opposite sides.
    /// </summary>
    public class Margin {
        public float Top;
        public float Bottom;
        public float Left;
        public float Right;

        public Margin(float all) {
            Top = all;
            Bottom = all;
            Left = all;
            Right = all;
        }
    } 

	//NOTE: To add an event 3  things must be added, on the  class, EventHandler or whatever you need and the delegate class
    public FloatOption FloatProperty;
    /// <summary>
    /// Zero on every side by default, so MarginDimentions equals ActualDimentions until margins are
    /// set.
    /// </summary>
    public Margin MarginProperty = new Margin(0);
    /// <summary>
    /// Only the UseBoxCollider setter adds or removes the collider; the default true alone attaches
    /// nothing.
    /// </summary>
    protected bool _useBoxCollider = true;

    /// <summary>
    /// Layout, activation and state snapshots walk this list, not the transform hierarchy; it is
    /// replaced rather than cleared in restorePrevState and deleteAllChildren, so a list obtained
    /// earlier from GetChildren keeps the old entries.
    /// </summary>
    protected List<MyGameObject> children = new List<MyGameObject>();

    public object menuPlaceHolder;

    public bool UseBoxCollider {
        get {
            return _useBoxCollider;
        }
        // Turning it on reuses or adds a BoxCollider sized to the current ActualDimentions and
        // centred at the origin, so a later size change needs the property set again; turning it
        // off destroys any existing collider, which Unity removes at the end of the frame.
        set {
            _useBoxCollider = value;
            if (_useBoxCollider) {
                UnityEngine.BoxCollider collider = this.gameObject.GetComponent<BoxCollider>();
                if (collider == null) {
                    collider = this.gameObject.AddComponent<BoxCollider>();
                }
                collider.size = ActualDimentions;
                collider.center = Vector3.zero;
            } else {
                UnityEngine.BoxCollider collider = this.gameObject.GetComponent<BoxCollider>();
                if (collider != null) {
                    UnityEngine.Object.Destroy(collider);
                }
            }
        }
    }

    #region TapEvent
    public delegate void TapEventHandler(MyGameObject sender, EventArgs e);

    private TapEventHandler TapEventHandlerList;

    /// <summary>
    /// Handlers live in a private field so OnTap, clearTapEvents and the state snapshots can read
    /// the invocation list directly; the mouse, animate-in and pinch events below use the same
    /// update loop.
    /// </summary>
    public event TapEventHandler TapEvent
    {
        add {
            TapEventHandler sanityCheck = TapEventHandlerList;
            TapEventHandler assumedValue;
            // Each pass combines the delegate that was read with the new handler into a new
            // delegate. CompareExchange stores it only if the field still holds the value that was
            // read. If another thread changed the field in between, the returned value differs and
            // the loop retries with it.
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<TapEventHandler>(ref TapEventHandlerList, assumedValue + value, assumedValue);
            } while (sanityCheck != assumedValue);
        }

        remove {
            TapEventHandler sanityCheck = TapEventHandlerList;
            TapEventHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                // Removing a handler that is not subscribed leaves the list as it was; removing
                // the last one sets the field to null.
                sanityCheck = Interlocked.CompareExchange<TapEventHandler>(ref TapEventHandlerList, assumedValue - value, assumedValue);
            } while (sanityCheck != assumedValue);
        }
    }

    /// <summary>
    /// Starts at construction time, so a tap within half a second of creation is dropped.
    /// </summary>
    private DateTime prevTime = DateTime.Now;

    /// <summary>
    /// Minimum gap in seconds between two handled taps.
    /// </summary>
    private readonly float doubleClickWaitTime = 0.5f;

    /// <summary>
    /// The gap is measured from the last tap that actually fired, because prevTime is only updated
    /// then. Example: taps at 1.0 s, 1.3 s and 1.6 s fire, are dropped (0.3) and fire (0.6). A tap
    /// dropped here does not go up to the parent. Only an object with no tap handlers hands the tap
    /// to the script found for its parent, which applies its own throttle and bubbling.
    /// </summary>
    public virtual void OnTap() {
        if (TapEventHandlerList != null) {
            DateTime time = DateTime.Now;
            if ((time - prevTime).TotalSeconds > doubleClickWaitTime) {
                TapEventHandlerList(this, EventArgs.Empty);
                prevTime = time;
            }
        } else if (gameObject.transform.parent != null) {
            MyGameObject parentScript = Helpers.FindScriptRecursively(gameObject.transform.parent.gameObject);
            if (parentScript != null) {
                parentScript.OnTap();
            }
        }
    }
    #endregion TapEvent

    #region MouseDown
    public delegate void MouseDownEventHandler(MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e);

    private MouseDownEventHandler MouseDownEventHandlerList;

    public event MouseDownEventHandler MouseDownEvent
    {
        add {
            MouseDownEventHandler sanityCheck = MouseDownEventHandlerList;
            MouseDownEventHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<MouseDownEventHandler>(ref MouseDownEventHandlerList, assumedValue + value, assumedValue);
            } while (sanityCheck != assumedValue);
        }

        remove {
            MouseDownEventHandler sanityCheck = MouseDownEventHandlerList;
            MouseDownEventHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<MouseDownEventHandler>(ref MouseDownEventHandlerList, assumedValue - value, assumedValue);
            } while (sanityCheck != assumedValue);
        }
    }

    /// <summary>
    /// Converts the screen pixel position to world space through the orthographic camera before
    /// raising the event; unlike OnTap, nothing is passed to a parent when there are no handlers.
    /// </summary>
    public virtual void OnMouseDownHandler(Vector3 mousePixelPosition) {
        if (MouseDownEventHandlerList != null) {
            MouseDownEventHandlerList(this, BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint(mousePixelPosition), EventArgs.Empty);
        }
    }


    #endregion

    #region MouseUp

    public delegate void MouseUpEventHandler(MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e);

    private MouseUpEventHandler MouseUpEventHandlerList;

    public event MouseUpEventHandler MouseUpEvent
    {
        add {
            MouseUpEventHandler sanityCheck = MouseUpEventHandlerList;
            MouseUpEventHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<MouseUpEventHandler>(ref MouseUpEventHandlerList, assumedValue + value, assumedValue);
            } while (sanityCheck != assumedValue);
        }

        remove {
            MouseUpEventHandler sanityCheck = MouseUpEventHandlerList;
            MouseUpEventHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<MouseUpEventHandler>(ref MouseUpEventHandlerList, assumedValue - value, assumedValue);
            } while (sanityCheck != assumedValue);
        }
    }


    /// <summary>
    /// Same conversion and no-handler behaviour as OnMouseDownHandler.
    /// </summary>
    public virtual void OnMouseUpHandler(Vector3 mousePixelPosition) {
        if (MouseUpEventHandlerList != null) {
            MouseUpEventHandlerList(this, BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint(mousePixelPosition), EventArgs.Empty);
        }
    }


    #endregion

    #region animateInComplete

    public delegate void animateInCompleteHandler(MyGameObject sender, EventArgs e);

    /// <summary>
    /// Raised by animateInCompleted, which iTween calls by name when an animateIn or state-restore
    /// tween ends.
    /// </summary>
    private animateInCompleteHandler animateInCompleteEventHandlerList;

    public event animateInCompleteHandler animateInCompleteEvent
    {
        add {
            animateInCompleteHandler sanityCheck = animateInCompleteEventHandlerList;
            animateInCompleteHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<animateInCompleteHandler>(ref animateInCompleteEventHandlerList, assumedValue + value, assumedValue);
            } while (sanityCheck != assumedValue);
        }

        remove {
            animateInCompleteHandler sanityCheck = animateInCompleteEventHandlerList;
            animateInCompleteHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<animateInCompleteHandler>(ref animateInCompleteEventHandlerList, assumedValue - value, assumedValue);
            } while (sanityCheck != assumedValue);
        }
    }
    #endregion

    #region Pinch
    public delegate void PinchHandler(MyGameObject sender, float fingerSeparationPercentage, EventArgs e);
    private PinchHandler PinchHandlerList;


    /// <summary>
    /// OnPinched is the event; OnPinchHandler raises it with the separation value passed through
    /// unchanged.
    /// </summary>
    public event PinchHandler OnPinched
    {
        add {
            PinchHandler sanityCheck = PinchHandlerList;
            PinchHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<PinchHandler>(ref PinchHandlerList, assumedValue + value, assumedValue);
            } while (sanityCheck != assumedValue);
        }
        remove {
            PinchHandler sanityCheck = PinchHandlerList;
            PinchHandler assumedValue;
            do {
                assumedValue = sanityCheck;
                sanityCheck = Interlocked.CompareExchange<PinchHandler>(ref PinchHandlerList, assumedValue - value, assumedValue);
            } while (sanityCheck != assumedValue);
        }
    }


    public virtual void OnPinchHandler(float fingerSeparationPercentage) {
        if (PinchHandlerList != null) {
            PinchHandlerList(this, fingerSeparationPercentage, EventArgs.Empty);
        }
    }
    #endregion


    /// <summary>
    /// Tweens the world x position to 10 over five seconds; the object is neither hidden nor
    /// destroyed afterwards.
    /// </summary>
    public void animateOut() {
        Vector3 size = this.ActualDimentions;
        iTween.MoveTo(this.gameObject, iTween.Hash("x", 10f, "time", 5f, "easetype", iTween.EaseType.easeOutExpo));
    }

    public float getMinZBound() {
        return Helpers.getMinZBound(this.gameObject);
    }

    public float getMaxZBound() {
        return Helpers.getMaxZBound(this.gameObject);
    }

    /// <summary>
    /// Spawns the transition prefab, pushes it 1000 units along z and destroys it after 1.5 s. It
    /// then places this object at x 10, y 0, keeping its z, and tweens it to destPosition over
    /// Navigation.navigationTime. On completion iTween calls animateInCompleted by its method name,
    /// so renaming that method silently stops animateInCompleteEvent.
    /// </summary>
    public void animateIn(Vector3 destPosition) {
        //Instantiate the transition effect
        GameObject GroundFX_Line01 = Instantiate(Resources.Load("Prefabs/GroundFX_Line01")) as GameObject;
        Vector3 fxPos = GroundFX_Line01.transform.position;
        fxPos.z += 1000;
        GroundFX_Line01.transform.position = fxPos;
        Destroy(GroundFX_Line01.gameObject, 1.5f);

        Vector3 dest = destPosition;
        Vector3 origin = new Vector3(0, 0, this.transform.position.z);
        origin.x = 10;
        gameObject.transform.position = origin;
        iTween.MoveTo(
            this.gameObject,
            iTween.Hash(
                "position", dest,
                "time", Navigation.navigationTime,
                "delay", 0.025f,  //Lo que tarda la transicion en comenzar una vez el menu entra
                "easetype", iTween.EaseType.easeOutExpo,
                "oncomplete", "animateInCompleted",
                "oncompleteparams", this.gameObject.GetComponent<MyGameObject>()
            )
        );
    }

    /// <summary>
    /// Private, yet reached through iTween's oncomplete message; the sender passed in is this
    /// object's own MyGameObject component.
    /// </summary>
    private void animateInCompleted(MyGameObject sender) {
        if (this.animateInCompleteEventHandlerList != null) {
            this.animateInCompleteEventHandlerList(sender, new EventArgs());
        }
    }

    public bool Hidden {
        get {
            return _Hidden;
        }
        // True deactivates this object and every listed descendant regardless of their flags.
        // False runs activateAll, which reactivates the subtree but stops at any child whose own
        // Hidden is true.
        set {
            _Hidden = value;
            if (_Hidden) {
                this.deactivateAll();
            } else {
                this.activateAll();
            }
        }
    }

    #region tapevent

    public void clearTapEvents() {
        if (TapEventHandlerList != null) {
            // GetInvocationList returns a separate array, so unsubscribing inside the loop does
            // not disturb the iteration.
            foreach (TapEventHandler handler in TapEventHandlerList.GetInvocationList()) {
                TapEvent -= handler;
            }
        }
    }

    /// <summary>
    /// Returns null, not an empty array, when nothing is subscribed; setTapEvents accepts that null
    /// and ends with no handlers.
    /// </summary>
    public Delegate[] getTapEvents() {
        if (TapEventHandlerList == null) {
            return null;
        }
        return TapEventHandlerList.GetInvocationList();
    }

    /// <summary>
    /// Replaces all current handlers. Each array element must be a TapEventHandler, or the foreach
    /// cast throws InvalidCastException.
    /// </summary>
    public void setTapEvents(Delegate[] delegates) {
        clearTapEvents();
        if (delegates != null) {
            foreach (TapEventHandler handler in delegates) {
                TapEvent += handler;
            }
        }
    }

    #endregion tapevent

    public void saveState() {
        saveState(null);
    }

    /// <summary>
    /// Pushes exactly one list per call, which is empty when there are no children. Each child is
    /// snapshotted and then saved recursively through the parameterless overload, so descendants
    /// record no callback. After one call, every node in the tree has one more stack entry, the
    /// shape restorePrevState relies on.
    /// </summary>
    public void saveState(Action<Type> restoreStateCallback) {
        List<MyGameObjectState> list = new List<MyGameObjectState>();
        foreach (MyGameObject child in this.GetChildren()) {
            list.Add(new MyGameObjectState(child, restoreStateCallback));
            child.saveState();
        }
        stateStack.Push(list);
    }

    public void clearStates() {
        stateStack.Clear();
    }

    /// <summary>
    /// Each entry holds the snapshots of the children present at one saveState call, newest on top.
    /// </summary>
    private readonly Stack<List<MyGameObjectState>> stateStack = new Stack<List<MyGameObjectState>>();

    /// <summary>
    /// Captures a child's local position, Hidden flag, Draggable enabled state and tap handlers so
    /// restore can reapply them.
    /// </summary>
    public class MyGameObjectState {
        public MyGameObject child;

        private readonly Vector3 localPosition;
        private readonly bool hidden;
        private readonly bool draggableEnabled;
        private readonly Delegate[] tapInvocationList;

        private readonly System.Action<Type> restoreStateCallback;

        public MyGameObjectState(MyGameObject child, Action<Type> restoreStateCallback) {
            localPosition = Vector3.zero;
            this.restoreStateCallback = restoreStateCallback;
            if (child != null) {
                // Compares the exact runtime type, so a subclass of Draggable is skipped here and
                // in restore, and draggableEnabled stays false.
                if (typeof(Draggable) == child.GetType()) {
                    Draggable dragChild = (Draggable)child;
                    draggableEnabled = dragChild.enabled;
                }
                // A null child leaves localPosition at zero and child unset; restorePrevState
                // skips such entries.
                localPosition = child.transform.localPosition;
                this.child = child;
                hidden = child.Hidden;
                if (child != null && child.TapEventHandlerList != null) {
                    tapInvocationList = child.TapEventHandlerList.GetInvocationList();
                }
            }
        }

        /// <summary>
        /// Reapplies the enabled state and Hidden, which reactivates or deactivates the child's
        /// subtree, and then the tap handlers. It then tweens the child back to its saved local
        /// position over Navigation.navigationTime. GenerateID gives the tween a unique name, and
        /// completion raises the child's animateInCompleteEvent. The callback runs right away with
        /// a null argument, not after the tween ends.
        /// </summary>
        public void restore() {
            if (typeof(Draggable) == child.GetType()) {
                Draggable dragChild = (Draggable)child;
                dragChild.enabled = draggableEnabled;
            }
            child.Hidden = hidden;
            child.setTapEvents(tapInvocationList);
            iTween.MoveTo(child.transform.gameObject, iTween.Hash("name", iTween.GenerateID(), "position", localPosition, "islocal", true, "time", Navigation.navigationTime, "easetype", iTween.EaseType.linear, "oncomplete", "animateInCompleted", "oncompleteparams", child.transform.gameObject.GetComponent<MyGameObject>()));
            if (restoreStateCallback != null) {
                restoreStateCallback(null);
            }
        }
    }

    public bool restorePrevState() {
        return restorePrevState(1);
    }

    /// <summary>
    /// Pops numStates entries and restores the last one popped. Example: with snapshots A, B, C
    /// pushed in that order and numStates 2, C and then B are popped and B is restored. numStates
    /// must be between 1 and the stack count: a larger value makes Pop throw
    /// InvalidOperationException, and 0 leaves top null for the loop below.
    /// </summary>
    public bool restorePrevState(int numStates) {
        if (stateStack.Count > 0) {
            List<MyGameObjectState> top = null;
            for (int i = 0; i < numStates; i++) {
                top = stateStack.Pop();
            }
            bool found;
            // found stays true only when no snapshot in top refers to the same GameObject. Such a
            // child is slid to x 10 and destroyed by destroyITweenCallback when its tween ends.
            foreach (MyGameObject child in this.GetChildren()) {
                found = true;
                foreach (MyGameObjectState myGOState in top) {
                    if (child.gameObject != null && child.gameObject.Equals(myGOState.child.gameObject)) {
                        found = false;
                    }
                }
                if (found && child != null && child.gameObject != null) {
                    iTween.MoveTo(child.gameObject, iTween.Hash("name", iTween.GenerateID(), "x", 10f, "time", Navigation.navigationTime, "easetype", iTween.EaseType.linear, "oncomplete", "destroyITweenCallback"));
                }
            }

            // The children list is rebuilt in snapshot order from entries whose child still
            // exists, dropping any child that was added after the snapshot.
            children = new List<MyGameObject>();
            foreach (MyGameObjectState myGOState in top) {
                if (myGOState != null && myGOState.child != null && myGOState.child.gameObject != null) {
                    myGOState.restore();
                    children.Add(myGOState.child);
                    // Each restored child pops as many snapshots as this object did, matching the
                    // one push per saveState call on every child.
                    myGOState.child.restorePrevState(numStates);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called by name as an iTween oncomplete target, so it must keep this name and stay public.
    /// </summary>
    public void destroyITweenCallback() {
        Destroy(gameObject);
    }

    #region Awake

    /// <summary>
    /// Renames the GameObject to its runtime type name, which replaces the name given by
    /// Instantiate, since AddComponent runs Awake at once. It then calls the AwakeContent hook.
    /// </summary>
    public void Awake() {
        gameObject.name = this.GetType().Name;
        AwakeContent();
    }

    #endregion Awake

    #region static methods
    
    /// <summary>
    /// Replaces any existing child named coliderBackground with a fully transparent quad the size
    /// of ActualDimentions x and y. The quad has a box collider 0.05 deep, giving the element a hit
    /// area over its whole face. Its local scale is one, so the collider size equals the box.
    /// </summary>
    public void createColiderBackground()
    {
        string coliderBgName = "coliderBackground";
        Transform euro = this.gameObject.transform.Find(coliderBgName);
        if (euro != null)
        {
            Destroy(euro.gameObject);
        }
        Vector3 size = ActualDimentions;
        Vector2 box = new Vector2(size.x, size.y);
        Vector3 pos = new Vector3(0, 0, 0);

        GameObject backgroundPlane = new GameObject(coliderBgName);
        backgroundPlane.transform.parent = this.gameObject.transform;
        backgroundPlane.transform.localPosition = pos;
        backgroundPlane.transform.localScale = Vector3.one;
        backgroundPlane.transform.Rotate(0, 180, 0);
        MeshFilter meshFilter = (MeshFilter)backgroundPlane.AddComponent(typeof(MeshFilter));
        meshFilter.mesh = Helpers.CreateMesh(box.x, box.y);

        MeshRenderer renderer = backgroundPlane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
        Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        tex.SetPixel(0, 0, new Color(0, 0, 0, 0));
        tex.Apply();
        renderer.material.mainTexture = tex;
        renderer.material.color = new Color(0, 0, 0, 0);
        backgroundPlane.AddComponent<BoxCollider>();

        Vector2 tamano = box;
        Vector3 scala = backgroundPlane.transform.localScale;
        BoxCollider boxa = backgroundPlane.GetComponent<BoxCollider>();
        boxa.size = new Vector3(tamano.x / scala.x, tamano.y / scala.y, 0.05f);
    }

    /// <summary>
    /// Returns early when Hidden, so neither this object nor any descendant below it is activated;
    /// deactivateAll has no such check.
    /// </summary>
    public virtual void activateAll() {
        if (this.Hidden) {
            return;
        }
        activateGO(this.gameObject);
        foreach (MyGameObject child in this.GetChildren()) {
            child.activateAll();
        }
    }

    public virtual void deactivateAll() {
        deactivateGO(this.gameObject);
        foreach (MyGameObject child in this.GetChildren()) {
            child.deactivateAll();
        }
    }

    /// <summary>
    /// Both helpers ignore a null GameObject.
    /// </summary>
    public static void activateGO(GameObject go) {
        if (go == null) {
            return;
        }
        go.SetActive(true);
    }

    public static void deactivateGO(GameObject go) {
        if (go == null) {
            return;
        }            
        go.SetActive(false);
    }
    #endregion static methods
 
    #region children

    /// <summary>
    /// Empty hook that subclasses override for setup; it runs from Awake after the rename.
    /// </summary>
    public virtual void AwakeContent() {
    }

    /// <summary>
    /// Creates an unparented GameObject at the origin and adds T; the caller must attach it with
    /// AddChildren or a similar method to place it in a layout.
    /// </summary>
    public static T Instantiate<T>() where T : MyGameObject, new () {
        GameObject go = new GameObject("NewGameObject");
        go.transform.localPosition = new Vector3(0, 0, 0);
        T childScript = go.AddComponent<T>();

        return childScript;
    }

    /// <summary>
    /// If type does not derive from MyGameObject, the cast gives null while the new GameObject and
    /// any added component remain in the scene.
    /// </summary>
    public static MyGameObject Instantiate( Type type ) {        
        GameObject go = new GameObject( "NewGameObject" );
        go.transform.localPosition = new Vector3( 0, 0, 0 );
        MyGameObject childScript = go.AddComponent( type ) as MyGameObject;

        return childScript;
    }

    /// <summary>
    /// Null is ignored. Duplicates are not checked, so adding the same child twice lists it twice.
    /// The child is reparented and placed at local z -0.5, the same depth correctCenter assigns.
    /// </summary>
    public virtual void AddChildren( MyGameObject child ) {
        if (child == null) {
            return;
        }
        children.Add( child );
        child.gameObject.transform.parent = this.gameObject.transform;
        child.transform.localPosition = new Vector3( 0, 0, -0.5f );
    }

    /// <summary>
    /// Output order is the order of elements, followed by old children not in elements, which are
    /// kept rather than removed. Example: children A, B, C and elements C, D give C, D, A, B. Only
    /// D is reparented and moved to z -0.5.
    /// </summary>
    public virtual void UpdateChildrenPreservingOrder( IEnumerable<MyGameObject> elements ) {
        List<MyGameObject> newList = new List<MyGameObject>();
        foreach ( MyGameObject element in elements ) {
            if (children.Contains( element )) {
                newList.Add( children[children.IndexOf( element )] );
            } else {
                newList.Add( element );

                element.gameObject.transform.parent = this.gameObject.transform;
                element.transform.localPosition = new Vector3( 0, 0, -0.5f );
            }
        }

        foreach ( MyGameObject oldElement in children ) {
            if (!newList.Contains( oldElement )) {
                newList.Add(oldElement);
            }
        }
        children = newList;
    }

    /// <summary>
    /// Same as AddChildren but inserts at the front and has no null check.
    /// </summary>
    public virtual void AddChildrenFirst( MyGameObject child ) {
        children.Insert( 0, child );
        child.gameObject.transform.parent = this.gameObject.transform;
        child.transform.localPosition = new Vector3( 0, 0, -0.5f );
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers that add or remove through it change this
    /// object's layout.
    /// </summary>
    public virtual List<MyGameObject> GetChildren() {
        return children;
    }

    /// <summary>
    /// Detaches the child to the scene root without destroying it. It returns false and leaves the
    /// transform untouched when the child is not listed.
    /// </summary>
    public virtual bool RemoveChildren( MyGameObject child ) {
        if ( children.Remove( child ) ) {
            child.gameObject.transform.parent = null;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unity destroys the GameObjects at the end of the frame; the list is replaced at once.
    /// </summary>
    public void deleteAllChildren() {
        foreach ( MyGameObject child in this.GetChildren() ) {
            Destroy( child.gameObject );
        }
        children = new List<MyGameObject>();
    }

    /// <summary>
    /// Size used for colliders, background meshes and layout; it stays the zero vector until a
    /// subclass or caller sets it.
    /// </summary>
    public virtual Vector3 ActualDimentions {get; set;}

    /// <summary>
    /// Adds each pair of margins divided by the object's own scale on that axis. Example: size
    /// (4,2,0), scale (2,2,1), margins left 1, right 1, top 0.5, bottom 0.5 give (5, 2.5, 0). A
    /// zero scale on an axis makes that component infinite.
    /// </summary>
    public Vector3 MarginDimentions {
        get {
            Vector3 dimentions = this.ActualDimentions;
            Vector3 scale = this.gameObject.transform.localScale;
            dimentions.x += (this.MarginProperty.Left + this.MarginProperty.Right) / scale.x;
            dimentions.y += (this.MarginProperty.Top + this.MarginProperty.Bottom) / scale.y;
            return dimentions;
        }
    }
    #endregion cildren

    #region background

    /// <summary>
    /// Current background plane; every setBackground variant destroys the previous one before
    /// building a new plane.
    /// </summary>
    [HideInInspector]
    public GameObject backgroundPlaneGo = null;

    /// <summary>
    /// Renderer of the current plane; the URL coroutine compares against it to tell whether its
    /// plane was replaced while downloading.
    /// </summary>
    private Renderer backgroundRenderer = null;

    public GameObject setBackground(Color color) {
        return setBackground(color, "Transparent/Diffuse");
    }

    /// <summary>
    /// Builds the plane at local z 2 and divides the mesh size by the object's scale, so after the
    /// parent's scale it matches ActualDimentions. Only the 180-degree y turn is applied, so the
    /// mesh width follows x. A 1x1 RGB24 texture holds the colour.
    /// </summary>
    public GameObject setBackground(Color color, string shader) {
        if (backgroundPlaneGo != null) {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }

        backgroundPlaneGo = new GameObject("BackgroundPlane");
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, 2);
        backgroundPlaneGo.transform.localScale = Vector3.one;
        backgroundPlaneGo.transform.Rotate( 0, 180, 0 );
        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;
        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.x / scala.x, ActualDimentions.y / scala.y);

        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = Shader.Find(shader);
        Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        tex.SetPixel(0, 0, color);
        tex.Apply();
        backgroundRenderer.material.mainTexture = tex;
        //set color also. setting texture doesnt work if transparent/diffuse
        backgroundRenderer.material.color = color;
        return backgroundPlaneGo;
    }

    /// <summary>
    /// The extra 90-degree z turn is why width and height are passed swapped to CreateMesh and to
    /// the texture size. The texture dimensions are rounded with Convert.ToInt32. Any exception
    /// from LoadImage is discarded, and the texture is assigned either way.
    /// </summary>
    public void setBackgroundFromBytes(byte[] data) {
        if (backgroundPlaneGo != null) {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }

        backgroundPlaneGo = new GameObject("BackgroundPlane");
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, 2);
        backgroundPlaneGo.transform.localScale = Vector3.one;
        backgroundPlaneGo.transform.Rotate( 0, 180, 90 );
        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;

        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.y / scala.y, ActualDimentions.x / scala.x);
        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
        backgroundRenderer.material.color = new Color(1, 1, 1, 1);
        Texture2D tex = new Texture2D(Convert.ToInt32(ActualDimentions.y / scala.y), Convert.ToInt32(ActualDimentions.x / scala.x), TextureFormat.ARGB32, false);
        try {
            tex.LoadImage(data);
        } catch (Exception) {
        }
        backgroundRenderer.material.mainTexture = tex;
    }

    /// <summary>
    /// Only mat.mainTexture is used, and only when it is a Texture2D, otherwise null; the shader
    /// and colour come from this method, not from mat.
    /// </summary>
    public void setBackground(Material mat) {
        if (backgroundPlaneGo != null) {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }

        backgroundPlaneGo = new GameObject("BackgroundPlane");
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, 2);
        backgroundPlaneGo.transform.localScale = Vector3.one;
        backgroundPlaneGo.transform.Rotate( 0, 180, 90 );
        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;


        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.y / scala.y, ActualDimentions.x / scala.x);
        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
        backgroundRenderer.material.color = new Color(1, 1, 1, 1);
        Texture2D tex = mat.mainTexture as Texture2D;
        backgroundRenderer.material.mainTexture = tex;
    }

    /// <summary>
    /// The array is assigned as the renderer's materials as given.
    /// </summary>
    public void setBackground(Material[] mat) {
        if (backgroundPlaneGo != null)
        {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }

        backgroundPlaneGo = new GameObject("BackgroundPlane");
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, 2);
        backgroundPlaneGo.transform.localScale = Vector3.one;
        backgroundPlaneGo.transform.Rotate( 0, 180, 90 );
        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;

        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.y / scala.y, ActualDimentions.x / scala.x);
        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
        backgroundRenderer.material.color = new Color(1, 1, 1, 1);
        backgroundRenderer.materials = mat;
    }

    /// <summary>
    /// Starts the download with WWW and hands it to the coroutine, which builds the plane at once
    /// and fills it when the data arrives.
    /// </summary>
    public void setBackground(string url, string layer) {
        WWW www = new WWW(url);
        StartCoroutine(getBackground(www, layer));
    }

    /// <summary>
    /// A plane found by name before the old one is destroyed supplies the new plane's position and
    /// rotation; otherwise it gets local z 1.8 and the standard rotation. The new plane stays
    /// inactive until the image is loaded, and layer is applied only when not empty.
    /// </summary>
    public IEnumerator getBackground(WWW www, string layer) {  
        Transform oldplane = this.gameObject.transform.Find("BackgroundPlane");        
        if (backgroundPlaneGo != null) {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }

        backgroundPlaneGo = new GameObject("BackgroundPlane");
        deactivateGO(backgroundPlaneGo);
        if (layer != "") {
            backgroundPlaneGo.layer = LayerMask.NameToLayer(layer);
        }
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        if (oldplane == null) {
            backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, 1.8f);
            backgroundPlaneGo.transform.localScale = Vector3.one;
            backgroundPlaneGo.transform.Rotate( 0, 180, 90 );
        } else {
            backgroundPlaneGo.transform.localPosition = oldplane.transform.localPosition;
            backgroundPlaneGo.transform.rotation = oldplane.transform.rotation;
        }

        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;
        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.y / scala.y, ActualDimentions.x / scala.x);

        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
        Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);

        backgroundRenderer.material.mainTexture = tex;
        GameObject requestedPlane = backgroundPlaneGo;

        // Yielding the progress value waits one frame per pass until the download finishes.
        while (!www.isDone) {
            yield return www.progress;
        }

        // If another setBackground call replaced the plane during the download, this run stops and
        // leaves the newer plane alone.
        if (backgroundPlaneGo != requestedPlane) {
            yield break;
        }

        www.LoadImageIntoTexture(backgroundRenderer.material.mainTexture as Texture2D);

        activateGO(backgroundPlaneGo);
    }

    /// <summary>
    /// A null shader falls back to the alpha-blended particle shader; loadingMsg null means no
    /// loading box is shown.
    /// </summary>
    public void setBackground(string url, Shader shader = null, string loadingMsg = null) {
        WWW www = new WWW(url);
        if (shader == null) {
            StartCoroutine(getBackground(www, Shader.Find("Mobile/Particles/Alpha Blended"), loadingMsg));
        } else {
            StartCoroutine(getBackground(www, shader, loadingMsg));
        }
    }

    /// <summary>
    /// Unlike the other variants, this plane sits at local z 0. shader must not be null, since its
    /// name is read below; the setBackground overload above always passes one.
    /// </summary>
    public IEnumerator getBackground(WWW www, Shader shader, string loadingMsg = null) {        
        if (backgroundPlaneGo != null) {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }

        backgroundPlaneGo = new GameObject("BackgroundPlane");
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        backgroundPlaneGo.transform.localPosition = Vector3.zero;
        backgroundPlaneGo.transform.localScale = Vector3.one;
        backgroundPlaneGo.transform.Rotate( 0, 180, 90 );

        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;
        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.y / scala.y, ActualDimentions.x / scala.x);

        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = shader;
        Texture2D tex;
        // A shader name containing ALPHA in any case gets an ARGB32 texture, otherwise RGB24.
        // Example: the default alpha-blended shader gets ARGB32.
        if (shader.name.ToUpperInvariant().Contains("ALPHA")) {
            tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        } else {
            tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
        }
        backgroundRenderer.material.mainTexture = tex;
        MessageBox mb = null;
        if (loadingMsg != null) {
            mb = MessageBox.Loading(loadingMsg, null, null, "Cybeno");
        }
        Renderer requestedRenderer = backgroundRenderer;
        // Yielding the WWW object waits until the download completes.
        yield return www;
        // Loads the image only if this call's renderer is still the current one and still has a
        // material and texture, so a newer background is never overwritten.
        if (this.backgroundRenderer != null && this.backgroundRenderer == requestedRenderer && this.backgroundRenderer.material != null && this.backgroundRenderer.material.mainTexture != null) {
            //This code is to address the following exception: A scripting exception has occured.
            //NullReferenceException If you have changed the loaded texture since issuing this method, make sure that the method is called again before drawing with the new texture. UnityEngine.WWW.LoadImageIntoTexture (UnityEngine.Texture2D tex)
            www.LoadImageIntoTexture(backgroundRenderer.material.mainTexture as Texture2D);
        }

        // The loading box opened above is closed whether or not the image was applied.
        if (loadingMsg != null) {
            mb.destroy();
        }
    }

    /// <summary>
    /// foo only selects this overload. The texture comes from Resources at path, and a missing
    /// resource leaves the material with a null texture.
    /// </summary>
    public void setBackground(string path, bool foo) {
        if (backgroundPlaneGo != null) {
            Destroy(backgroundPlaneGo.gameObject);
            backgroundPlaneGo = null;
            backgroundRenderer = null;
        }
        
        backgroundPlaneGo = new GameObject("BackgroundPlane");
        backgroundPlaneGo.transform.parent = this.gameObject.transform;
        backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, 2);
        backgroundPlaneGo.transform.localScale = Vector3.one;
        backgroundPlaneGo.transform.Rotate( 0, 180, 90 );
        MeshFilter meshFilter = (MeshFilter)backgroundPlaneGo.AddComponent(typeof(MeshFilter));
        Vector3 scala = this.gameObject.transform.localScale;
        meshFilter.mesh = Helpers.CreateMesh(ActualDimentions.y / scala.y, ActualDimentions.x / scala.x);

        backgroundRenderer = backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        backgroundRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
        backgroundRenderer.material.color = new Color(1, 1, 1, 1);
        Texture2D tex = Resources.Load(path) as Texture2D;
        backgroundRenderer.material.mainTexture = tex;
    }

    /// <summary>
    /// Does nothing when no background plane has been built.
    /// </summary>
    public void setBackgroundRendererSortingOrder(int sortingOrder) {
        if (backgroundRenderer != null) {
            backgroundRenderer.sortingOrder = sortingOrder;
        }
    }

    #endregion background

    #region correctCenter

    /// <summary>
    /// Children are laid out first, each recursively, then have rotation reset and colliders
    /// adjusted, and are then placed within this object's ActualDimentions. Example: parent width
    /// 10, child MarginDimentions width 4, Left gives x -(5-2) = -3, so the child's left edge meets
    /// the parent's. Margins left 1 and right 0 then add 0.5. animated is only forwarded to
    /// children here.
    /// </summary>
    public virtual void correctCenter(bool animated = false) {
        Vector3 size = ActualDimentions;
        foreach (MyGameObject child in this.GetChildren()) {
            child.correctCenter(animated);
            child.gameObject.transform.localEulerAngles = Vector3.zero;
            child.correctColliderSize();
            Vector3 newPos = child.MarginDimentions;

            Vector3 temporalchild = Vector3.zero;
            MyGameObject.FloatOption set = child.FloatProperty;
            if (set == FloatOption.Left || set == FloatOption.BottomLeft || set == FloatOption.TopLeft) {
                temporalchild.x = -(size.x / 2f - newPos.x / 2f);
            }
            if (set == FloatOption.Right || set == FloatOption.BottomRight || set == FloatOption.TopRight) {
                temporalchild.x = size.x / 2f - newPos.x / 2f;
            }
            if (set == FloatOption.Top || set == FloatOption.TopLeft || set == FloatOption.TopRight) {
                temporalchild.y = size.y / 2f - newPos.y / 2f;
            }
            if (set == FloatOption.Bottom || set == FloatOption.BottomLeft || set == FloatOption.BottomRight) {
                temporalchild.y = -(size.y / 2f - newPos.y / 2f);
            }
            temporalchild.x += (child.MarginProperty.Left - child.MarginProperty.Right) / 2f;
            temporalchild.y += (child.MarginProperty.Bottom - child.MarginProperty.Top) / 2f;

            // Every child is put at local z -0.5, matching AddChildren.
            temporalchild.z = -0.5f;


            child.transform.localPosition = temporalchild;
        }
        // This object's own rotation is reset only after all children are placed.
        gameObject.transform.localEulerAngles = Vector3.zero;

    }

    /// <summary>
    /// True whenever restorePrevState would pop a snapshot.
    /// </summary>
    public bool hasStates() {
        return stateStack.Count > 0;
    }

    /// <summary>
    /// Empty hook called for each child by correctCenter before that child is positioned.
    /// </summary>
    public virtual void correctColliderSize() {
    }

    #endregion correctCenter

    #region show2D
    /// <summary>
    /// Moves the object to world z 4. It compares its pixel size under the orthographic camera with
    /// its pixel size under the perspective camera at that depth, and scales by the ratio so it
    /// keeps its on-screen size. Example: widths of 200 and 100 pixels give x scale 2 and move x
    /// from 1.5 to 3. The z scale reuses the y ratio, and the whole subtree is moved to the
    /// PerspectiveObjects layer.
    /// </summary>
    public virtual void showInPerspective() {
        Vector3 pos = this.gameObject.transform.position;
        Vector3 newpos = pos;
        newpos.z = 4f;
        this.gameObject.transform.position = newpos;
        Vector3 thisSize = this.ActualDimentions;
        Vector3 posSize = Helpers.FromWorldUnitsToPixels(thisSize, BaseConfiguration.Script.orthographicCamera);
        Vector3 newposSize = Helpers.FromWorldUnitsToPixels(new Vector3(thisSize.x, thisSize.y, newpos.z), BaseConfiguration.Script.perspectiveCamera);
        Vector3 all = new Vector3((posSize.x / newposSize.x), (posSize.y / newposSize.y), (posSize.y / newposSize.y));
        this.gameObject.transform.localScale = all;
        newpos.y *= all.y;
        newpos.x *= all.x;
        this.gameObject.transform.position = newpos;
        Helpers.setLayerRecursively(this.gameObject, "PerspectiveObjects");
    }
    #endregion show2D
}
