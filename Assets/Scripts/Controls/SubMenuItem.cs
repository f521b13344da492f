/*
 * Builds a full-width menu row 0.4 high: an optional leading image, a title label sized to the
 * remaining width, a forward arrow, and a thin light-gray line underneath. Everything sits in a
 * wrapper stack whose size the item reports as its own. The color choice sets the arrow texture,
 * the label color and the background. Pressing the row turns the background light gray, and
 * releasing it restores the background for that color. create must run before fontSize or
 * ActualDimentions is used.
 */
using System;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    /// <summary>
    /// Botón para un submenú que además sirve de plantilla para que el resto de submenús la utilicen como botón
    /// </summary>
    public class SubMenuItem : MyGameObject
    {
        public enum SubMenuItemColor
        {
            White,
            Blue,
            Green
        }

        private Gui3D.Controls.CybenoBlackTextBox label;
        private Gui3D.Controls.EmptySpace forwardIcon;
        private Gui3D.Controls.VerticalStack wrapper;

        public SubMenuItem()
        {
        }

        public float fontSize
        {
            get
            {
                return this.label.FontSize;
            }
            set
            {
                this.label.FontSize = value;
            }
        }

        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                return this.wrapper.ActualDimentions;
            }
        }

        /// <summary>
        /// Returns false before create, when there is no arrow yet; otherwise it swaps the arrow
        /// texture.
        /// </summary>
        public bool changeForwardIcon(string path)
        {
            if (this.forwardIcon == null)
            {
                return false;
            }

            this.forwardIcon.setBackground(path, false);

            return true;
        }

        public void create(string title, byte[] image = null, SubMenuItemColor color = SubMenuItemColor.White, string imageUrl = null)
        {
            this.wrapper = Instantiate<VerticalStack>();
            var hStack = Instantiate<HorizontalStack>();
            hStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            hStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;

            var width = Helpers.getScreenWorldDimentions().x;
            hStack.ActualDimentions = new Vector3(width, 0.4f, 0.1f);

            EmptySpace emptySpace = null;

            // A byte image is drawn at 80% of the row height (0.32), with 0.08 margins on both
            // sides.
            if (image != null)
            {
                emptySpace = Instantiate<EmptySpace>();
                emptySpace.ActualDimentions = Vector3.one * hStack.ActualDimentions.y * 0.8f;
                emptySpace.setBackgroundFromBytes(image);
                emptySpace.MarginProperty.Left = 0.08f;
                emptySpace.MarginProperty.Right = emptySpace.MarginProperty.Left;
            }

            // imageUrl is checked after image, so when both are given the URL icon is the one
            // placed in the row. It is drawn at 40% of the row height (0.16).
            if (imageUrl != null)
            {
                emptySpace = Instantiate<EmptySpace>();
                emptySpace.ActualDimentions = Vector3.one * hStack.ActualDimentions.y * 0.4f;

                // A "file" URL is applied with the Alpha Blended shader; any other path goes
                // through the setBackground(path, true) overload.
                if (imageUrl.StartsWith("file"))
                {
                    emptySpace.setBackground(imageUrl, Shader.Find("Mobile/Particles/Alpha Blended"));
                }
                else
                {
                    emptySpace.setBackground(imageUrl, true);
                }
                emptySpace.MarginProperty.Left = 0.08f;
                emptySpace.MarginProperty.Right = emptySpace.MarginProperty.Left;
            }

            this.forwardIcon = Instantiate<EmptySpace>();
            this.forwardIcon.ActualDimentions = Vector3.one * hStack.ActualDimentions.y * 0.4f;
            // Blue rows get the white arrow; White and Green rows get the default arrow.
            if (color == SubMenuItemColor.White || color == SubMenuItemColor.Green)
            {
                this.forwardIcon.setBackground("Textures/ElrevanTextures/Icons/forwardIcon", true);
            }
            else
            {
                this.forwardIcon.setBackground("Textures/ElrevanTextures/Icons/forwardIconWhite", true);
            }

            this.forwardIcon.MarginProperty.Right = 0.08f;

            this.label = Instantiate<CybenoBlackTextBox>();
            // The label width is the screen width minus the icon block (icon, both margins and
            // 0.08) and minus the arrow and its right margin. With a width of 6 and a URL icon: 6
            // - (0.16 + 0.08 + 0.08 + 0.08) - (0.16 + 0.08) = 5.36.
            this.label.create(title, width - (emptySpace != null ? emptySpace.ActualDimentions.x + emptySpace.MarginProperty.Left + emptySpace.MarginProperty.Right + 0.08f : 0) - this.forwardIcon.ActualDimentions.x - this.forwardIcon.MarginProperty.Right, 0.08f);
            if (color == SubMenuItemColor.Blue)
            {
                this.label.FontColor = Color.white;
            }
            else if (color == SubMenuItemColor.Green)
            {
                this.label.FontColor = MyColors.greenText;
            }
            else
            {
                this.label.FontColor = MyColors.grayText;
            }

            // Children are added left to right: icon, label, then arrow.
            if (emptySpace != null)
            {
                hStack.AddChildren(emptySpace);
            }
            hStack.AddChildren(this.label);
            hStack.AddChildren(this.forwardIcon);

            this.wrapper.AddChildren(hStack);

            var emptyBottom = Instantiate<EmptySpace>();
            emptyBottom.ActualDimentions = new Vector3(hStack.ActualDimentions.x, 0.004f, 0.1f);
            emptyBottom.setBackground(MyColors.lightGray, "Mobile/Particles/Alpha Blended");

            this.wrapper.AddChildren(emptyBottom);
            // The collider sits on the wrapper, so the wrapper raises the press and release events
            // handled below.
            this.wrapper.createColiderBackground();
            this.AddChildren(this.wrapper);

            // Only White rows get a white background; Blue and Green rows both get light blue.
            if (color == SubMenuItemColor.White)
            {
                this.setBackground(Color.white, "Mobile/Particles/Alpha Blended");
            }
            else
            {
                this.setBackground(MyColors.lightBlue, "Mobile/Particles/Alpha Blended");
            }

            this.wrapper.MouseDownEvent += (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) =>
            {
                this.setBackground(MyColors.lightGray, "Mobile/Particles/Alpha Blended");
            };

            // Uses the color captured from create, so release restores the same background that
            // create set.
            this.wrapper.MouseUpEvent += (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) =>
            {
                if (color == SubMenuItemColor.White)
                {
                    this.setBackground(Color.white, "Mobile/Particles/Alpha Blended");
                }
                else
                {
                    this.setBackground(MyColors.lightBlue, "Mobile/Particles/Alpha Blended");
                }
            };
        }
    }
}
