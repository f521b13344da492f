/*
 * Draws a row of numbered step circles joined by short spacers. The current step uses a distinct
 * texture and white digits, and the other steps use grey digits. create builds the horizontal
 * stack once. ActualDimentions reads and writes that stack's size, so it can be used only after
 * create.
 */
namespace Scripts.Controls
{
    using Gui3D;
    using Gui3D.Controls;
    using Scripts.MyLibs.MyStyle;
    using UnityEngine;

    /// <summary>
    /// Circle navigation control.
    /// </summary>
    public class CircleNavigationControl : MyGameObject
    {
        /// <summary>
        /// The circle dimentions.
        /// </summary>
        private readonly Vector3 CIRCLE_DIMENTIONS = Vector3.one * CIRCLE_SIZE;

        /// <summary>
        /// The circle size.
        /// </summary>
        private const float CIRCLE_SIZE = 0.15f;

        /// <summary>
        /// The line width.
        /// </summary>
        private const float LINE_WIDTH = 0.125f;

        /// <summary>
        /// The hs.
        /// </summary>
        private HorizontalStack hs;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scripts.Controls.CircleNavigationControl"/> class.
        /// </summary>
        public CircleNavigationControl()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the actual dimentions.
        /// </summary>
        /// <value>The actual dimentions.</value>
        override public Vector3 ActualDimentions
        {
           // Both accessors go straight to hs, which is null until create runs.
           set { this.hs.ActualDimentions = value; }
           get { return this.hs.ActualDimentions; }
        }

        /// <summary>
        /// Create the specified steps and currentStep.
        /// </summary>
        /// <param name="steps">Steps.</param>
        /// <param name="currentStep">Current step.</param>
        public void create(int steps, int currentStep)
        {
            this.hs = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
            this.hs.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
            this.hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            // Steps are numbered from 1. If currentStep is outside 1..steps, no circle is
            // highlighted; a steps value of 0 or less leaves the stack empty.
            for (int i = 1; i <= steps; i++)
            {
                EmptySpace current = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
                current.ActualDimentions = this.CIRCLE_DIMENTIONS;
                if (i == currentStep)
                {
                    current.setBackground("Textures/ElrevanTextures/Navigation/currentStep", true);
                }
                else
                {
                    current.setBackground("Textures/ElrevanTextures/Navigation/step", true);
                }

                CybenoBoldWhiteTextBox number = MyGameObject.Instantiate<Gui3D.Controls.CybenoBoldWhiteTextBox>();
                // The number gets 90% of the circle width: 0.135 for a 0.15 circle.
                number.create(i.ToString(), current.ActualDimentions.x * 0.9f);
                number.AligmentMode = CCText.AlignmentMode.Center;

                if (i != currentStep)
                {
                    number.FontColor = MyColors.grayText;
                }

                current.AddChildren(number);
             
                this.hs.AddChildren(current);

                // A spacer of LINE_WIDTH goes between circles but not after the last one, so 3
                // steps give circle, spacer, circle, spacer, circle. No background is set on the
                // spacer here.
                if (i != steps)
                {
                    EmptySpace linecurrent = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
                    linecurrent.ActualDimentions = new Vector3(LINE_WIDTH, 0.005f, 1f);
                    this.hs.AddChildren(linecurrent);
                }
            }

            this.AddChildren(this.hs);

            this.correctCenter();
        }
    }
}
