/*
 * Builds a round checkbox from two flat image objects, one for the checked state and one for the
 * unchecked state. The status field holds the checked state and starts true, yet both images are
 * deactivated when the object wakes. activateAll, correctCenter, the IsChecked setter and a tap
 * each leave only the image that matches status active. The control is always 0.1 by 0.1, and its
 * box collider is sized to that in world units.
 */
using System;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts;

namespace Scripts.Controls
{
    public class MyRoundCheckbox : MyGameObject
    {
        private GameObject trueTexture;
        private GameObject falseTexture;
        /// <summary>
        /// Starts true, so the checked image is the one shown until IsChecked is set or the box is
        /// tapped.
        /// </summary>
        private bool status = true;


        public MyRoundCheckbox()
            : base()
        {
        }

        public override void AwakeContent()
        {
            this.gameObject.name = "Checkbox";
            // ActualDimentions is fixed, so both images are 0.1 by 0.1.
            trueTexture = LoadImage( "Textures/ElrevanTextures/Other/roundCheckboxTrue",ActualDimentions.x, ActualDimentions.y);
            falseTexture = LoadImage("Textures/ElrevanTextures/Other/roundCheckboxFalse",ActualDimentions.x, ActualDimentions.y);

            trueTexture.gameObject.transform.parent = this.gameObject.transform;
            falseTexture.gameObject.transform.parent = this.gameObject.transform;

            // Both images start inactive; which one shows is decided when activateAll or
            // correctCenter runs.
            MyGameObject.deactivateGO(falseTexture);
            MyGameObject.deactivateGO(trueTexture);

            // The collider lets taps reach HandleTapEvent, and correctColliderSize sets its size.
            this.gameObject.AddComponent<BoxCollider>();

            this.TapEvent += new TapEventHandler(this.HandleTapEvent);
        }

        public override void activateAll()
        {
            // The base call comes first, so the image choice made here is the one that stays.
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
                status = value;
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
        /// Flips status and shows the matching image directly, without going through the IsChecked
        /// setter.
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

        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                return new Vector3(0.1f,0.1f,1f);
            }
        }
        /// <summary>
        /// Divides by local scale so the collider covers 0.1 in world terms: with scale 2 the
        /// collider size is 0.05 by 0.05 by 0.2.
        /// </summary>
        public override void correctColliderSize()
        {
            Vector3 dim = this.ActualDimentions;

            Vector3 scale = this.gameObject.transform.localScale;
            BoxCollider bc = this.gameObject.GetComponent<BoxCollider>();

            bc.size = new Vector3(dim.x / scale.x, dim.y / scale.y, 0.2f);
        }

        public override void correctCenter(bool animated = false)
        {
            // Image visibility is set after the base call, so it reflects status whatever the base
            // call changed.
            base.correctCenter(animated);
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
        /// Makes a textured quad: Helpers.CreateMesh gets the height first and then the width, and
        /// the object is turned 180 degrees about y and 90 degrees about z.
        /// </summary>
        private static GameObject LoadImage(String path, float worldWidth, float worldHeight)
        {
            GameObject img = new GameObject("Image");
            img.transform.localPosition = new Vector3(0, 0, 2);
            img.transform.localScale = new Vector3(1, 1, 1);
            img.transform.Rotate(new Vector3(0, 180, 90));


            MeshFilter filter = (MeshFilter)img.AddComponent(typeof(MeshFilter));
            filter.mesh = Helpers.CreateMesh(worldHeight, worldWidth);
            MeshRenderer renderer = (MeshRenderer)img.AddComponent(typeof(MeshRenderer));
            renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            renderer.material.color = new Color(1f, 1f, 1f, 1f);
            // A missing resource, or one that is not a Texture2D, leaves the quad with no texture,
            // since as yields null.
            Texture2D texture = Resources.Load(path) as Texture2D;
            renderer.material.mainTexture = texture;

            return img;
        }





    }
}
