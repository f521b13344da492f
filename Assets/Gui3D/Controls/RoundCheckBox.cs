/*
 * Two-state toggle drawn as two image planes, one for checked and one for unchecked, with only one
 * active at a time. It starts checked. Each tap flips the state, and IsChecked sets it from code;
 * both work by switching which plane is active. Its size is fixed at 0.25 by 0.1 by 1, and the
 * collider is scaled so it covers that size in world units.
 */
using UnityEngine;
using System;

namespace Gui3D.Controls
{
    public class RoundCheckBox : MyGameObject
    {
        private GameObject trueTexture;
        private GameObject falseTexture;
        private bool status = true;

        public RoundCheckBox()
        {
            
        }

        public override void AwakeContent()
        {
            gameObject.name = "RoundCheckbox";
            // Each image is half of the fixed width and the full height: 0.125 by 0.1.
            this.trueTexture = LoadImage("Textures/checkPress", this.ActualDimentions.x / 2f, this.ActualDimentions.y);
            this.falseTexture = LoadImage("Textures/checkNotPress", this.ActualDimentions.x / 2f, this.ActualDimentions.y);
            this.trueTexture.gameObject.transform.parent = this.gameObject.transform;
            this.falseTexture.gameObject.transform.parent = this.gameObject.transform;
            falseTexture.SetActive(false);
            gameObject.AddComponent<BoxCollider>();
            TapEvent += new MyGameObject.TapEventHandler(HandleTapEvent);
        }

        public bool IsChecked
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
                this.trueTexture.SetActive(this.status);
                this.falseTexture.SetActive(!this.status);
            }
        }

        private void HandleTapEvent(MyGameObject sender, EventArgs e)
        {
            this.status = !this.status;
            this.trueTexture.SetActive(status);
            this.falseTexture.SetActive(!status);
        }

        override public Vector3 ActualDimentions
        {
            get
            {

                return new Vector3(2.50f / 10.00f, 1.00f / 10.00f, 1.00f);

            }
        }


        override public void correctColliderSize()
        {
            Vector3 dim = this.ActualDimentions;
            Vector3 localScale = this.gameObject.transform.localScale;
            BoxCollider boxCollider = this.gameObject.GetComponent<BoxCollider>();
            // Dividing by local scale undoes the transform's scaling. With a local x scale of 2,
            // the size of 0.125 covers the full 0.25 in world units. Depth is fixed at 0.2.
            boxCollider.size = new Vector3(dim.x / localScale.x, dim.y / localScale.y, 0.2f);
        }


		private static GameObject LoadImage(string path, float worldWidth, float worldHeight)
		{
			GameObject imageGo = new GameObject("Image");
		// Set while the object has no parent, so this is a world position, which Unity keeps when
		// AwakeContent later assigns the parent.
		imageGo.transform.localPosition=new Vector3(0f,0f,2f);
			imageGo.transform.localScale=UnityEngine.Vector3.one;
			// The quad from Helpers.CreateMesh, which takes height first and width second, is
			// turned 180 degrees about y and 90 about z. It is drawn with an alpha-blended mobile
			// particle shader and a white tint, so the texture shows in its own colours.
			imageGo.transform.Rotate(0.00f,180.00f,90.00f);
			MeshFilter meshFilter=(MeshFilter)imageGo.AddComponent(typeof(MeshFilter));
			meshFilter.mesh = Helpers.CreateMesh(worldHeight,worldWidth);
			MeshRenderer mr=imageGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			mr.material.shader=Shader.Find("Mobile/Particles/Alpha Blended");
			mr.material.color=new Color(1f,1f,1f,1f);
			Texture2D texture = Resources.Load(path) as Texture2D;
			mr.material.mainTexture=texture;
			return imageGo;
		}
    }
}
