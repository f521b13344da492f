/*
 * Draws a progress bar. A HorizontalStack with the background colour holds a left-aligned
 * EmptySpace in the bar colour, sized to the percentage along the width or along the height.
 * create must run first, because ActualDimentions and setPercentage both use the container and bar
 * it builds. Percentages are clamped to 0–100 on every set.
 */
using Gui3D.Controls;
using UnityEngine;
using Scripts.MyLibs.MyStyle;
using Scripts.MyLibs;

namespace Scripts.Controls
{
    public class MyBar : MyGameObject
    {
        HorizontalStack container;
        EmptySpace bar;
        int percentage;
        bool horizontal;
        float width;
        float height;
        Color color;

        public MyBar() { }

        /// <summary>
        /// Delegates to the container, so it is valid only after create.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                return container.ActualDimentions;
            }
            set
            {
                container.ActualDimentions = value;
            }
        }

        /// <summary>
        /// The stored width, height, colour and direction are reused by setPercentage to resize the
        /// bar later.
        /// </summary>
        public void create(Color color,Color background, float width, float height, int percentage, bool horizontal)
        {
            if (percentage > 100) percentage = 100;
            if (percentage < 0) percentage = 0;
            this.horizontal = horizontal;
            this.width = width;
            this.height = height;
            this.percentage = percentage;
            this.color = color;

            container = Instantiate<HorizontalStack>();
            container.ActualDimentions = new Vector3(width, height);
            container.setBackground(background);
            container.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            bar = Instantiate<EmptySpace>();
            if (horizontal)
            {
                // For example, a width of 0.5 at 40% gives a 0.2-wide bar. At 0% the bar has zero
                // size and only the background shows.
                bar.ActualDimentions = new Vector3(width * (percentage / 100f), height);
            }
            else {
                bar.ActualDimentions = new Vector3(width,height * (percentage / 100f));
            }
            bar.setBackground(color);
            container.AddChildren(bar);
            this.AddChildren(container);
            this.correctCenter();

        }

        /// <summary>
        /// Out-of-range input is clamped, so 150 gives a full bar and -5 gives an empty one. The
        /// stored value is the clamped one.
        /// </summary>
        public void setPercentage(int percentage)
        {
            if (percentage > 100) percentage = 100;
            if (percentage < 0) percentage = 0;
            this.percentage = percentage;
            if (bar != null) {
                if (horizontal)
                {
                    bar.ActualDimentions = new Vector3(width * (percentage / 100f), height);
                }
                else
                {
                    bar.ActualDimentions = new Vector3(width, height * (percentage / 100f));
                }
            }
            bar.setBackground(color);
            // The bar is re-coloured and its layer re-applied to its children after the resize.
            Helpers.setLayerRecursively(bar.gameObject, bar.gameObject.layer);
            this.correctCenter();
        }

        /// <summary>
        /// Before create there is no container, so nothing happens.
        /// </summary>
        public void setBarBackground(Color color)
        {
            if (container != null)
            {
                container.setBackground(color);
                Helpers.setLayerRecursively(bar.gameObject, bar.gameObject.layer);
                this.correctCenter();
            }
        }

        public int getPercentage()
        {
            return percentage;
        }
    }
}
