/*
 * Builds an animated horizontal progress bar. create (or createInfinite and createFree, which pass
 * zero and mark the bar as infinite) lays out optional side labels, a border, a white bar sized to
 * the percentage and a pivot object. Ordinary bars also get a particle effect, a point light and a
 * centred percentage label. correctCenter must run after create, because it reads the bar, pivot
 * and texture that create stores; it hangs the bar's plane under the pivot and collapses the pivot
 * to zero width. Update waits until the bar's collider enters the orthographic camera's view, then
 * grows the pivot once with iTween, and updateLabel follows each step, counting the label up and,
 * at full width, starting a looping flare.
 */
using Gui3D.Base;
using UnityEngine;
using System;
using System.Collections;

namespace Gui3D.Controls
{
    public class PercentageBar : MyGameObject
    {
        /// <summary>
        /// Public so the percentage text can be read or replaced. Only ordinary (non-infinite) bars
        /// create one in create, and updateLabel and correctCenter skip it when null.
        /// </summary>
        public CybenoBlackTextBox label;
        /// <summary>
        /// Seconds the pivot takes to grow from zero to full width; it is also used as the length
        /// of each flare sweep.
        /// </summary>
        private readonly float animationTime = 1.5f;
        private readonly float delayTime = 0.25f;

        /// <summary>
        /// Parent of the bar's plane. Because it sits on the mesh's first vertex, scaling it on x
        /// stretches the bar from that edge rather than from its centre.
        /// </summary>
        private GameObject pivot;

        private GameObject horizontalBar;

        /// <summary>
        /// The value after clamping in create. It scales the label, so the label counts up to this
        /// number, not to 100.
        /// </summary>
        private int percentage;

        /// <summary>
        /// Set when the collider is seen inside the camera frustum and cleared straight away, so it
        /// only lasts for the frame that starts the animation.
        /// </summary>
        private bool draw;

        /// <summary>
        /// Latch that stops the grow animation from starting more than once, even if the bar leaves
        /// the view and comes back.
        /// </summary>
        private bool done;

        private Collider anObjCollider;

        /// <summary>
        /// Frustum planes of the orthographic camera, captured once in correctCenter; later camera
        /// moves are not reflected here.
        /// </summary>
        private Plane[] planes;

        private GameObject particleSystem;

        private Images infiniteLogo;

        /// <summary>
        /// True for bars made by createInfinite or createFree. create then skips the particles,
        /// light and label, and updateLabel adds no flare.
        /// </summary>
        private bool isInfinite;

        private EmptySpace bar;

        private string barTexture;

        public PercentageBar()
        {

        }

        public override void AwakeContent()
        {
            gameObject.name = "PercentageBar";
        }

        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            //Set the collider
            this.anObjCollider = gameObject.GetComponentInChildren<Collider>();
            // Update tests the collider against these planes and does nothing until both are set
            // here.
            this.planes = GeometryUtility.CalculateFrustumPlanes(BaseConfiguration.Script.orthographicCamera);
            //Set the pivot
            MeshFilter meshFilter = (MeshFilter)horizontalBar.gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                Mesh mesh = meshFilter.mesh;
                if (mesh != null && mesh.vertices.Length > 0)
                {
                    // Placing the pivot on the first vertex makes it the anchor edge of the bar.
                    // The particle effect is moved to the negated x of that vertex, so it sits
                    // mirrored on the other side.
                    this.pivot.transform.localPosition = mesh.vertices[0];
                    if (particleSystem != null)
                    {
                        this.particleSystem.transform.localPosition = new Vector3(mesh.vertices[0].x * -1, particleSystem.transform.localPosition.y, particleSystem.transform.localPosition.z);
                    }
                    // The white plane made in create is replaced with the bar texture. The new
                    // plane is taken as horizontalBar and parented under the pivot so that it
                    // follows the pivot's scale.
                    this.bar.setBackground(barTexture);
                    this.horizontalBar = bar.backgroundPlaneGo;
                    this.horizontalBar.transform.parent = pivot.transform;
                }

                if (this.anObjCollider != null)
                {
                    // The bar starts at zero width, ready for Update to grow it. Without a
                    // collider the pivot keeps its default scale, because Update would never start
                    // the animation.
                    this.pivot.transform.localScale = new Vector3(0.00f, 1, 1);
                    if (this.label != null)
                    {
                        this.label.Text = "0%";
                    }
                }
            }
            if (this.infiniteLogo != null)
            {
                // Keeps the logo's x position but centres it vertically and pulls it forward to z
                // -3 in local space.
                this.infiniteLogo.transform.localPosition = new Vector3(this.infiniteLogo.transform.localPosition.x, 0, -3);
            }
        }

        void Update()
        {
            // Nothing happens until correctCenter has captured the planes and found a collider.
            if (this.planes == null || this.anObjCollider == null)
            {
                return;
            }
            if (GeometryUtility.TestPlanesAABB(this.planes, this.anObjCollider.bounds))
            {
                this.draw = true;
            }

            if (!this.draw)
            {
                return;
            }
            //Make ONLY ONCE
            if (this.done)
            {
                return;
            }
            if (this.draw)
            {
                this.draw = false;
                if (!this.done)
                {
                    // Marks the animation as started before scheduling it. The ScaleAdd below adds
                    // 1 to the pivot's x scale (0 to 1) over animationTime after delayTime, and
                    // calls updateLabel on every tween step and once more on completion.
                    this.done = true;

                    // Only ordinary bars with a percentage above zero have this effect, and it has
                    // been inactive until now.
                    if (particleSystem != null)
                    {
                        ParticleEmitter[] particleEmitters = this.particleSystem.GetComponentsInChildren<ParticleEmitter>(true);
                        if (particleEmitters.Length > 0)
                        {
                            particleEmitters[0].emit = true;
                        }
                        this.particleSystem.SetActive(true);
                    }

                    //Animate the pivot
                    iTween.ScaleAdd(pivot, new Hashtable() {
            {"x",1f},
            {"time", animationTime},
            {"delay",delayTime},
            {"easetype", iTween.EaseType.easeInOutQuad},
            {"onupdate", "updateLabel"},
            {"onupdatetarget", this.gameObject},
			{"oncomplete", "updateLabel"},
			{"oncompletetarget", this.gameObject}
        });
                }
            }
        }

        private void updateLabel()
        {
            // Integer arithmetic truncates. With percentage 80 and scale 0.5, (int)(0.5*100) is 50
            // and 80*50/100 is 40, so the label reads 40%; at a scale of 1 it equals the stored
            // percentage.
            int currentValue = percentage * (int)(this.pivot.transform.localScale.x * 100) / 100;
            if (this.label != null)
            {
                this.label.Text = currentValue + "%";
            }
            if (particleSystem != null)
            {
                ParticleEmitter p = particleSystem.GetComponentInChildren<ParticleEmitter>();
                if (p != null)
                {
                    // The emission limit is multiplied down on each step rather than set from a
                    // base value, so it shrinks faster than the scale grows and becomes zero at
                    // full width.
                    p.maxEmission = p.maxEmission * (1f - this.pivot.transform.localScale.x);
                }
            }
            if (this.pivot.transform.localScale.x >= 1f && this.particleSystem != null)
            {
                // The effect is destroyed after a 1.5 second delay once the pivot reaches full
                // width.
                Destroy(this.particleSystem, 1.5f);
            }

            // Only ordinary bars with a non-zero value get the flare: a small plane under the
            // pivot near the top of the bar, hidden until its sweep begins.
            if (this.pivot.transform.localScale.x >= 1f && percentage > 0 && !this.isInfinite)
            {
                EmptySpace bg = MyGameObject.Instantiate<EmptySpace>();
                bg.ActualDimentions = new Vector3(0.04f, 0.04f, 0.04f);
                bg.setBackground(Resources.Load("Materials/graphFlare") as Material);
                bg.correctCenter();
                bg.transform.parent = pivot.transform;
                bg.transform.localPosition = new Vector3(0f, 0.078f, -2f);
                MyGameObject.deactivateGO(bg.backgroundPlaneGo);

				GameObject backgroundGo = bg.gameObject;
				Hashtable moveTable = new Hashtable();
				moveTable.Add("x", bar.ActualDimentions.x);
				moveTable.Add("looptype", iTween.LoopType.loop);
				moveTable.Add("time", animationTime);
				moveTable.Add("easetype", iTween.EaseType.easeInOutQuad);
				// Each sweep moves the flare right by the bar's width and loops. The random start
				// delay of 1 to 15 seconds is rolled again by flareStop after each pass, so flares
				// appear at irregular times.
				moveTable.Add("delay", UnityEngine.Random.Range(1f, 15f));
				moveTable.Add("onstart", "flareStart");
				moveTable.Add("onstarttarget", this.gameObject);
				moveTable.Add("onstartparams", bg);
			    moveTable.Add("oncomplete", "flareStop");
				moveTable.Add("oncompletetarget", this.gameObject);
				moveTable.Add("oncompleteparams", bg);
				iTween.MoveAdd(backgroundGo, moveTable);
            }
        }

        private void flareStart(MyGameObject sender)
        {
            // Called by iTween when a sweep starts, with the flare passed through onstartparams;
            // it shows the flare's plane.
            MyGameObject.activateGO(sender.backgroundPlaneGo);
        }

        private void flareStop(MyGameObject sender)
        {
            // Hides the plane at the end of a pass and gives the flare's tween a new random delay
            // before the next loop.
            MyGameObject.deactivateGO(sender.backgroundPlaneGo);
            iTween tween = sender.GetComponent<iTween>();
			tween.delay = UnityEngine.Random.Range(1f, 15f);
        }

        public void createInfinite(string barTexture, string borderTexture, TextBox leftLabel, TextBox rightLabel, string infinteTexture = null, bool withParticleSystem = true, bool withPointLight = true, bool wide = true)
        {
            // Set before create, so create leaves out the particles, light and label for this bar.
            this.isInfinite = true;
            create(0, barTexture, borderTexture, leftLabel, rightLabel, withParticleSystem, withPointLight, wide);
            // Without a texture no logo is made, and correctCenter skips the logo step.
            if (infinteTexture != null)
            {
                this.infiniteLogo = MyGameObject.Instantiate<Images>();
                this.infiniteLogo.ActualDimentions = new Vector3(0.15f, 0.15f, 0.1f);
                this.infiniteLogo.setBackground(infinteTexture);
                this.AddChildren(infiniteLogo);
            }
        }

        public void createFree(string barTexture, string borderTexture, TextBox label = null, bool withParticleSystem = true, bool withPointLight = true, bool wide = true)
        {
            // Builds the same zero-width infinite bar as createInfinite with no side labels, then
            // adds the given label as a child. That label is not stored in the label field, so
            // updateLabel never changes it.
            this.isInfinite = true;
            create(0, barTexture, borderTexture, null, null, withParticleSystem, withPointLight, wide);
            this.AddChildren(label);
        }

        public void create(int percentage, string barTexture, string borderTexture, TextBox leftLabel, TextBox rightLabel, bool withParticleSystem = true, bool withPointLight = true, bool wide = true)
        {
            // Only the upper bound is clamped; values below zero pass through unchanged.
            if (percentage > 100)
            {
                percentage = 100;
            }
            this.percentage = percentage;
            this.barTexture = barTexture;

            //Screen dimentions
            Vector3 dimentions;
            // With wide the bar uses 85% of the screen's world size, otherwise 80%.
            if (wide)
            {
                dimentions = Helpers.getScreenWorldDimentions() * 0.85f;
            }
            else
            {
                dimentions = Helpers.getScreenWorldDimentions() * 0.8f;
            }

            float height = 0.08f;

            VerticalStack overall = MyGameObject.Instantiate<VerticalStack>();

            // Side labels are added only when both are given. Each takes half the bar width, one
            // left-aligned and one right-aligned.
            if (leftLabel != null && rightLabel != null)
            {
                HorizontalStack labels = MyGameObject.Instantiate<HorizontalStack>();
                labels.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;

                leftLabel.ActualDimentions = new Vector3(dimentions.x * 0.5f, leftLabel.ActualDimentions.y, leftLabel.ActualDimentions.z);
                leftLabel.AligmentMode = CCText.AlignmentMode.Left;
                labels.AddChildren(leftLabel);

                rightLabel.ActualDimentions = new Vector3(dimentions.x * 0.5f, rightLabel.ActualDimentions.y, rightLabel.ActualDimentions.z);
                rightLabel.AligmentMode = CCText.AlignmentMode.Right;
                labels.AddChildren(rightLabel);

                overall.AddChildren(labels);
            }

            VerticalStack stack = MyGameObject.Instantiate<VerticalStack>();
            stack.ActualDimentions = new Vector3(dimentions.x, height, 0.1f);

            EmptySpace border = MyGameObject.Instantiate<EmptySpace>();
            border.name = "Border";
            // The border is 0.01 larger than the stack in width and height, so it frames the bar.
            border.ActualDimentions = new Vector3(stack.ActualDimentions.x + 0.01f, stack.ActualDimentions.y + 0.01f, stack.ActualDimentions.z);
            border.setBackground(borderTexture);
            border.transform.parent = stack.transform;
            border.correctCenter();

            bar = MyGameObject.Instantiate<EmptySpace>();
            // Only the filled part is drawn, and the rest of the width becomes right margin. With
            // a width of 4 and 25%, the bar is 1 wide with a margin of 3.
            bar.ActualDimentions = new Vector3(stack.ActualDimentions.x * (percentage / 100f), height, stack.ActualDimentions.z);
            bar.MarginProperty.Right = dimentions.x * (1f - percentage / 100f);
            // correctCenter reads the first vertex from this white plane before it applies
            // barTexture.
            horizontalBar = bar.setBackground(Color.white);

            //Generate the pivot
            this.pivot = new GameObject("pivot");
            // The pivot lives under the bar, so everything parented to it (bar plane, effect,
            // light and flares) scales and moves with the animation.
            this.pivot.transform.parent = bar.transform;
			if (!this.isInfinite) {
				if (withParticleSystem && percentage > 0) {
					this.particleSystem = Instantiate (Resources.Load ("Prefabs/graphEffect")) as GameObject;
					this.particleSystem.transform.parent = this.pivot.transform;
					this.particleSystem.SetActive (false);
				}

				if (withPointLight) {
					GameObject lightGameObject = new GameObject ("PointLight");
					Light lightType = lightGameObject.AddComponent<Light> ();
					lightType.type = LightType.Point;
					lightType.range = 0.57f;
					lightType.intensity = 1f;
					lightGameObject.transform.parent = this.pivot.transform;
					lightGameObject.transform.localPosition = new Vector3 (0.4f, 0.13f, 1.6f);
				}

				label = MyGameObject.Instantiate<CybenoBlackTextBox> ();
				// The label starts at the final value, and correctCenter resets it to 0% once a
				// collider is found.
				label.create (percentage + "%", border.ActualDimentions.x, 0f, 0f);
				label.AligmentMode = CCText.AlignmentMode.Center;
				border.AddChildren (label);
			}

            stack.AddChildren(bar);

            overall.AddChildren(stack);

            this.AddChildren(overall);
            overall.correctCenter();

            // The control reports the size of the whole layout as its own.
            this.ActualDimentions = overall.ActualDimentions;

            //Small footer
            this.MarginProperty.Bottom = 0.01f;
        }

    }
}
