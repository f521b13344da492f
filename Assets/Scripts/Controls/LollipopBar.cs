/*
 * A thin colored bar with a marker on it. The bar is a VerticalStack with a background, and the
 * marker is either a small blue sphere or an image supplied by the caller. After each layout pass
 * correctCenter shifts the marker by padding: along y for vertical bars, along x for
 * createHorizontal. ActualDimentions reads and writes the container's size, so one of the create
 * methods must run first.
 */
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    public class LollipopBar : MyGameObject
    {
        private VerticalStack container;
        private EmptySpace figura;

        private float padding;
        /// <summary>
        /// Chooses which axis correctCenter offsets; only createHorizontal sets it to false.
        /// </summary>
        private bool isVertical = true;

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

        public LollipopBar() { }

        /// <summary>
        /// The padding offset is added to the marker position left by base.correctCenter. A
        /// negative padding moves the marker down or left.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            if (figura != null)
            {
                Vector3 position;
                if (isVertical)
                {
                    position = new Vector3(figura.transform.localPosition.x, figura.transform.localPosition.y + padding, figura.transform.localPosition.z);
                }
                else
                {
                    position = new Vector3(figura.transform.localPosition.x + padding, figura.transform.localPosition.y, figura.transform.localPosition.z);
                }
                figura.transform.localPosition = position;
            }
        }

        /// <summary>
        /// Builds a vertical bar of the given height with a 0.07 sphere centered on it. The default
        /// padding of −0.03 moves the sphere down.
        /// </summary>
        public void create(float height, float padding = -0.03f)
        {
            this.padding = padding;

            container = MyGameObject.Instantiate<VerticalStack>();
            container.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            // Starts 0.008 wide; after the sphere is added the width is reset to the sphere's
            // 0.07.
            container.ActualDimentions = new Vector3(0.008f, height, 0);
            container.setBackground(MyColors.greenText, "Mobile/Particles/Alpha Blended");

            figura = MyGameObject.Instantiate<EmptySpace>();
            figura.ActualDimentions = UnityEngine.Vector3.one * 0.07f;

            // The sphere primitive is parented to figura and scaled to its 0.07 size, using the
            // blue material loaded from Resources.
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            go.renderer.material = Resources.Load<Material>("Materials/blue");
            go.transform.parent = figura.transform;
            go.transform.localScale = figura.ActualDimentions;

            container.AddChildren(figura);

            container.ActualDimentions = new Vector3(figura.ActualDimentions.x, container.ActualDimentions.y, container.ActualDimentions.z);
            AddChildren(container);
            this.correctCenter();
        }

        /// <summary>
        /// Same layout with a caller-supplied marker, width and color; the default padding of +0.03
        /// moves the marker up.
        /// </summary>
        public void create(EmptySpace img, float height, float width, UnityEngine.Color color, float padding = 0.03f)
        {
            this.padding = padding;

            container = MyGameObject.Instantiate<VerticalStack>();
            container.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            container.ActualDimentions = new Vector3(width, height, 0);
            container.setBackground(color, "Mobile/Particles/Alpha Blended");

            figura = img;
            container.AddChildren(figura);

            container.ActualDimentions = new Vector3(width, container.ActualDimentions.y, container.ActualDimentions.z);
            AddChildren(container);
            this.correctCenter();
        }

        /// <summary>
        /// Horizontal variant: the marker is right-aligned in the container and the padding moves
        /// it along x.
        /// </summary>
        public void createHorizontal(EmptySpace img, float height, float width, UnityEngine.Color color, float padding = 0.03f)
        {
            this.padding = padding;
            this.isVertical = false;

            container = MyGameObject.Instantiate<VerticalStack>();
            container.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Right;
            container.ActualDimentions = new Vector3(width, height, 0);
            container.setBackground(color, "Mobile/Particles/Alpha Blended");

            figura = img;
            container.AddChildren(figura);

            AddChildren(container);
            this.correctCenter();
        }
    }
}
