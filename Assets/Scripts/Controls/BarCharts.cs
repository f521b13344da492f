/*
 * Draws an animated bar chart from parallel lists of values, labels and value strings, with bars
 * in flat colours or resource materials. BarChart.create checks the lists and sizes every bar from
 * the screen's world width. It stacks rows of bars, an axis and three-letter labels inside a
 * bottom-aligned VerticalStack. Each VerticalBar starts collapsed and grows when correctCenter
 * calls animate on it. Tapping a bar shows its value string in an overlay panel, and tapping the
 * chart removes that panel. The static VerticalBar.separation is shared by all bars and is set by
 * create before any bar is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Controls
{
    /// <summary>
    /// One bar whose cube child is scaled to barHeight along its growth axis; barType decides which
    /// axis ActualDimentions reports as the length.
    /// </summary>
    public class VerticalBar : MyGameObject
    {

        private float barWidth;
        /// <summary>
        /// Target scale of the cube along its growth axis; animate drives the cube to this value.
        /// </summary>
        public float barHeight { get; set; }
        /// <summary>
        /// Static, so one gap value is shared by every bar and added to each bar's reported width.
        /// </summary>
        public static float separation { get; set; }

        protected GameObject bar;
        private bool scalesAlongX;

        private readonly float animationTime = 1.5f;
        private readonly float delayTime = 0.25f;
        protected BarType barType;
        protected enum BarType { Vertical,Horizontal };

        /// <summary>
        /// Adds the gap to the width so stacked bars stay apart, and swaps axes for a horizontal
        /// bar. Example: width 0.5, height 0.7 and separation 0.1 give (0.6, 0.7) when vertical or
        /// (0.7, 0.6) when horizontal.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get 
            {
                switch (barType)
                {
                    case BarType.Vertical:
                        return new Vector3(barWidth + VerticalBar.separation, barHeight, 0.1f);
                    default:
                        return new Vector3(barHeight, barWidth + VerticalBar.separation, 0.1f);
                }
            }
        }
        
        /// <summary>
        /// Builds a flat-coloured bar. The cube starts with y scale 0, so it stays invisible until
        /// animate sets its y scale to desiredHeight. The colour is baked into a one-pixel texture
        /// and is also set as the material colour.
        /// </summary>
        public void create(float desiredHeight, float desiredWidth,Color color)
        {
            barType = BarType.Vertical;
            barHeight = desiredHeight;
            barWidth = desiredWidth;

            bar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            bar.transform.localScale = new Vector3(barWidth, 0, 0.1f);
            bar.transform.parent = this.transform;

            MeshFilter meshFilter = bar.GetComponent<MeshFilter>();
            meshFilter.mesh = Helpers.CreateMesh(1.0f, 1.0f);

            MeshRenderer renderer = bar.GetComponent<MeshRenderer>();
            renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            texture.SetPixel(0, 0, color);
            texture.Apply();
            renderer.material.mainTexture = texture;
            renderer.material.color =  color;
            Quaternion rotation = bar.transform.localRotation;
            rotation.eulerAngles = new Vector3(0, 180, 0);
            bar.transform.localRotation = rotation;
        }

        /// <summary>
        /// Builds a bar from a material loaded by resource path. The cube is turned 90 degrees
        /// about Z, so its local x runs upward. It therefore starts with x scale 0 and barWidth on
        /// y, and scalesAlongX tells animate to grow x instead of y.
        /// </summary>
        public void create(float desiredHeight, float desiredWidth, String texture)
        {
            barType = BarType.Vertical;
            barHeight = desiredHeight;
            barWidth = desiredWidth;

            bar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            bar.transform.localScale = new Vector3(0, barWidth, 0.1f);
            scalesAlongX = true;
            bar.transform.parent = this.transform;

            MeshFilter meshFilter = bar.GetComponent<MeshFilter>();
            meshFilter.mesh = Helpers.CreateMesh(1.0f, 1.0f);

            MeshRenderer renderer = bar.GetComponent<MeshRenderer>();
            renderer.material = Resources.Load<Material>(texture);
            
            Quaternion rotation = bar.transform.localRotation;
            rotation.eulerAngles = new Vector3(0, 0, 90);
            bar.transform.localRotation = rotation;
        }

        /// <summary>
        /// Animated mode tweens local x to barHeight for the texture overload's rotated bar and
        /// local y for the colour overload. The instant path sets local y, which matches the colour overload.
        /// </summary>
        public void animate(bool animated) 
        {
            if(animated)
            {
                // Only the chosen axis is passed to iTween. The tween waits delayTime (0.25 s),
                // then eases that axis to barHeight over animationTime (1.5 s).
                iTween.ScaleTo(this.bar, new Hashtable()
                {
                    {scalesAlongX ? "x" : "y",this.barHeight},
                    {"time", this.animationTime},
                    {"delay", this.delayTime},
                    {"easetype", iTween.EaseType.easeInOutQuad}
                });
            }
            else
            {
                bar.transform.localScale = new Vector3(bar.transform.localScale.x, barHeight, bar.transform.localScale.z);
            }
        }
    }

    public class HorizontalBar : VerticalBar
    {
        public HorizontalBar() : base() { }

        /// <summary>
        /// Hides rather than overrides the base create, so it runs only through a
        /// HorizontalBar-typed reference. It swaps height and width for the base call, so the
        /// length goes to barHeight. It marks the bar horizontal so ActualDimentions swaps axes,
        /// and turns the cube 90 degrees about Z so its growing y axis lies sideways.
        /// </summary>
        public void create(float desiredHeight, float desiredWidth, Color color)
        {
            base.create(desiredWidth, desiredHeight, color);
            barType = BarType.Horizontal;

            bar.transform.Rotate(new Vector3(0, 0, 90));
        }
    }


    /// <summary>
    /// Chart built by one of the create overloads: bars holds the tappable bars, container holds
    /// the stacked rows, and valueOverlay is the single value panel on show, if any.
    /// </summary>
    public class BarChart : MyGameObject
    {
        public override Vector3 ActualDimentions
        {
            get
            {
                return this.container.ActualDimentions;
            }
        }

        private List<VerticalBar> bars;
        private VerticalStack container;
        private MyGameObject valueOverlay;

        public BarChart() : base() 
        { 
        
        }

        /// <summary>
        /// Runs the base layout, then starts the grow tween on every bar. bars is set only by
        /// create, so create must run before this. Each call starts another tween toward the same
        /// heights.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            foreach (VerticalBar bar in bars)
            {
                bar.animate(true);
            }
        }


        public void create(List<float> values, List<Color> colors, List<String> labels, List<String> valueStrings)
        {

            // The four lists are parallel: index i of each describes bar i.
            if (values.Count != colors.Count || colors.Count != labels.Count || labels.Count != valueStrings.Count)
                throw new ArgumentException("List of Values,Colors,Lables and Value Strings must have the same count");

            // The counts are already equal, so one empty list means all are empty. bars[0] below
            // needs at least one value.
            if (values.Count == 0 || colors.Count == 0 || labels.Count == 0 || valueStrings.Count == 0)
                throw new ArgumentException("Must have values set");

            // Picks the first value not below the maximum, which is the maximum itself. Heights
            // are scaled to it so the tallest bar gets 0.7: values 2, 5 and 10 give 0.14, 0.35 and
            // 0.7.
            float max = values.Where<float>(a => a >= values.Max(x => x)).FirstOrDefault<float>();
            // Despite the name, this holds the screen's width in world units, the horizontal space
            // the bars share.
            float barHeight = Helpers.getScreenWorldDimentions().x;

            VerticalBar.separation = 0.1f;

            float barWidth;
            // With more than three values the space is split among them; with three or fewer it is
            // split into six, so a few bars stay narrow. Example with width 3.0: four values give
            // (3 - 0.01 - 0.1 - 0.4) / 4 = 0.6225, and two values give (3 - 0.01 - 0.1 - 0.2) / 6
            // ≈ 0.448.
            if (values.Count > 3)
            {
                barWidth = (barHeight - 0.01f - VerticalBar.separation - VerticalBar.separation * values.Count) / values.Count;
            }
            else
            {
                barWidth = (barHeight - 0.01f - VerticalBar.separation - VerticalBar.separation * values.Count) / 6;
            }

            this.bars = new List<VerticalBar>();
            this.container = MyGameObject.Instantiate<VerticalStack>();
            this.container.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
            this.container.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

            HorizontalStack barLineContainer = MyGameObject.Instantiate<HorizontalStack>();
            barLineContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            barLineContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;

            VerticalBar lineIndicator = MyGameObject.Instantiate<VerticalBar>();
            lineIndicator.create(0.8f, 0.01f, MyColors.lightGray);
            lineIndicator.animate(false);
            barLineContainer.AddChildren(lineIndicator);

            for (int i = 0; i < values.Count; i++)
            {
                VerticalBar bar = MyGameObject.Instantiate<VerticalBar>();
                bar.create((values[i] / max) * 0.7f, barWidth, colors[i]);
                // The display string is kept on the bar, and BarTapEvent reads it back.
                bar.menuPlaceHolder = valueStrings[i];
                bar.TapEvent += new TapEventHandler(BarTapEvent);
                bars.Add(bar);
                barLineContainer.AddChildren(bar);
            }

            // Each bar's reported width includes the gap, so this negative margin shifts the first
            // bar left by half a gap.
            bars[0].MarginProperty.Left = -VerticalBar.separation / 2.0f;

            this.container.AddChildren(barLineContainer);

            // Second row: a 0.01-tall light-gray axis line. With more than three values it spans
            // the container width less one gap; otherwise it spans 90 percent of the screen width.
            barLineContainer = MyGameObject.Instantiate<HorizontalStack>();

            if (values.Count > 3)
                barLineContainer.ActualDimentions = new Vector3(container.ActualDimentions.x - VerticalBar.separation, 0.01f, 0.1f);
            else
                barLineContainer.ActualDimentions = new Vector3(barHeight * 0.9f, 0.01f, 0.1f);
            barLineContainer.MarginProperty.Left = VerticalBar.separation / 2.0f;
            barLineContainer.setBackground(MyColors.lightGray);
            
            this.container.AddChildren(barLineContainer);

            // Third row: one centred label per value, cut to its first three characters. Each
            // label is as wide as a bar plus its gap, so it lines up under its bar.
            barLineContainer = MyGameObject.Instantiate<HorizontalStack>();

            barLineContainer.MarginProperty.Left = 0.01f + VerticalBar.separation;
            barLineContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            barLineContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;

            bool first = true;
            foreach (var label in labels)
            {
                CybenoBlackTextBox barLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
                barLabel.create(label.Length > 3 ? label.Substring(0, 3) : label, barWidth + VerticalBar.separation, 0, 0);
                barLabel.FontSize = 0.06f;

                if (first)
                {
                    barLabel.MarginProperty.Left = -VerticalBar.separation / 2.0f;
                }
                first = false;

                barLabel.AligmentMode = CCText.AlignmentMode.Center;
                barLineContainer.AddChildren(barLabel);
            }

            this.container.AddChildren(barLineContainer);
            // Once all rows are added, the container height is forced to 0.8.
            this.container.ActualDimentions = new Vector3(this.container.ActualDimentions.x, 0.8f, this.container.ActualDimentions.z);

            this.AddChildren(container);

            // The collider background lets the whole chart take taps, and a tap on the chart
            // destroys any open value overlay.
            createColiderBackground();

            base.TapEvent += new TapEventHandler(delegate(MyGameObject sender, System.EventArgs e) 
            {
                if (valueOverlay != null)
                {
                    GameObject.DestroyImmediate(valueOverlay.gameObject);
                    valueOverlay = null;
                }
            });
        }

        /// <summary>
        /// Same chart with material-textured bars, a chart background and arrow-capped LollipopBar
        /// axes. It uses 92 percent of the screen width.
        /// </summary>
        public void create(List<float> values, List<String> textures, List<String> labels, List<String> valueStrings)
        {
            if (values.Count != textures.Count || textures.Count != labels.Count || labels.Count != valueStrings.Count)
                throw new ArgumentException("List of Values,Colors,Lables and Value Strings must have the same count");

            if (values.Count == 0 || textures.Count == 0 || labels.Count == 0 || valueStrings.Count == 0)
                throw new ArgumentException("Must have values set");

            float max = values.Where<float>(a => a >= values.Max(x => x)).FirstOrDefault<float>();
            float barHeight = Helpers.getScreenWorldDimentions().x * 0.92f;

            VerticalBar.separation = 0.1f;
            float barWidth;
            if (values.Count > 3)
            {
                barWidth = (barHeight - 0.01f - VerticalBar.separation - VerticalBar.separation * values.Count) / values.Count;
            }
            else
            {
                barWidth = (barHeight - 0.01f - VerticalBar.separation - VerticalBar.separation * values.Count) / 6;
            }

            this.bars = new List<VerticalBar>();
            this.container = MyGameObject.Instantiate<VerticalStack>();
            this.container.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
            this.container.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;

            HorizontalStack HLineContainer = MyGameObject.Instantiate<HorizontalStack>();
            HLineContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            HLineContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;

            // barOffset is the side of the square arrow icons; lineSize is the thickness of both
            // axis lines.
            float barOffset = 0.07f;
            float lineSize = 0.01f;

            // Vertical axis: a 0.75-tall line capped with the up-arrow icon, placed left of the
            // bar row.
            LollipopBar YLollipop = MyGameObject.Instantiate<LollipopBar>();
            var empty = MyGameObject.Instantiate<EmptySpace>();
            empty.ActualDimentions = Vector3.one * barOffset;
            empty.setBackground("Textures/ElrevanTextures/Icons/flechaArribaEje", true);
            YLollipop.create(empty, 0.75f, lineSize, MyColors.axisChartGray, 0.03f);
            HLineContainer.AddChildren(YLollipop);

            HorizontalStack barLineContainer = MyGameObject.Instantiate<HorizontalStack>();
            barLineContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            barLineContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;

            for (int i = 0; i < values.Count; i++)
            {
                VerticalBar bar = MyGameObject.Instantiate<VerticalBar>();
                bar.create((values[i] / max) * 0.7f, barWidth, textures[i]);
                bar.menuPlaceHolder = valueStrings[i];
                bar.TapEvent += new TapEventHandler(BarTapEvent);
                bars.Add(bar);
                barLineContainer.AddChildren(bar);
            }

            // Unlike in the colour chart, the first bar is moved right by a quarter gap.
            bars[0].MarginProperty.Left = VerticalBar.separation / 4.0f;

            // The bar row is made 2 percent taller than its content.
            barLineContainer.ActualDimentions = new Vector3(barLineContainer.ActualDimentions.x, barLineContainer.ActualDimentions.y * 1.02f, barLineContainer.ActualDimentions.z);

            HLineContainer.AddChildren(barLineContainer);
            // Pulls the bar row left by half an arrow width, toward the vertical axis.
            barLineContainer.MarginProperty.Left = -barOffset / 2.0f;

            this.container.AddChildren(HLineContainer);

            {
                LollipopBar XLollipop = MyGameObject.Instantiate<LollipopBar>();
                empty = MyGameObject.Instantiate<EmptySpace>();
                empty.ActualDimentions = Vector3.one * barOffset;
                empty.setBackground("Textures/ElrevanTextures/Icons/flechaDerechaEje", true);
                // Horizontal axis: as long as the container when there are more than three values,
                // otherwise 90 percent of the usable width.
                if (values.Count > 3)
                    XLollipop.createHorizontal(empty, lineSize, container.ActualDimentions.x, MyColors.axisChartGray, 0.03f);
                else
                    XLollipop.createHorizontal(empty, lineSize, barHeight * 0.9f, MyColors.axisChartGray, 0.03f);
                // Offsets the horizontal axis by half the vertical lollipop's width less half a
                // line, and upward by half its own height less half a line. Example: a vertical
                // lollipop 0.07 wide with a 0.01 line gives a left margin of 0.035 - 0.005 = 0.03.
                XLollipop.MarginProperty.Left = YLollipop.ActualDimentions.x / 2.0f - lineSize / 2.0f;
                XLollipop.MarginProperty.Top = -(XLollipop.ActualDimentions.y / 2.0f - lineSize / 2.0f);
                this.container.AddChildren(XLollipop);
            }

            container.setBackground("Textures/ElrevanTextures/Backgrounds/backgroundChart", true);

            {
                HorizontalStack barLabelsContainer = MyGameObject.Instantiate<HorizontalStack>();

                barLabelsContainer.MarginProperty.Left = 0.01f + VerticalBar.separation;
                barLabelsContainer.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
                barLabelsContainer.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;

                bool first = true;
                foreach (var label in labels)
                {
                    CybenoBlackTextBox barLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    barLabel.create(label.Length > 3 ? label.Substring(0, 3) : label, barWidth + VerticalBar.separation, 0, 0);
                    barLabel.FontSize = 0.06f;
                    // Labels in this chart are drawn in bar gray.
                    barLabel.FontColor = MyColors.barGray;

                    if (first)
                    {
                        barLabel.MarginProperty.Left = -VerticalBar.separation / 2.0f;
                    }
                    first = false;

                    barLabel.AligmentMode = CCText.AlignmentMode.Center;
                    barLabelsContainer.AddChildren(barLabel);
                }

                this.container.AddChildren(barLabelsContainer);
            }

            this.container.ActualDimentions = new Vector3(this.container.ActualDimentions.x, 0.8f, this.container.ActualDimentions.z);

            this.AddChildren(container);

            createColiderBackground();

            base.TapEvent += new TapEventHandler(delegate(MyGameObject sender, System.EventArgs e) 
            {
                if (valueOverlay != null)
                {
                    GameObject.DestroyImmediate(valueOverlay.gameObject);
                    valueOverlay = null;
                }
            });
        }

        /// <summary>
        /// Keeps one value panel at a time: any earlier overlay is destroyed first.
        /// </summary>
        private void BarTapEvent(MyGameObject sender, System.EventArgs e)
        {
            if (valueOverlay != null)
            {
                GameObject.DestroyImmediate(valueOverlay.gameObject);
                valueOverlay = null;
            }

            // The cast expects the string that create stored in menuPlaceHolder.
            String value = (String)sender.menuPlaceHolder;
            valueOverlay = MyGameObject.Instantiate<HorizontalStack>();
            valueOverlay.ActualDimentions = new Vector3(0.4f, 0.17f, 0.1f);
            valueOverlay.setBackground(MyColors.lightGray);
            var item = MyGameObject.Instantiate<CybenoBlackTextBox>();
            item.create(value, valueOverlay.ActualDimentions.x, 0, 0);
            item.AligmentMode = CCText.AlignmentMode.Center;
            valueOverlay.AddChildren(item);
            // Placed at the tapped bar's world position, 2 units lower in z. Setting the parent
            // afterwards keeps that world position.
            valueOverlay.transform.position = new Vector3(
                sender.transform.position.x,
                sender.transform.position.y,
                sender.transform.position.z - 2.0f);
            valueOverlay.transform.parent = this.transform;

            // Moves the panel and all its children onto the chart's layer.
            Helpers.setLayerRecursively(valueOverlay.gameObject, this.gameObject.layer);
        }
    }
}
