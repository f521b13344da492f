/*
 * Draws a scroll thumb inside a bordered track and moves it to mirror where the scrolled content
 * sits. create or createHorizontal has to run first. Each stores the track and content lengths,
 * builds a border, a background and a thumb nested in that order, and sizes the thumb by the
 * visible fraction. updateInnerChildPos then uses those stored lengths and the direction to place
 * the thumb, and ActualDimentions reports the track's size.
 */
using System;
using UnityEngine;

namespace Gui3D.Controls
{
    public class ScrollBar : MyGameObject
    {
        /// <summary>
        /// Thumb object; its length and its offset along the track stand for the visible part of
        /// the content.
        /// </summary>
        private EmptySpace highlight;
        public Scrollable.ScrollingDirection ScrollingDirectionProperty = Scrollable.ScrollingDirection.Both;
        private readonly float borderWidth;
        private float controlHeight;
        /// <summary>
        /// Default bar thickness. createHorizontal copies it into controlHeight as the thickness
        /// and then overwrites it with the track length.
        /// </summary>
        private float controlWidth = 0.0175f;
        private float innerScrollHeight;
        private float innerScrollWidth;

        public ScrollBar()
        {
        }

        /// <summary>
        /// Scales the content's local offset by track half-length over content half-length and
        /// flips the sign. Example: track 1, content 4 and offset 2 give y = -(0.5)*(2/2) = -0.5,
        /// the track's end; offset 0 centres the thumb. Horizontal takes the x branch; every other
        /// direction takes the y branch.
        /// </summary>
        public void updateInnerChildPos(float innerChildPos)
        {
            if (this.ScrollingDirectionProperty == Scrollable.ScrollingDirection.Both || this.ScrollingDirectionProperty == Scrollable.ScrollingDirection.Vertical)
            {
                float newScrollBarYPos = -(controlHeight / 2.0f) * (innerChildPos / (innerScrollHeight / 2.0f));
                Vector3 localPosition = this.highlight.transform.localPosition;
                localPosition.y = newScrollBarYPos;
                this.highlight.transform.localPosition = localPosition;
            }
            else
            {
                float newScrollBarXPos = -(this.controlWidth / 2.0f) * (innerChildPos / (this.innerScrollWidth / 2.0f));
                Vector3 localPosition = this.highlight.transform.localPosition;
                localPosition.x = newScrollBarXPos;
                this.highlight.transform.localPosition = localPosition;
            }
        }

        public void create(float controlHeight, float innerScrollHeight)
        {
            controlHeight -= this.borderWidth * 8;
            float controlWidth = this.controlWidth - 2 * this.borderWidth;

            this.gameObject.name = "ScrollBar";
            // Content must be strictly longer than the reduced track, or this throws, so callers
            // build a bar only when content overflows.
            if (innerScrollHeight <= controlHeight)
            {
                throw new Exception("inner height cant be bigger than control height");
            }

            this.innerScrollHeight = innerScrollHeight;
            this.controlHeight = controlHeight;

            // Track times the visible fraction: a track of 2 and content of 8 give 2*2/8 = 0.5, a
            // quarter of the track.
            float newHighLightHeight = controlHeight * controlHeight / innerScrollHeight;

            EmptySpace scrollBar = MyGameObject.Instantiate<EmptySpace>();
            EmptySpace scrollBarBackground = MyGameObject.Instantiate<EmptySpace>();
            this.highlight = MyGameObject.Instantiate<EmptySpace>();

            this.highlight.ActualDimentions = new Vector3(controlWidth, newHighLightHeight, 0.1f);
            this.highlight.setBackground("Textures/ScrollHighLight", true);
            scrollBarBackground.ActualDimentions = new Vector3(this.controlWidth - 2 * this.borderWidth, controlHeight - 2 * this.borderWidth);
            scrollBarBackground.setBackground("Textures/ScrollBarBackground", true);
            scrollBar.ActualDimentions = new Vector3(this.controlWidth, controlHeight, 0.1f);
            scrollBar.setBackground("Textures/ScrollBarBorder", true);

            // Because the thumb sits inside the background, which sits inside the border, changing
            // the thumb's local position slides it within the track.
            scrollBarBackground.AddChildren(this.highlight);
            scrollBar.AddChildren(scrollBarBackground);
            this.AddChildren(scrollBar);
        }

        public void createHorizontal(float controlWidth, float innerScrollWidth)
        {
            // Set first so that later updateInnerChildPos calls take the x branch.
            this.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Horizontal;
            // Thickness is taken from the default controlWidth before that field becomes the track
            // length below; from here the local controlHeight shadows the field.
            this.controlHeight = this.controlWidth;
            this.controlHeight -= this.borderWidth * 8;
            float controlHeight = this.controlHeight;

            this.gameObject.name = "ScrollBar";
            if (innerScrollWidth <= controlWidth)
            {
                throw new Exception("inner width cant be bigger than control width");
            }

            this.innerScrollWidth = innerScrollWidth;
            this.controlWidth = controlWidth;

            // Same visible-fraction rule along x: a track of 2 and content of 6 give a thumb about
            // 0.67 long.
            float newHighLightHeight = controlWidth * controlWidth / innerScrollWidth;

            EmptySpace scrollBar = MyGameObject.Instantiate<EmptySpace>();
            EmptySpace scrollBarBackground = MyGameObject.Instantiate<EmptySpace>();
            this.highlight = MyGameObject.Instantiate<EmptySpace>();

            this.highlight.ActualDimentions = new Vector3(newHighLightHeight, controlHeight, 0.1f);
            this.highlight.setBackground("Textures/ScrollHighLight", true);
            scrollBarBackground.ActualDimentions = new Vector3(controlWidth - 2 * this.borderWidth, controlHeight - 2 * this.borderWidth, 0.1f);
            scrollBarBackground.setBackground("Textures/ScrollBarBackground", true);
            scrollBar.ActualDimentions = new Vector3(controlWidth, controlHeight, 0.1f);
            scrollBar.setBackground("Textures/ScrollBarBorder", true);

            scrollBarBackground.AddChildren(this.highlight);
            scrollBar.AddChildren(scrollBarBackground);
            this.AddChildren(scrollBar);
        }

        /// <summary>
        /// After createHorizontal, width is the track length and height is the thickness.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                return new Vector3(this.controlWidth, this.controlHeight, 0.1f);
            }
        }
    }
}
