/*
 * Shows one image at a time from a list of news items and switches to the next or previous one on
 * a horizontal drag of more than 100 pixels; a release without such a drag opens the item's link.
 * create stores every item in dict by list index but builds only the first image. Each drag builds
 * an incoming altImage and animates both images, either sliding or fading. iTween then calls
 * animationComplete, which replaces the outgoing image with a copy of the incoming one.
 * isAnimating blocks new drags until that swap finishes. sliderAnimation must be set before
 * create, which already uses it for the first image.
 */
namespace Scripts.Controls
{
    using System.Linq;
    using Gui3D;
    using Gui3D.Controls;
    using Scripts.DataModels;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using System;

    /// <summary>
    /// Carousel slider.
    /// </summary>
    public class CarouselSlider : MyGameObject
    {
        /// <summary>
        /// The actual dimentions vector.
        /// </summary>
        private readonly Vector3 imageDimensions = new Vector3(0.7f, 1.4f, 0.1f);

        /// <summary>
        /// Index-to-item map in list order, keys 0..Count-1, used to wrap actualImage in both
        /// directions.
        /// </summary>
        private Dictionary<int, NovedadesModel> dict;

        /// <summary>
        /// originalImage is the image on screen; altImage exists only while a change is animating
        /// and is destroyed in animationComplete.
        /// </summary>
        private Images originalImage;
        private Images altImage;
        /// <summary>
        /// Index into dict of the item being shown; it starts at 0, the first item.
        /// </summary>
        private int actualImage;
        /// <summary>
        /// Set when a change starts and cleared at the end of animationComplete; while it is set,
        /// mouse-up does no swipe handling.
        /// </summary>
        private bool isAnimating = false;

        /// <summary>
        /// World position of originalImage taken just before a change starts; the replacement copy
        /// is put back there.
        /// </summary>
        private Vector3 initialImagePosition = Vector3.zero;

        /// <summary>
        /// The animation time.
        /// </summary>
        private readonly float animationTime = 1f;

        /// <summary>
        /// The x offset.
        /// </summary>
        private readonly float xOffset = 50f;

        /// <summary>
        /// The original tween.
        /// </summary>
        private iTween originalImageiTween;

        /// <summary>
        /// The alt tween.
        /// </summary>
        private iTween altImageiTween;

        /// <summary>
        /// The original label.
        /// </summary>
        private CybenoBlackTextBox originalLabel;

        /// <summary>
        /// The alt label.
        /// </summary>
        private CybenoBlackTextBox altLabel;

        /// <summary>
        /// The fade color.
        /// </summary>
        private Color fadeColor = Color.white;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scripts.Controls.CarouselSlider"/> class.
        /// </summary>
        public CarouselSlider()
            : base()
        {
        }

        /// <summary>
        /// Specifies the Type of animation the slider will have.
        /// </summary>
        public AnimationType sliderAnimation { get; set; }

        /// <summary>
        /// Correct the center.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void correctCenter(bool animated = false)
        {
            // Pins the current image's local y to -0.05 and its label's to -0.7, keeping x and z.
            // base.correctCenter is not called here, so only these two offsets are applied.
            if (this.originalImage != null)
            {
                this.originalImage.transform.localPosition = new Vector3(this.originalImage.transform.localPosition.x,
                                                                            -0.05f,
                                                                            this.originalImage.transform.localPosition.z);


                if (this.originalLabel != null)
                {
                    this.originalLabel.transform.localPosition = new Vector3(this.originalLabel.transform.localPosition.x,
                                                                             -0.7f,
                                                                             this.originalLabel.transform.localPosition.z);
                }
            }
        }

        /// <summary>
        /// Gets the actual dimentions.
        /// </summary>
        /// <value>The actual dimentions.</value>
        public override Vector3 ActualDimentions
        {
            // The reported size is the fixed image size, not the much larger collider added in
            // create.
            get { return this.imageDimensions; }
        }

        /// <summary>
        /// Create the specified images.
        /// </summary>
        /// <param name="images">Images.</param>
        public void create(List<NovedadesModel> images)
        {
            // Every call starts a fresh map, but originalImage is built only if none exists yet.
            this.dict = new Dictionary<int, NovedadesModel>();
            int dictCalc = 0;

            foreach (NovedadesModel image in images)
            {
                // Only the first item becomes a visible image; the rest are loaded when the user
                // drags. Its path is joined to Application.persistentDataPath behind a file:
                // prefix.
                if (this.originalImage == null)
                {
                    this.originalImage = MyGameObject.Instantiate<Gui3D.Controls.Images>();
                    this.originalImage.ActualDimentions = this.imageDimensions;
                    this.originalImage.setBackground("file:" + Application.persistentDataPath + image.path, string.Empty);
                    this.originalImage.menuPlaceHolder = image;
                    this.originalImage.TapEvent += this.tapNovedad;
                    // In Fade mode the first image gets a transparent shader at full alpha, so
                    // later FadeTo calls on its BackgroundPlane can change its alpha. Reading
                    // Renderer.material gives this renderer its own material copy.
                    if (this.sliderAnimation == AnimationType.Fade)
                    {
                        Material material = this.originalImage.transform.Find("BackgroundPlane").gameObject.GetComponent<Renderer>().material;
                        material.shader = Shader.Find("Transparent/Diffuse");
                        this.fadeColor.a = 1;
                        material.color = this.fadeColor;
                        material.SetColor("_Color", this.fadeColor);
                        this.originalImage.transform.Find("BackgroundPlane").gameObject.GetComponent<Renderer>().material = material;
                    }
                }

                dict.Add(dictCalc, image);
                dictCalc++;
            }

            // With an empty list no image or collider is added and originalImage stays null.
            // Otherwise a box collider on the carousel itself covers the image plus margins: width
            // 0.7 + 50 = 50.7, height 1.4 + 30 = 31.4, centred at z -10.
            if (images.Count > 0)
            {
                this.AddChildren(this.originalImage);
                BoxCollider boxCollider = this.gameObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(this.ActualDimentions.x + xOffset, originalImage.ActualDimentions.y + 30, 1f);
                boxCollider.center = new Vector3(0f, 0f, -10f);
                this.correctCenter();
            }
        }

        /// <summary>
        /// Tap Novedad.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event data.</param>
        private void tapNovedad(MyGameObject sender, System.EventArgs e)
        {
            // Uses an exact type match, so a subclass of NovedadesModel would not open a link.
            if ((sender.menuPlaceHolder != null && sender.menuPlaceHolder.GetType().Equals(typeof(NovedadesModel))))
            {
                NovedadesModel item = (NovedadesModel)sender.menuPlaceHolder;
                if (item.vinculo != null)
                {
                    if (!item.vinculo.StartsWith("http"))
                    {
                        item.vinculo = "http://" + item.vinculo;
                    }

                    Application.OpenURL(item.vinculo);
                }
            }
        }

        /// <summary>
        /// Raises the mouse up handler event.
        /// </summary>
        /// <param name="mousePixelPosition">Mouse pixel position.</param>
        public override void OnMouseUpHandler(Vector3 mousePixelPosition)
        {
            // The base handler runs even during an animation; only the swipe handling below is
            // skipped.
            base.OnMouseUpHandler(mousePixelPosition);
            if (isAnimating)
            {
                return;
            }

            // Only the x component decides. More than 100 pixels positive shows the next item,
            // less than -100 shows the previous one, and anything in between is a tap. Example:
            // 150 gives Left, -150 gives Right, 40 gives None.
            Vector3 deltaPositionLatest = mousePixelPosition - InputHandler.MainInputPosition;

            MouseDirection mouseDirection;

            if (deltaPositionLatest.x > 100)
            {
                mouseDirection = MouseDirection.Left;
            }
            else if (deltaPositionLatest.x < -100)
            {
                mouseDirection = MouseDirection.Right;
            }
            else
            {
                mouseDirection = MouseDirection.None;
            }

            if (mouseDirection == MouseDirection.Left)
            {
                this.altImage = StaticGrid.Instantiate<Images>();
                // Advances and wraps: with 3 items, index 2 becomes 3, which is reset to 0.
                this.actualImage++;
                if (dict != null)
                {
                    this.altImage.ActualDimentions = this.imageDimensions;
                    if (this.actualImage >= dict.Count)
                    {
                        this.actualImage = 0;
                    }
                    this.altImage.menuPlaceHolder = this.dict[this.actualImage];
                    // Items whose path starts with http are shown with a local placeholder texture
                    // instead of a file path.
                    if (this.dict[this.actualImage].path.StartsWith("http"))
                    {
                        this.altImage.setBackground("Textures/ElrevanTextures/Navigation/iconFotoLat", true);
                    }
                    else
                    {
                        this.altImage.setBackground("file:" + Application.persistentDataPath + this.dict[this.actualImage].path);
                    }
                }
                this.altImage.TapEvent += this.tapNovedad;
                this.AddChildren(this.altImage);
                // For Move, the incoming image starts xOffset (50) to the right of the current one
                // so it can slide in; for Fade it is placed on top of it.
                if (this.sliderAnimation == AnimationType.Move)
                {
                    this.altImage.transform.localPosition = new Vector3(this.originalImage.transform.localPosition.x + xOffset, this.originalImage.transform.localPosition.y, this.originalImage.transform.localPosition.z);
                }
                else
                {
                    this.altImage.transform.localPosition = new Vector3(this.originalImage.transform.localPosition.x, this.originalImage.transform.localPosition.y, this.originalImage.transform.localPosition.z);
                }
            }
            else if (mouseDirection == MouseDirection.Right)
            {
                this.altImage = StaticGrid.Instantiate<Images>();
                if (dict != null)
                {
                    this.altImage.ActualDimentions = this.imageDimensions;
                    // Postfix decrement, so the test sees the old value. With 3 items, index 0
                    // passes the test and is set to 2; index 2 fails it and is left at 1 by the
                    // decrement.
                    if ((this.actualImage--) <= 0)
                    {
                        this.actualImage = dict.Count - 1;
                    }
                    this.altImage.menuPlaceHolder = this.dict[this.actualImage];
                    if (this.dict[this.actualImage].path.StartsWith("http"))
                    {
                        this.altImage.setBackground("Textures/ElrevanTextures/Navigation/iconFotoLat", true);
                    }
                    else
                    {
                        this.altImage.setBackground("file:" + Application.persistentDataPath + this.dict[this.actualImage].path);
                    }
                }
                this.altImage.TapEvent += this.tapNovedad;
                this.AddChildren(this.altImage);
                if (this.sliderAnimation == AnimationType.Move)
                {
                    // Mirrors the Left case: for Move, the incoming image starts 50 to the left.
                    this.altImage.transform.localPosition = new Vector3(this.originalImage.transform.localPosition.x - xOffset, this.originalImage.transform.localPosition.y, this.originalImage.transform.localPosition.z);
                }
                else
                {
                    this.altImage.transform.localPosition = new Vector3(this.originalImage.transform.localPosition.x, this.originalImage.transform.localPosition.y, this.originalImage.transform.localPosition.z);
                }
            }

            if (mouseDirection == MouseDirection.None)
            {
                // A tap hit-tests with Input.mousePosition rather than the handler's argument.
                // Every Images component under the ray gets tapNovedad, so overlapping images each
                // open their link.
                Ray ray = BaseConfiguration.Script.orthographicCamera.ScreenPointToRay(Input.mousePosition);

                RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);

                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.gameObject.GetComponent<Images>())
                    {
                        Images img = hit.collider.gameObject.transform.GetComponent<Images>();
                        this.tapNovedad(img, null);
                    }
                }
            }
            else
            {
                // In Fade mode the incoming image starts fully transparent, so it can be faded in
                // over the current one.
                if (this.sliderAnimation == AnimationType.Fade)
                {
                    Material material = this.altImage.transform.Find("BackgroundPlane").gameObject.GetComponent<Renderer>().material;
                    material.shader = Shader.Find("Transparent/Diffuse");
                    this.fadeColor.a = 0;
                    material.color = this.fadeColor;
                    material.SetColor("_Color", fadeColor);
                    this.altImage.transform.Find("BackgroundPlane").gameObject.GetComponent<Renderer>().material = material;
                }

                // Saved before the tweens move originalImage, so animationComplete can put the
                // replacement where the current image started.
                this.initialImagePosition = this.originalImage.transform.position;

                this.isAnimating = true;
                // The outgoing image moves to the mirror of the incoming image's start. Example:
                // with originalImage at x 0 and a Left drag, altImage starts at 50, so the current
                // image slides to -50 while the new one slides to 0.
                float newPos = this.altImage.transform.localPosition.x * -1;
                if (this.sliderAnimation == AnimationType.Move)
                {
                    iTween.MoveTo(this.altImage.gameObject,
                                  new Hashtable()
                    {
                        { "x", this.originalImage.transform.localPosition.x },
                        { "islocal", true },
                        { "time", this.animationTime },
                        { "easetype", iTween.EaseType.easeInOutQuad }
                    });
                    // iTween adds its component when the tween starts, so it can be read back here
                    // and destroyed when the change completes.
                    this.altImageiTween = this.altImage.gameObject.GetComponent<iTween>();
                }
                else
                {
                    iTween.FadeTo(this.altImage.transform.FindChild("BackgroundPlane").gameObject, new Hashtable()
                    {
                        {"alpha", 0f},
                        {"amount", 1f},
                        {"NamedValueColor", iTween.NamedValueColor._Color},
                        {"includechildren", false},
                        {"time", this.animationTime},
                        {"easetype", iTween.EaseType.easeInOutQuad }
                    });
                    this.altImageiTween = this.altImage.transform.FindChild("BackgroundPlane").gameObject.GetComponent<iTween>();
                }

                // Only the outgoing image's tween names animationComplete as its callback, so the
                // swap runs once per change. iTween calls it by name on this gameObject, so
                // renaming the method would stop the swap and leave isAnimating set.
                if (this.sliderAnimation == AnimationType.Move)
                {
                    iTween.MoveTo(this.originalImage.gameObject, new Hashtable()
                    {
                        { "x", newPos},
                        { "islocal", true },
                        { "time", this.animationTime },
                        { "easetype", iTween.EaseType.easeInOutQuad },
                        { "oncomplete", "animationComplete" },
                        { "oncompletetarget", this.gameObject },
                    });
                    this.originalImageiTween = this.originalImage.gameObject.GetComponent<iTween>();
                }
                else
                {
                    // Both FadeTo calls target the BackgroundPlane child, which is where the
                    // Fade-mode material was prepared, and they pass opposite alpha and amount
                    // values.
                    iTween.FadeTo(this.originalImage.transform.FindChild("BackgroundPlane").gameObject,
                                  new Hashtable()
                    {
                        { "alpha", 1f},
                        { "amount", 0f},
                        { "time", this.animationTime },
                        { "NamedValueColor", iTween.NamedValueColor._Color},
                        { "includechildren", false},
                        { "easetype", iTween.EaseType.easeInOutQuad },
                        { "oncomplete", "animationComplete" },
                        { "oncompletetarget", this.gameObject }
                    });
                    this.originalImageiTween = this.originalImage.transform.FindChild("BackgroundPlane").gameObject.GetComponent<iTween>();
                }
            }
        }

        /// <summary>
        /// Animations the complete.
        /// </summary>
        private void animationComplete()
        {
            // This stops the running iTweens of both images only. Errors are ignored
            // so the cleanup still runs.
            try
            {
                iTween.Stop(this.originalImage.gameObject, true);
                iTween.Stop(this.altImage.gameObject, true);
            }
            catch (Exception)
            {
            }

            // The tween components stored at the start are removed at once, so neither object
            // copied below carries a running tween.
            if (this.originalImageiTween != null)
            {
                DestroyImmediate(this.originalImageiTween);
                this.originalImageiTween = null;
            }

            if (this.altImageiTween != null)
            {
                DestroyImmediate(this.altImageiTween);
                this.altImageiTween = null;
            }

            // The outgoing image and its label are destroyed. The incoming image is then copied,
            // because altImage itself is destroyed further down.
            this.RemoveChildren(this.originalImage);

            if (this.originalLabel != null)
            {
                this.RemoveChildren(this.originalLabel);
                DestroyImmediate(this.originalLabel.gameObject);
                this.originalLabel = null;
            }

            if (this.originalImage.GetComponent<iTween>())
            {
                DestroyImmediate(this.originalImage.GetComponent<iTween>());
            }

            DestroyImmediate(this.originalImage.gameObject);

            this.originalImage = null;

            if (this.altImage.GetComponent<iTween>())
            {
                DestroyImmediate(this.altImage.GetComponent<iTween>());
            }

            // iTween components are stripped from both the source and the copy. The copy then
            // takes the world position saved at the start, the incoming image's size and item, and
            // a collider resized to match.
            GameObject newObj = Instantiate(this.altImage.gameObject) as GameObject;

            if (newObj.GetComponent<iTween>())
            {
                DestroyImmediate(newObj.GetComponent<iTween>());
            }

            this.originalImage = newObj.GetComponent<Images>();
            this.originalImage.transform.position = this.initialImagePosition;
            this.originalImage.ActualDimentions = this.altImage.ActualDimentions;
            this.originalImage.menuPlaceHolder = this.altImage.menuPlaceHolder;
            this.originalImage.correctColliderSize();

            // A label on the incoming image is copied the same way and attached to the new current
            // image.
            if (this.altLabel != null)
            {
                newObj = Instantiate(this.altLabel.gameObject) as GameObject;
                this.originalLabel = newObj.GetComponent<CybenoBlackTextBox>();
                this.originalLabel.transform.position = this.altLabel.transform.position;
                this.originalImage.AddChildren(this.originalLabel);
                this.RemoveChildren(this.altLabel);
                DestroyImmediate(this.altLabel.gameObject);
                this.altLabel = null;
            }

            // Ends with a single image again: altImage is destroyed and cleared, the copy is added
            // as the current child, isAnimating is released, and correctCenter restores the fixed
            // y offsets.
            this.RemoveChildren(this.altImage);
            DestroyImmediate(this.altImage.gameObject);
            this.altImage = null;
            this.AddChildren(this.originalImage);
            this.isAnimating = false;
            this.correctCenter();
        }

        /// <summary>
        /// Animation type (Move or Fade).
        /// </summary>
        public enum AnimationType
        {
            /// <summary>
            /// Move Animation.
            /// </summary>
            Move,

            /// <summary>
            /// Fade Animation.
            /// </summary>
            Fade
        }

        /// <summary>
        /// The direction of the swipe.
        /// </summary>
        private enum MouseDirection
        {
            /// <summary>
            /// Left means the pointer moved right by more than 100 pixels and shows the next item;
            /// Right is the opposite and shows the previous one; None is handled as a tap.
            /// </summary>
            Left,
            Right,
            None
        }
    }
}
