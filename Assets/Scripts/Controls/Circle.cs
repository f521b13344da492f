using UnityEngine;
using Gui3D;
using Gui3D.Controls;

namespace Scripts.Controls
{
    using System;
    using System.Linq;
    using Scripts;

    /// <summary>
    /// Circle.
    /// </summary>
    public class Circle : MyGameObject
    {
        /// <summary>
        /// The animator timer.
        /// </summary>
        private readonly float animatorTimer = .01f;

        /// <summary>
        /// The line.
        /// </summary>
        private LineRenderer line;

        /// <summary>
        /// The sub steps.
        /// </summary>
        private readonly int subSteps = 1;

        /// <summary>
        /// The angle.
        /// </summary>
        private float angle = 104f;

        /// <summary>
        /// The z.
        /// </summary>
        private readonly float z = 2.0f;

        /// <summary>
        /// The draw.
        /// </summary>
        private bool draw;

        /// <summary>
        /// The done.
        /// </summary>
        private bool done;

        /// <summary>
        /// The an object collider.
        /// </summary>
        private Collider anObjCollider;

        /// <summary>
        /// The planes.
        /// </summary>
        private Plane[] planes;

        /// <summary>
        /// The percentage.
        /// </summary>
        private float percentage;

        /// <summary>
        /// The f.
        /// </summary>
        private float f;

        /// <summary>
        /// The timer.
        /// </summary>
        private float timer = 0f;

        /// <summary>
        /// The parent.
        /// </summary>
        private DonutChart parent;

        /// <summary>
        /// The i.
        /// </summary>
        private int i = 0;

        /// <summary>
        /// The flat line.
        /// </summary>
        private EmptySpace flatLine;

        /// <summary>
        /// Delegate OnAnimationStep
        /// </summary>
        /// <param name="sender">Donut Chart</param>
        /// <param name="percentage">Percentage</param>
        public delegate void OnAnimationStep(DonutChart sender, float percentage);

        /// <summary>
        /// On animation step.
        /// </summary>
        public event OnAnimationStep OnAnimationStepEvent;

        /// <summary>
        /// OnAnimationComplete Delegate
        /// </summary>
        /// <param name="sender">Donut Chart</param>
        public delegate void OnAnimationComplete(DonutChart sender);

        /// <summary>
        /// On animation complete.
        /// </summary>
        public event OnAnimationComplete OnAnimationCompleteEvent;

        /// <summary>
        /// Create the specified percentage and parent.
        /// </summary>
        /// <param name="percentage">Percentage.</param>
        /// <param name="parent">Parent.</param>
        public void create(float percentage, DonutChart parent)
        {
            this.percentage = percentage;
            this.parent = parent;

            if (this.line == null)
            {
                this.line = this.gameObject.AddComponent<LineRenderer>();
            }

            this.line.SetVertexCount(1);

            this.line.SetPosition(0, new Vector3(0, 0, 0));

            // The line starts with one vertex at the origin and hidden. Update turns it on once
            // the control is in the camera's view.
            this.line.material = Resources.Load("Materials/blue") as Material;
            this.line.useWorldSpace = false;
            this.line.enabled = false;

            this.line.SetWidth(0.043f, 0.043f);

            this.line.SetColors(Color.white, Color.white);

            this.flatLine = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            this.flatLine.ActualDimentions = new Vector3(2.6f, 0.2f);
            this.flatLine.MarginProperty.Top = 0.63f;
            this.flatLine.setBackground(Color.white);
            this.AddChildren(this.flatLine);

            // The whole arc is scaled down here, so the unit-radius points from Update end up
            // about 0.216 units from the centre.
            this.transform.localScale = Vector3.one * 0.216f;
        }

        /// <summary>
        /// Gets the actual dimentions.
        /// </summary>
        /// <value>The actual dimentions.</value>
        public override Vector3 ActualDimentions
        {
            get
            {
                return new Vector3(0.44f, 0.44f, 0.44f);
            }
        }

        /// <summary>
        /// Correct the center.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);

            // The frustum planes are taken from the current camera state. Until this runs, Update
            // never draws.
            this.planes = GeometryUtility.CalculateFrustumPlanes(BaseConfiguration.Script.orthographicCamera);

            if (this.flatLine != null)
            {
                // The flat bar is pushed to z -6, in front of the arc, which sits at z 2.
                this.flatLine.transform.localPosition = new Vector3(this.flatLine.transform.localPosition.x, this.flatLine.transform.localPosition.y, -6f);
            }
        }

        /// <summary>
        /// Changes the material.
        /// </summary>
        /// <param name="material">Material.</param>
        public void changeMaterial(Material material)
        {
            this.line.GetComponent<Renderer>().material = material;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        /// <remarks>from monobehaviour</remarks>
        private void Update()
        {
            // The collider is made lazily on the first frame. It is only used to find out whether
            // the control is on screen.
            if (this.anObjCollider == null)
            {
                this.createColiderBackground();
                this.anObjCollider = this.GetComponentInChildren<Collider>();
            }

            if (this.planes == null ||
                this.anObjCollider == null)
            {
                return;
            }

            // Once the control has been seen, drawing goes on even if it later leaves the view,
            // because draw is never reset here.
            if (GeometryUtility.TestPlanesAABB(this.planes, this.anObjCollider.bounds))
            {
                this.draw = true;
                if (!this.line.enabled)
                {
                    this.line.enabled = true;
                }
            }

            if (!this.draw)
            {
                return;
            }

            if (this.done)
            {
                return;
            }

            this.timer += Time.deltaTime;

            float x; float y;
            float z = this.z;

            // Adds one step about every 0.01 s, up to percentage steps. Each step moves 2.08°
            // clockwise, starting at 104°, so 100 steps cover 208°, from 104° to -104°.
            if (this.timer >= this.animatorTimer)
            {
                this.timer = 0;
                this.f++;
                // Growth stops after the last point for the given percentage, then f is set to 100
                // so the block below finishes the arc.
                if (this.f <= this.percentage)
                {
                    for (int s = 0; s < this.subSteps; s++)
                    {
                        this.line.SetVertexCount(i + 1);

                        x = Mathf.Sin(Mathf.Deg2Rad * this.angle);
                        y = Mathf.Cos(Mathf.Deg2Rad * this.angle);
                        line.SetPosition(i, new Vector3(x, y, z));
                        // Each point is (sin, cos) of the angle, measured clockwise from straight
                        // up. 104° lands just right of and below the centre.
                        this.angle -= 208f / (100f * this.subSteps);

                        this.i++;
                    }

                    if (this.OnAnimationStepEvent != null)
                    {
                        this.OnAnimationStepEvent(this.parent, this.f);
                    }
                }
                else
                {
                    this.done = true;
                    this.f = 100;
                }
            }

            // This adds one more point and fires the complete event once. done stops every later
            // frame, so it can't fire again.
            if (this.f >= 100f)
            {
                this.line.SetVertexCount(i + 1);

                this.draw = false;
                this.done = true;
                this.angle -= 208f / (100f * this.subSteps);
                x = Mathf.Sin(Mathf.Deg2Rad * this.angle);
                y = Mathf.Cos(Mathf.Deg2Rad * this.angle);
                this.line.SetPosition(i, new Vector3(x, y, z));
                if (this.OnAnimationCompleteEvent != null)
                {
                    this.OnAnimationCompleteEvent(this.parent);
                }
            }
        }
    }
}
