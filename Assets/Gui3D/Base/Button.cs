/*
 * Builds a clickable 3D button from two textured quads, one pushed and one normal, plus a centered
 * TextBox, all parented under the button's own game object. AwakeContent loads both textures into
 * temporary quads through LoadImage. It then passes them to create, which clones and scales them,
 * hooks them to the mouse events so that one quad shows at a time, and sizes the text box from the
 * button's bounds. ActualDimentions reads the pushed quad's renderer, so create or
 * initializeTexturesFromGo must run before the size or the collider is used.
 */
using UnityEngine;
using System;

namespace Gui3D.Base
{
    public class Button : MyGameObject
    {

        /// <summary>
        /// Pushed-state quad, shown only between a MouseDownEvent and the next MouseUpEvent; its
        /// renderer bounds also give ActualDimentions.
        /// </summary>
        protected GameObject mouseDownTextureGo;
        protected GameObject mouseUpTextureGo;
        public TextBox textBox;

        public CCText.AlignmentMode AlignmentMode {
            get { return textBox.AligmentMode;}
            set { textBox.AligmentMode = value;}
        }

        public string Text {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public Button()
        {
        }

        public override void deactivateAll()
        {
            base.deactivateAll();
            deactivateGO(mouseUpTextureGo);
            deactivateGO(mouseDownTextureGo);
        }

        /// <summary>
        /// Activation restores the released look, with the pushed quad hidden even if it was
        /// showing when deactivated.
        /// </summary>
        public override void activateAll()
        {
            base.activateAll();
            activateGO(mouseUpTextureGo);
            deactivateGO(mouseDownTextureGo);
        }


        public override void AwakeContent()
        {
            // Only x and y are used, as the world width and height of each quad; z is not read
            // here.
            Vector3 scale = new Vector3(.5f, .15f, .1f);
            GameObject temp1 = LoadImage("Unity3DGUIResources/Textures/buttonBluePushed", scale.x, scale.y);
            GameObject temp2 = LoadImage("Unity3DGUIResources/Textures/buttonBlueNormal", scale.x, scale.y);
            create("", Color.white, .08f, temp1, temp2, 1f);
            // create works on Instantiate clones, so these temporaries can be destroyed and the
            // button keeps only the clones.
            Destroy(temp1.gameObject);
            Destroy(temp2.gameObject);
        }

        // Use this for initialization
        public void create(String label, Color fontColor, float fontScale, GameObject mouseDownSprite,
                GameObject mouseUpSprite, float textureScale)
        {
            // Cloning means the passed sprites stay owned by the caller.
            mouseDownTextureGo = Instantiate(mouseDownSprite) as GameObject;
            mouseUpTextureGo = Instantiate(mouseUpSprite) as GameObject;

            mouseDownTextureGo.transform.localScale = textureScale * Vector3.one;
            mouseUpTextureGo.transform.localScale = textureScale * Vector3.one;
            // Order matters: the quads must be assigned here before ActualDimentions is read
            // below, because that getter uses mouseDownTextureGo's renderer.
            initializeTexturesFromGo(mouseDownTextureGo, mouseUpTextureGo);
            initializeTextBox(fontColor);
            textBox.FontSize = fontScale;
            textBox.AligmentMode = CCText.AlignmentMode.Center;
            setText(label);
            // The text area is 90% of the button on every axis; for example, bounds of 0.5 by 0.15
            // with depth 0.1 give 0.45 by 0.135 by 0.09.
            textBox.ActualDimentions = .9f * ActualDimentions;

            createColiderBackground();
        }

        public void initializeTextBox(Color color)
        {
            textBox = Instantiate<TextBox>();
            textBox.FontColor = color;
            textBox.gameObject.transform.parent = gameObject.transform;
        }

        public void setText(String text)
        {
            textBox.Text = text;
        }

        public string getText()
        {
            return textBox.Text;
        }

        /// <summary>
        /// The parameters shadow the fields, so `this.` is needed to store them and the event
        /// delegates read the fields. The local position is set before the reparenting, and Unity
        /// keeps the world position when a parent is assigned.
        /// </summary>
        public void initializeTexturesFromGo(GameObject mouseDownTextureGo, GameObject mouseUpTextureGo)
        {
            this.mouseDownTextureGo = mouseDownTextureGo;
            this.mouseUpTextureGo = mouseUpTextureGo;

            mouseDownTextureGo.transform.localPosition = new Vector3(0, 0, 2);
            mouseUpTextureGo.transform.localPosition = new Vector3(0, 0, 2);

            mouseDownTextureGo.gameObject.transform.parent = gameObject.transform;
            mouseUpTextureGo.gameObject.transform.parent = gameObject.transform;

            // Pressing swaps which quad is visible; the MouseUpEvent handler swaps them back.
            MouseDownEvent += delegate(MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e) {
                this.mouseDownTextureGo.SetActive(true);
                this.mouseUpTextureGo.SetActive(false);
            };

            MouseUpEvent += delegate(MyGameObject sender, Vector3 mouseWorldPosition, EventArgs e) {
                this.mouseDownTextureGo.SetActive(false);
                this.mouseUpTextureGo.SetActive(true);
            };

            mouseDownTextureGo.SetActive(false);
            mouseUpTextureGo.SetActive(true);
        }

        /// <summary>
        /// Width and height are world-space renderer bounds of the pushed quad, so they include any
        /// parent scaling; depth is fixed at 0.1.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get {
                float width = mouseDownTextureGo.GetComponent<Renderer>().bounds.max.x -
                              mouseDownTextureGo.GetComponent<Renderer>().bounds.min.x;

                float height = mouseDownTextureGo.GetComponent<Renderer>().bounds.max.y -
                               mouseDownTextureGo.GetComponent<Renderer>().bounds.min.y;

                Vector3 result = new Vector3(width, height, .1f);

                return result;
            }
        }

        /// <summary>
        /// Bounds are in world units, so dividing by the local scale gives a collider size in local
        /// units; for example, width 0.5 at localScale.x 2 gives a collider x of 0.25. Nothing
        /// happens without a BoxCollider.
        /// </summary>
        public override void correctColliderSize()
        {
            Vector3 actualDimentions = ActualDimentions;
            Vector3 localScale = gameObject.transform.localScale;
            BoxCollider collider = gameObject.GetComponent<BoxCollider>();
            if (collider != null) {
                collider.size = new Vector3(actualDimentions.x / localScale.x,
                                            actualDimentions.y / localScale.y, 1.5f);
            }
        }

        /// <summary>
        /// Returns an unparented object that the caller owns and must destroy. If Resources.Load
        /// finds no Texture2D at the path, the `as` cast yields null and the material gets no
        /// texture.
        /// </summary>
        protected static GameObject LoadImage(string path, float worldWidth, float worldHeight)
        {
            GameObject result = new GameObject("Image");
            result.transform.localPosition = new Vector3(0, 0, 2);
            result.transform.localScale = Vector3.one;
            result.transform.Rotate(0f, 180.0f, 90f);
            MeshFilter mf = (MeshFilter)result.AddComponent(typeof(MeshFilter));
            mf.mesh = Helpers.CreateMesh(worldHeight, worldWidth);
            MeshRenderer mr = result.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            mr.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            mr.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            Texture2D asd = Resources.Load(path) as Texture2D;
            mr.material.mainTexture = asd;
            return result;
        }

    }
}
