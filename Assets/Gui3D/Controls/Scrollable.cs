/*
 * Clips its first child, the content, to a window and lets the user drag or fling it, with
 * optional paging, a scrollbar and a page indicator. Each instance owns a separate orthographic
 * camera. correctCenter frames the window with four panes, gives the camera and the children a
 * layer from a shared round-robin pool and a rising depth, places the content at its top-left and
 * rebuilds the scrollbar. OnMouseDownHandler stores the grab offset, FixedUpdate samples pointer
 * velocity into speed while pressed and applies paging, and Update follows the pointer or coasts
 * after release. Window and content sizes are cached in fields where Vector3.zero means not yet
 * computed.
 */
using System;
using System.Collections.Generic;
using Gui3D.Controls;
using UnityEngine;

namespace Gui3D.Controls
{
    public class Scrollable : MyGameObject
    {
        /// <summary>
        /// Created in AwakeContent without a parent, so OnDestroy has to remove it explicitly.
        /// </summary>
        public GameObject scrollCamera;
        /// <summary>
        /// Offset from the content's world position to the pointer at press time; Update subtracts
        /// it so the grabbed point stays under the pointer.
        /// </summary>
        float deltax, deltay;
        public ScrollingDirection ScrollingDirectionProperty = ScrollingDirection.Both;

        public bool pageable;

        /// <summary>
        /// False between press and release. While it is false Update follows the pointer, and while
        /// it is true Update coasts on speed.
        /// </summary>
        bool mouseUp = true;

        /// <summary>
        /// Coasting velocity in world units per second, set from pointer samples in FixedUpdate and
        /// by scrollRight.
        /// </summary>
        Vector3 speed;

        public bool hideScrollBar;

        public ScrollPageIndicator scrollPageIndicator;

        /// <summary>
        /// Window size; while it is zero the ActualDimentions getter falls back to the content's
        /// size.
        /// </summary>
        Vector3 actualDimentions = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Content size over window size on each axis; content 6 wide in a window 2 wide gives 3
        /// pages.
        /// </summary>
        Vector2 numPages;

        public ScrollBar scrollBar;

        public Vector3 innerCachedDimentions = Vector3.zero;

        public Vector3 cachedDimentions = Vector3.zero;

        public bool useHorizontalScrollPageIndicator = true;

        public bool isEnabled = true;

        /// <summary>
        /// In pageable mode each axis keeps moving at least this fast until it reaches a page
        /// boundary; scrollRight uses three times this value.
        /// </summary>
        public float minScrollSpeed = 1.0f;

        public float scrollAcceleration = -1;

        /// <summary>
        /// Shared by every instance. Each correctCenter raises it by 0.5 so newer scroll cameras
        /// get a higher depth, and it wraps back to 2 at 99.
        /// </summary>
        private static float depth = 2f;

        public enum ScrollingDirection
        {
            Vertical,
            Horizontal,
            Both,
            None
        }

        /// <summary>
        /// Pointer position at the previous FixedUpdate, used to turn pointer movement into a
        /// velocity.
        /// </summary>
        Vector3 previousMousePosition = new Vector3(0f, 0f, 0f);
        Vector3 tempSpeed = new Vector3(0f, 0f, 0f);

        public bool isScrolling
        {
            get
            {
                return this.isScrollingHorizontally || this.isScrollingVertically;
            }
        }

        public bool isScrollingHorizontally
        {
            get
            {
                Vector2 positionPercentage = this.getScrollPositionPercentage();
                // True unless the x percentage is about 0 or 1, meaning the content rests at
                // neither end.
                return !Mathf.Approximately(positionPercentage.x, 1f) && !Mathf.Approximately(positionPercentage.x, 0);
            }
        }

        public bool isScrollingVertically
        {
            get
            {
                Vector2 positionPercentage = this.getScrollPositionPercentage();
                return !Mathf.Approximately(positionPercentage.y, 1f) && !Mathf.Approximately(positionPercentage.y, 0);
            }
        }

        public void scrollRight()
        {
            // A negative x speed moves the content left and exposes more on the right. It only
            // acts while the pointer is up, since Update coasts on speed only then.
            this.speed.x = this.minScrollSpeed * -3;
        }

        /// <summary>
        /// Re-measures both sizes; correctCenter calls this before any step that reads the caches,
        /// so layout changes are picked up.
        /// </summary>
        public void setCachedValues()
        {
            this.innerCachedDimentions = this.InnerActualDimentions;
            this.cachedDimentions = this.ActualDimentions;
        }

        public Vector3 InnerCachedDimentions
        {
            get
            {
                // Zero counts as not computed, so content that really is zero-sized gets
                // re-measured on every read.
                if (this.innerCachedDimentions == Vector3.zero)
                {
                    this.innerCachedDimentions = this.InnerActualDimentions;
                }

                return this.innerCachedDimentions;
            }
        }

        public Vector3 InnerActualDimentions
        {
            get
            {
                Vector3 _actualDimentions = Vector3.zero;
                List<MyGameObject> myChildren = this.GetChildren();
                // Only the first child is measured, and with no children the size is zero. Every
                // read also refreshes innerCachedDimentions.
                if (myChildren.Count > 0)
                {
                    _actualDimentions = myChildren[0].ActualDimentions;
                }

                this.innerCachedDimentions = _actualDimentions;
                return _actualDimentions;
            }
        }

        public Vector3 getInnerPosition()
        {
            Vector3 _actualDimentions = Vector3.zero;
            List<MyGameObject> myChildren = this.GetChildren();
            if (myChildren.Count > 0)
            {
                _actualDimentions = myChildren[0].gameObject.transform.localPosition;
            }

            return _actualDimentions;
        }

        /// <summary>
        /// Turns a 0..1 value into a local offset of (p - 0.5) times the content size: content 4
        /// wide with x = 1 puts the content centre at 2. At least one child is required, because
        /// the first child is indexed directly.
        /// </summary>
        public void setScrollPercentage(float x, float y)
        {
            x -= 0.5f;
            y -= 0.5f;
            Vector3 innerDimentions = this.InnerCachedDimentions;
            MyGameObject inner = this.GetChildren()[0];
            Vector3 position = inner.transform.localPosition;

            position.x = innerDimentions.x * x;
            position.y = innerDimentions.y * y;
            inner.transform.localPosition = position;
        }

        /// <summary>
        /// A positive offset is divided by the largest positive offset and any other offset by the
        /// largest negative one, then 0.5 is added. Example with content 4 wide in a window 2 wide:
        /// offset 1 gives maxCorner 2 and 1/2 + 0.5 = 1; offset -1 gives minCorner -2 and 0; offset
        /// 0 gives 0.5.
        /// </summary>
        public Vector2 getScrollPositionPercentage()
        {
            Vector3 innerPosition = this.getInnerPosition();
            Vector3 innerDimentions = this.InnerCachedDimentions;
            Vector3 windowDimentions = this.CachedDimentions;
            // Unlike setChildPosition, these corners are shifted by the content's own local
            // position, not by this object's position.
            Vector2 maxCorner = new Vector2(innerPosition.x + innerDimentions.x * 0.5f - windowDimentions.x * 0.5f, innerPosition.y + innerDimentions.y * 0.5f - windowDimentions.y * 0.5f);
            Vector2 minCorner = new Vector2(innerPosition.x - innerDimentions.x * 0.5f + windowDimentions.x * 0.5f, innerPosition.y - innerDimentions.y * 0.5f + windowDimentions.y * 0.5f);

            float x = 0;
            float y = 0;
            if (innerPosition.x > 0)
            {
                x = ((innerPosition.x * 1.0f) / (maxCorner.x)) + 0.5f;
            }
            else
            {
                x = ((innerPosition.x * -1.0f) / (minCorner.x)) + 0.5f;
            }

            if (innerPosition.y > 0)
            {
                y = ((innerPosition.y * 1.0f) / (maxCorner.y)) + 0.5f;
            }
            else
            {
                y = ((innerPosition.y * -1.0f) / (minCorner.y)) + 0.5f;
            }

            return new Vector2(x, y);
        }

        public Vector3 CachedDimentions
        {
            get
            {
                if (this.cachedDimentions == Vector3.zero)
                {
                    this.cachedDimentions = this.ActualDimentions;
                }

                return this.cachedDimentions;
            }
        }

        /// <summary>
        /// Setting a non-zero value fixes the window size. Left at zero, the window takes the
        /// content's size and shows all of it. Every read also overwrites cachedDimentions.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            set
            {
                this.actualDimentions = value;
            }
            get
            {
                if (this.actualDimentions == Vector3.zero)
                {
                    this.actualDimentions = this.InnerActualDimentions;
                }
                this.cachedDimentions = this.actualDimentions;

                return this.actualDimentions;
            }
        }

        public void OnDestroy()
        {
            // The camera object is not a child of this one, so destroying this object alone would
            // leave it behind.
            UnityEngine.Object.Destroy(this.scrollCamera.gameObject);
        }

        /// <summary>
        /// Pool of 15 render layers, numbered 10 to 24 and named Scroll0 to Scroll14, handed out in
        /// turn so each scroll area can be drawn by its own camera.
        /// </summary>
        private class SrollLayer
        {
            public int layerNumber = -1;
            public string maskName = "";

            public static readonly SrollLayer[] availableLayers = new SrollLayer[15];

            private static bool initialized = false;

            private static int lastLayerUsed = -1;
            private static int basicNavigationBarLayer = -1;

            public SrollLayer(int layerNumber, string maskName)
            {
                this.layerNumber = layerNumber;
                this.maskName = maskName;
            }

            public static void initLayers()
            {
                for (var i = 0; i < SrollLayer.availableLayers.Length; i++)
                {
                    SrollLayer.availableLayers[i] = new SrollLayer(i + 10, "Scroll" + i);
                }

                SrollLayer.initialized = true;
            }

            public static SrollLayer getScrollLayerForPage()
            {
                if (!SrollLayer.initialized)
                {
                    SrollLayer.initLayers();
                }

                // Round-robin order: the first call returns index 0 (layer 10), and the sixteenth
                // call wraps back to it.
                SrollLayer.lastLayerUsed++;
                SrollLayer.lastLayerUsed %= SrollLayer.availableLayers.Length;

                // If a Scrollable sits under a BasicNavigationBar in the orthographic camera's
                // hierarchy, its layer is skipped by recursing to the next slot, so no new page
                // shares that layer.
                if (BaseConfiguration.Script.orthographicCamera.gameObject.GetComponentInChildren<BasicNavigationBar>() != null)
                {
                    BasicNavigationBar basicNavigationBar = BaseConfiguration.Script.orthographicCamera.gameObject.GetComponentInChildren<BasicNavigationBar>();
                    Scrollable outerScollable = basicNavigationBar.GetComponentInChildren<Scrollable>();
                    if (outerScollable != null)
                    {
                        basicNavigationBarLayer = outerScollable.gameObject.layer;
                        if (SrollLayer.availableLayers[SrollLayer.lastLayerUsed].layerNumber == basicNavigationBarLayer)
                        {
                            return SrollLayer.getScrollLayerForPage();
                        }
                    }
                }

                return SrollLayer.availableLayers[SrollLayer.lastLayerUsed];
            }
        }

        /// <summary>
        /// The camera renders its scroll layer plus AllOrthCameras. The mask is built from the
        /// layer name but children get layerNumber, so the project's layer named ScrollN must sit
        /// at index N + 10.
        /// </summary>
        void setCullingMask(SrollLayer scrollLayer)
        {
            var visibleLayer = scrollLayer.layerNumber;
            var visibleLayerName = scrollLayer.maskName;

            this.scrollCamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer(visibleLayerName) | 1 << LayerMask.NameToLayer("AllOrthCameras");
            this.scrollCamera.GetComponent<Camera>().gameObject.layer = LayerMask.NameToLayer(visibleLayerName);
            this.setChildrenLayer(this.gameObject, visibleLayer);
        }

        /// <summary>
        /// Walks down from go and sets each descendant's layer, but does nothing on an object that
        /// has a Scrollable component, so nested scroll areas keep their own layers.
        /// </summary>
        void setChildrenLayer(GameObject go, int layer)
        {
            if (go.GetComponent<Scrollable>() == null)
            {
                for (var i = 0; i < go.transform.childCount; i++)
                {
                    if (go.GetComponent<Scrollable>() == null)
                    {
                        var child = go.transform.GetChild(i);
                        child.gameObject.layer = layer;

                        this.setChildrenLayer(child.gameObject, layer);
                    }
                }
            }
        }

        /// <summary>
        /// Each pane is as wide or tall as the content in one direction and spans the camera's
        /// whole view in the other, at z -10. Example with this object at x 0, a window 2 wide and
        /// content 4 wide: Window A is 4 wide and centred at -3, covering -5..-1, so its right edge
        /// meets the window's left edge. Window C mirrors it at 3, and B and D sit above and below.
        /// </summary>
        void setWindow()
        {
            Vector3 innerDimentions = this.InnerCachedDimentions;
            Vector3 dimentions = this.CachedDimentions;
            Vector3 scrollTransform = this.gameObject.transform.localPosition;
            Vector3 cameraWorldDimentions = 2.0f * Helpers.getScreenWorldDimentions(BaseConfiguration.Script.orthographicCamera);

            Vector2 planeDimentions = new Vector2(innerDimentions.x, cameraWorldDimentions.y);
            Vector3 panePosDimentions = new Vector3(scrollTransform.x - dimentions.x / 2.0f - planeDimentions.x / 2.0f, 0, -10f);
            this.createWindow(planeDimentions, panePosDimentions, "Window A");

            Vector2 planeDimentionsd = new Vector2(innerDimentions.x, cameraWorldDimentions.y);
            Vector3 panePosDimentionsd = new Vector3(-scrollTransform.x + dimentions.x / 2.0f + planeDimentionsd.x / 2.0f, 0, -10f);
            this.createWindow(planeDimentionsd, panePosDimentionsd, "Window C");

            Vector2 planeDimentions2 = new Vector2(cameraWorldDimentions.x, innerDimentions.y);
            Vector3 panePosDimentions2 = new Vector3(0, -scrollTransform.y + dimentions.y / 2.0f + planeDimentions2.y / 2.0f, -10f);
            this.createWindow(planeDimentions2, panePosDimentions2, "Window B");

            Vector2 planeDimentions3 = new Vector2(cameraWorldDimentions.x, innerDimentions.y);
            Vector3 panePosDimentions3 = new Vector3(0, scrollTransform.y - dimentions.y / 2.0f - planeDimentions3.y / 2.0f, -10f);
            this.createWindow(planeDimentions2, panePosDimentions3, "Window D");
        }

        /// <summary>
        /// The order matters. The caches are refreshed first because every later step reads them.
        /// Then come the panes, the layer and the camera depth, then content placement, the
        /// scrollbar and the indicator. The relayer runs last so that objects created here are
        /// included.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            this.setCachedValues();

            this.setWindow();
            SrollLayer visibleLayer = SrollLayer.getScrollLayerForPage();
            Camera myCamera = this.scrollCamera.GetComponent<Camera>();
            myCamera.cullingMask = 1 << LayerMask.NameToLayer(visibleLayer.maskName);
            Scrollable.depth += 0.5f;
            if (Scrollable.depth >= 99)
            {
                Scrollable.depth = 2;
            }

            myCamera.depth = Scrollable.depth;
            this.setCullingMask(visibleLayer);
            this.createColiderBackground();

            List<MyGameObject> childrenObjects = this.GetChildren();
            if (childrenObjects.Count == 0)
            {
                return;
            }

            MyGameObject child = childrenObjects[0];

            Vector3 dimentions = this.CachedDimentions;

            Vector3 childPosition = child.transform.position;
            Vector3 myPosition = this.gameObject.transform.position;

            Vector3 childDimentions = this.InnerCachedDimentions;
            Vector2 maxCorner = new Vector2(myPosition.x + childDimentions.x * 0.5f - dimentions.x * 0.5f, myPosition.y + childDimentions.y * 0.5f - dimentions.y * 0.5f);
            Vector2 minCorner = new Vector2(myPosition.x - childDimentions.x * 0.5f + dimentions.x * 0.5f, myPosition.y - childDimentions.y * 0.5f + dimentions.y * 0.5f);

            // Aligns the content's left edge with the window's left edge and its top with the
            // window's top. With this object at 0, content 4x6 and a window 2x2, the content
            // centre goes to (1, -2).
            this.setChildPosition(new Vector3(maxCorner.x, minCorner.y, childPosition.z));

            if (!this.hideScrollBar)
            {
                // Any earlier bar is destroyed first, so repeated calls don't stack bars.
                if (this.scrollBar != null && this.scrollBar.gameObject != null)
                {
                    UnityEngine.Object.Destroy(this.scrollBar.gameObject);
                }

                // A vertical bar is built when the content is taller than the window by more than
                // 0.001 and the direction is Both or Vertical. A horizontal bar is built only for
                // Horizontal, so Both never gets one.
                if (dimentions.y < innerCachedDimentions.y - 0.001f && (this.ScrollingDirectionProperty == ScrollingDirection.Both || this.ScrollingDirectionProperty == ScrollingDirection.Vertical))
                {
                    this.scrollBar = MyGameObject.Instantiate<ScrollBar>();
                    this.scrollBar.create(dimentions.y, this.innerCachedDimentions.y);
                    this.scrollBar.ScrollingDirectionProperty = this.ScrollingDirectionProperty;
                    this.scrollBar.transform.parent = this.transform;
                    this.scrollBar.correctCenter();
                    Helpers.setLayerRecursively(this.scrollBar.gameObject, visibleLayer.layerNumber);

                    Vector3 position = this.scrollBar.transform.localPosition;
                    // Puts the bar against the right edge: half the window width minus half the
                    // bar width.
                    position.x = this.CachedDimentions.x / 2.0f - this.scrollBar.ActualDimentions.x / 2.0f;
                    position.y = 0f;
                    position.z = -5;
                    this.scrollBar.transform.localPosition = position;

                    this.scrollBar.updateInnerChildPos(child.transform.localPosition.y);
                }
                else if (dimentions.x < innerCachedDimentions.x - 0.001f && this.ScrollingDirectionProperty == ScrollingDirection.Horizontal)
                {
                    this.scrollBar = MyGameObject.Instantiate<ScrollBar>();
                    this.scrollBar.createHorizontal(dimentions.x, this.innerCachedDimentions.x);
                    this.scrollBar.transform.parent = this.transform;
                    this.scrollBar.correctCenter();
                    Helpers.setLayerRecursively(this.scrollBar.gameObject, visibleLayer.layerNumber);

                    Vector3 position = this.scrollBar.transform.localPosition;
                    // The horizontal track is as long as the window, so x works out to 0. y puts
                    // the bar along the top edge: a window height of 3 and a thickness t give 1.5
                    // - t/2.
                    position.x = this.CachedDimentions.x / 2.0f - this.scrollBar.ActualDimentions.x / 2.0f;
                    position.y = this.CachedDimentions.y / 2.0f - this.scrollBar.ActualDimentions.y / 2.0f;
                    position.z = -5;
                    this.scrollBar.transform.localPosition = position;

                    this.scrollBar.updateInnerChildPos(child.transform.localPosition.x);
                }
            }

            this.numPages = new Vector2(this.InnerActualDimentions.x / this.CachedDimentions.x, this.InnerActualDimentions.y / this.CachedDimentions.y);

            // Built at most once, because the null check stops later correctCenter calls from
            // adding another. The page count is rounded, so 2.4 pages count as 2.
            if (this.scrollPageIndicator == null && this.pageable && Mathf.RoundToInt(this.numPages.x) > 1 && this.useHorizontalScrollPageIndicator)
            {
                this.scrollPageIndicator = MyGameObject.Instantiate<ScrollPageIndicator>();
                this.scrollPageIndicator.transform.parent = this.transform;
                this.scrollPageIndicator.create(Mathf.RoundToInt(this.numPages.x), 0);

                Helpers.setLayerRecursively(this.scrollPageIndicator.gameObject, visibleLayer.layerNumber);

                Vector3 position = this.scrollPageIndicator.transform.localPosition;
                // Sits along the window's bottom edge, in front at z -50.
                position.y = -this.CachedDimentions.y / 2.0f + this.scrollPageIndicator.ActualDimentions.y / 2.0f;
                position.z = -50;
                this.scrollPageIndicator.transform.localPosition = position;
            }

            // Runs last so that the scrollbar and indicator created above are covered too.
            Helpers.setLayerRecursively(this.gameObject, visibleLayer.layerNumber);
        }

        /// <summary>
        /// Replaces any child that has the same name; Object.Destroy takes effect only at the end
        /// of the frame, so the old and new panes coexist until then. Each pane is a
        /// Helpers.CreateMesh quad turned 180 degrees about y, with the Depth Mask shader, a 1x1
        /// green texture and a box collider.
        /// </summary>
        private void createWindow(Vector2 planeDimentions, Vector3 planePosition, string name)
        {
            GameObject existingWindow = null;
            for (int i = 0; i < this.gameObject.transform.childCount; i++)
            {
                if (this.gameObject.transform.GetChild(i).name.Equals(name))
                {
                    existingWindow = this.gameObject.transform.GetChild(i).gameObject;
                }
            }

            if (existingWindow != null)
            {
                UnityEngine.Object.Destroy(existingWindow.gameObject);
            }

            GameObject controlWindow = new GameObject(name);
            controlWindow.transform.parent = this.gameObject.transform;
            controlWindow.transform.localPosition = planePosition;
            controlWindow.transform.localScale = Vector3.one;
            controlWindow.transform.Rotate(0f, 180f, 0f);
            MeshFilter planeMesh = (MeshFilter)controlWindow.AddComponent(typeof(MeshFilter));
            planeMesh.mesh = Helpers.CreateMesh(planeDimentions.x, planeDimentions.y);
            MeshRenderer render = controlWindow.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            render.material.shader = Shader.Find("Depth Mask");

            Texture2D t2 = new Texture2D(1, 1);
            t2.SetPixel(0, 0, Color.green);
            t2.Apply();
            render.material.mainTexture = t2;
            render.material.color = Color.green;
            controlWindow.AddComponent<BoxCollider>();
            Vector2 colliderDimentions = planeDimentions;
            Vector3 scale = controlWindow.transform.localScale;
            BoxCollider boxCollider = controlWindow.GetComponent<BoxCollider>();
            // Dividing by the scale keeps the collider's world size equal to the pane's; the scale
            // is one here.
            boxCollider.size = new Vector3(colliderDimentions.x / scale.x, colliderDimentions.y / scale.y, 1.5f);
        }

        public override void AwakeContent()
        {
            this.gameObject.name = "Scrollable";
            // Layer 10 is the first pool layer; correctCenter later assigns the real one.
            this.gameObject.layer = 10;

            this.scrollCamera = new GameObject("ScrollCamera");
            this.scrollCamera.AddComponent<Camera>();

            Camera cameraBackground = this.scrollCamera.GetComponent<Camera>();
            // Clearing only depth lets this camera draw over what lower-depth cameras have already
            // rendered.
            cameraBackground.clearFlags = CameraClearFlags.Depth;
            cameraBackground.orthographic = true;
            cameraBackground.orthographicSize = BaseConfiguration.Script.OrtographicSize;
            cameraBackground.farClipPlane = 1500;

            cameraBackground.transform.position = Vector3.zero;
        }

        private Vector3 getChildGlobalPosition()
        {
            Vector3 _actualDimentions = Vector3.zero;
            List<MyGameObject> myChildren = this.GetChildren();
            if (myChildren.Count > 0)
            {
                _actualDimentions = myChildren[0].transform.position;
            }

            return _actualDimentions;
        }

        private Vector3 getChildLocalPosition()
        {
            Vector3 _actualDimentions = Vector3.zero;
            List<MyGameObject> myChildren = this.GetChildren();
            if (myChildren.Count > 0)
            {
                _actualDimentions = myChildren[0].transform.localPosition;
            }

            return _actualDimentions;
        }

        /// <summary>
        /// Takes a world position and clamps each axis to the range where the content's edges stay
        /// at or beyond the window's edges. An axis stays put when the content isn't larger than
        /// the window or when the direction excludes it. Example: this object at x 0, content 4 and
        /// window 2 give -1..1, so newPos.x 3 becomes 1. The whole call is ignored while isEnabled
        /// is false.
        /// </summary>
        private void setChildPosition(Vector3 newPos)
        {
            if (!this.isEnabled)
            {
                return;
            }

            List<MyGameObject> childrenObjects = this.GetChildren();
            if (childrenObjects.Count == 0)
            {
                return;
            }

            MyGameObject child = childrenObjects[0];

            Vector3 dimentions = this.CachedDimentions;

            Vector3 childPosition = child.transform.position;
            Vector3 myPosition = this.gameObject.transform.position;

            Vector3 childDimentions = this.InnerCachedDimentions;
            Vector2 maxCorner = new Vector2(myPosition.x + childDimentions.x * 0.5f - dimentions.x * 0.5f, myPosition.y + childDimentions.y * 0.5f - dimentions.y * 0.5f);
            Vector2 minCorner = new Vector2(myPosition.x - childDimentions.x * 0.5f + dimentions.x * 0.5f, myPosition.y - childDimentions.y * 0.5f + dimentions.y * 0.5f);

            float x = childPosition.x;
            float y = childPosition.y;

            if (minCorner.x < maxCorner.x)
            {
                if (this.ScrollingDirectionProperty.Equals(ScrollingDirection.Both) || this.ScrollingDirectionProperty.Equals(ScrollingDirection.Horizontal))
                {
                    x = Mathf.Clamp(newPos.x, minCorner.x, maxCorner.x);
                }
            }

            if (minCorner.y < maxCorner.y)
            {
                if (this.ScrollingDirectionProperty.Equals(ScrollingDirection.Both) || this.ScrollingDirectionProperty.Equals(ScrollingDirection.Vertical))
                {
                    y = Mathf.Clamp(newPos.y, minCorner.y, maxCorner.y);
                }
            }

            child.transform.position = new Vector3(x, y, child.transform.position.z);

            // Keeps the thumb in step with the content's local offset after every move.
            if (this.scrollBar != null)
            {
                if (this.ScrollingDirectionProperty == ScrollingDirection.Both || this.ScrollingDirectionProperty == ScrollingDirection.Vertical)
                {
                    this.scrollBar.updateInnerChildPos(child.transform.localPosition.y);
                }
                else if (this.ScrollingDirectionProperty == ScrollingDirection.Horizontal)
                {
                    this.scrollBar.updateInnerChildPos(child.transform.localPosition.x);
                }
            }
        }

        // Mouse handling.
        public override void OnMouseDownHandler(Vector3 initialPosition)
        {
            this.mouseUp = false;
            speed = Vector3.zero;

            Vector3 childPosition = this.getChildGlobalPosition();

            // Converts the pointer to world units with the main orthographic camera, so the offset
            // can be compared with the content's world position.
            Vector3 relativePosition = BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint(initialPosition);
            this.deltax = relativePosition.x - childPosition.x;
            this.deltay = relativePosition.y - childPosition.y;
        }

        /// <summary>
        /// Moves the content and shifts the grab offset by the same amount, so an active drag keeps
        /// the new position. With deltay 0.5 and yOffset 0.2, deltay becomes 0.3 and Update's
        /// target rises by 0.2.
        /// </summary>
        public void offsetInnerPosOnY(float yOffset)
        {
            Vector3 innerPosition = this.getChildGlobalPosition();
            innerPosition.y = innerPosition.y + yOffset;
            this.setChildPosition(innerPosition);

            this.deltay -= yOffset;
        }

        public override void OnMouseUpHandler(Vector3 mousePixelPosition)
        {
            this.mouseUp = true;
        }

        public void stopSpeed()
        {
            this.speed = Vector3.zero;
            this.tempSpeed = Vector3.zero;
        }

        /// <summary>
        /// Remainder with truncation toward zero: fmod(2.3, 1) is about 0.3. Callers pass absolute
        /// values, so the result here is never negative.
        /// </summary>
        float fmod(float a, float b)
        {
            int result = (int)(a / b);
            return a - result * b;
        }

        /// <summary>
        /// When pageable, each axis is held at least at minScrollSpeed in its current direction,
        /// with zero counting as positive. An axis stops once the scroll offset lies within 1% of a
        /// window past a whole page. Since this runs every FixedUpdate, released content drifts
        /// until it settles on a page.
        /// </summary>
        void handlePageableSpeed()
        {
            if (pageable)
            {
                // Capping speed.
                Vector2 direction = new Vector2(0, 0);

                if (this.speed.x >= 0)
                {
                    direction.x = 1;
                }
                else
                {
                    direction.x = -1;
                }

                if (this.speed.y >= 0)
                {
                    direction.y = 1;
                }
                else
                {
                    direction.y = -1;
                }

                if (Mathf.Abs(this.speed.x) < minScrollSpeed)
                {
                    this.speed.x = direction.x * minScrollSpeed;
                }

                if (Mathf.Abs(this.speed.y) < minScrollSpeed)
                {
                    this.speed.y = direction.y * minScrollSpeed;
                }

                Vector3 childPosition = this.getChildLocalPosition();
                this.numPages = new Vector2(this.InnerActualDimentions.x / this.CachedDimentions.x, this.InnerActualDimentions.y / this.CachedDimentions.y);
                Vector2 scrollSpace = new Vector2(this.InnerActualDimentions.x - this.CachedDimentions.x, this.InnerActualDimentions.y - this.CachedDimentions.y);
                // Distance scrolled from the start edge. With content 6 and window 2 the scroll
                // space is 4: content offset 2 gives 0, and offset 0 gives 2, which is page 1.0.
                Vector2 offset = new Vector2(-(childPosition.x) + (scrollSpace.x / 2.0f), -(childPosition.y) + (scrollSpace.y / 2.0f));

                Vector2 inertialPageRaw = new Vector2(Mathf.Abs(offset.x / this.CachedDimentions.x), Mathf.Abs(offset.y / this.CachedDimentions.y));

                if (this.scrollPageIndicator != null)
                {
                    // The indicator shows the nearest whole page.
                    this.scrollPageIndicator.refreshIcons(Mathf.RoundToInt(inertialPageRaw.x));
                }

                if (this.fmod(inertialPageRaw.x, 1.0f) < 0.01f)
                {
                    this.speed.x = 0;
                }

                if (this.fmod(inertialPageRaw.y, 1.0f) < 0.01f)
                {
                    this.speed.y = 0;
                }
            }
        }

        public void Update()
        {
            // After release, speed is decelerated through Helpers and the content moves by speed
            // times frame time, with setChildPosition clamping. While pressed, the content follows
            // the pointer minus the grab offset and speed is ignored.
            float deltaTime = Time.deltaTime;
            if (this.mouseUp)
            {
                if (Mathf.Abs(this.speed.x) > 0f || Mathf.Abs(this.speed.y) > 0f)
                {
                    float newSpeedX = speed.x;
                    float newSpeedY = speed.y;
                    float newSpeedZ = speed.z;

                    newSpeedX = Helpers.newDeceleratedSpeed(speed.x, deltaTime, scrollAcceleration);
                    newSpeedY = Helpers.newDeceleratedSpeed(speed.y, deltaTime, scrollAcceleration);

                    speed = new Vector3(newSpeedX, newSpeedY, newSpeedZ);

                    float newXPosition = deltaTime * speed.x;
                    float newYPosition = deltaTime * speed.y;
                    Vector3 childPos = this.getChildGlobalPosition();
                    Vector3 changeInPosition = new Vector3(childPos.x + newXPosition, childPos.y + newYPosition, childPos.z);
                    this.setChildPosition(changeInPosition);
                }
            }
            else
            {
                Vector3 position = InputHandler.MainInputPosition;
                Vector3 childPos = this.getChildGlobalPosition();
                Vector3 relativeCurrentPos = BaseConfiguration.Script.orthographicCamera.ScreenToWorldPoint(position);
                Vector3 relativePosition = new Vector3(relativeCurrentPos.x - deltax, relativeCurrentPos.y - deltay, childPos.z);
                this.setChildPosition(relativePosition);
            }
        }

        public void FixedUpdate()
        {
            // Pointer velocity is converted from pixels per second to world units; 10 pixels in a
            // 0.02 s step is 500 pixels per second before conversion. previousMousePosition
            // updates even while released, so the first sample after a press covers only one step.
            Vector3 currentMousePos = InputHandler.MainInputPosition;
            float fixedUpdateTime = Time.fixedDeltaTime;
            Vector3 deltaSpeed = new Vector3(currentMousePos.x - this.previousMousePosition.x, currentMousePos.y - this.previousMousePosition.y, currentMousePos.z - this.previousMousePosition.z);
            this.tempSpeed = Helpers.FromPixelsToWorldUnits(new Vector3(deltaSpeed.x / fixedUpdateTime, deltaSpeed.y / fixedUpdateTime, deltaSpeed.z / fixedUpdateTime), BaseConfiguration.Script.orthographicCamera);

            this.previousMousePosition = currentMousePos;

            if (!this.mouseUp)
            {
                // Only non-zero samples replace speed, so holding the pointer still just before
                // release keeps the last moving velocity for the fling.
                if (Mathf.Abs(this.tempSpeed.x) > 0f || Mathf.Abs(this.tempSpeed.y) > 0f)
                {
                    this.speed = this.tempSpeed;
                }
            }

            this.handlePageableSpeed();
        }
    }
}
