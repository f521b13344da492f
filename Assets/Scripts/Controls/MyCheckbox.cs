/*
 * A checkbox built from two child images, one shown at a time according to status, which starts
 * true. AwakeContent loads the default images, adds a BoxCollider, and toggles status on each tap.
 * Visibility is re-applied after activateAll and correctCenter, so the base calls cannot leave the
 * wrong image showing. Unless isResizable is set, the reported size stays fixed at 0.1 by 0.1, and
 * that size drives image and collider sizes.
 */
using System;
using UnityEngine;
using Gui3D.Base;

namespace Scripts.Controls
{
    public class MyCheckbox : MyGameObject
    {
        GameObject trueTexture;
        GameObject falseTexture;
        bool status = true;
        Vector3 actualDimentions = new Vector3(0.1f, 0.1f, 1.0f);

        public MyCheckbox() : base() { 
        }

        /// <summary>
        /// Old images are destroyed and new ones are sized from ActualDimentions. Neither new image
        /// is hidden here; their visibility follows on the next IsChecked set, tap, activateAll or
        /// correctCenter.
        /// </summary>
        public void changeTextures(string checkedTexture, string uncheckedTexture)
        {
            if (trueTexture != null)
            {
                UnityEngine.Object.Destroy(trueTexture);
            }
            if (falseTexture != null)
            {
                UnityEngine.Object.Destroy(falseTexture);
            }

            trueTexture = LoadImage(checkedTexture, ActualDimentions.x, ActualDimentions.y);
            falseTexture = LoadImage(uncheckedTexture, ActualDimentions.x, ActualDimentions.y);

            trueTexture.gameObject.transform.parent = this.gameObject.transform;
            falseTexture.gameObject.transform.parent = this.gameObject.transform;
        }

        public bool isResizable
        {
            get;
            set;
        }

        public override void AwakeContent()
        {
            this.gameObject.name = "Checkbox";
            trueTexture = LoadImage("Unity3DGUIResources/Textures/checkboxTrue", ActualDimentions.x, ActualDimentions.y);
            falseTexture = LoadImage("Unity3DGUIResources/Textures/checkboxFalse", ActualDimentions.x, ActualDimentions.y);

            trueTexture.gameObject.transform.parent = this.gameObject.transform;
            falseTexture.gameObject.transform.parent = this.gameObject.transform;

            
            // Both images start hidden until activateAll or correctCenter shows the right one.
            deactivateGO(falseTexture);
            deactivateGO(trueTexture);

            this.gameObject.AddComponent<BoxCollider>();
            TapEvent += new TapEventHandler(HandleTapEvent);
        }

        /// <summary>
        /// The base call runs first, and only then is the status applied, so the matching image is
        /// the one left active.
        /// </summary>
        override public void activateAll()
        {
            base.activateAll();
            if (status)
            {
                activateGO(trueTexture);
                deactivateGO(falseTexture);
            }
            else
            {
                activateGO(falseTexture);
                deactivateGO(trueTexture);
            }
        }

        public bool IsChecked
        {
            get
            {
                return status;
            }
            set
            {
                this.status = value;

                if (status)
                {
                    activateGO(trueTexture);
                    deactivateGO(falseTexture);
                }
                else
                {
                    activateGO(falseTexture);
                    deactivateGO(trueTexture);
                }
            }
        }

        /// <summary>
        /// Tapping flips the state with the same show/hide logic as the setter.
        /// </summary>
        private void HandleTapEvent(MyGameObject sender, EventArgs e)
        {
            status = !status;
            if (status)
            {
                activateGO(trueTexture);
                deactivateGO(falseTexture);
            }
            else
            {
                activateGO(falseTexture);
                deactivateGO(trueTexture);
            }
        }

        /// <summary>
        /// When not resizable, the getter ignores the stored size, although the setter still
        /// records it. Setting isResizable later exposes the last value set.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                if (isResizable)
                {
                    return actualDimentions;
                }
                else
                {
                    return new Vector3(0.1f, 0.1f, 1.0f);
                }
            }
            set
            {
                this.actualDimentions = value;
            }
        }

        /// <summary>
        /// The collider is sized in local space, so the world size is divided by the scale. For
        /// example, 0.1 wide at a local scale of 0.5 gives a local size of 0.2. The depth is fixed
        /// at 0.2.
        /// </summary>
        public override void correctColliderSize()
        {
            Vector3 actualDims = ActualDimentions;
            Vector3 scale = gameObject.transform.localScale;
            BoxCollider collider = gameObject.GetComponent<BoxCollider>();
            collider.size = new Vector3(actualDims.x / scale.x, actualDims.y / scale.y, 0.2f);
        }

        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);

	        if(status){
	                activateGO(trueTexture);
	                deactivateGO(falseTexture);
	        }else{
	                activateGO(falseTexture);
	                deactivateGO(trueTexture);   
	        }
        }

        /// <summary>
        /// Makes a quad at local z = 2 rotated (0, 180, 90), using an alpha-blended shader with a
        /// white tint. Height is passed to CreateMesh before width. The texture is loaded from
        /// Resources at the given path.
        /// </summary>
        static GameObject LoadImage(string path, float worldWidth, float worldHeight)
        {
            GameObject go = new GameObject("Image");
            go.transform.localPosition = new Vector3(0, 0, 2);
            go.transform.localScale = Vector3.one;
            go.transform.Rotate(0, 180, 90);
            MeshFilter filter = (MeshFilter)go.AddComponent(typeof(MeshFilter));
            filter.mesh = Helpers.CreateMesh(worldHeight, worldWidth);
            MeshRenderer renderer = go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
            renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            renderer.material.color = new Color(1, 1, 1, 1);
            Texture2D tex = Resources.Load(path) as Texture2D;
            renderer.material.mainTexture = tex;
            return go;
        }
    }
}
