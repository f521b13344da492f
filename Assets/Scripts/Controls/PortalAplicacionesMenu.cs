/*
 * Builds a tile that previews an application. A white 0.55 square stack holds the content, and an
 * icon plane is drawn on the tile itself. Paths starting with "file" are loaded asynchronously
 * through WWW in the setIcon coroutine. Other paths that don't start with "http" are applied
 * directly as a background resource, and http paths get no icon from create. The tile reports the
 * stack's dimensions as its own, so create must run before ActualDimentions is read.
 */
using System;
using System.Collections;
using Gui3D.Controls;
using UnityEngine;
using Scripts.Data;


namespace Scripts.Controls
{
    /// <summary>
    /// Botón que contiene una vista previa de una aplicación del menu
    /// Portal aplicaciones
    /// </summary>
    public class PortalAplicacionesMenu : MyGameObject
    {
        public VerticalStack verticalStack { get; set; }

        public PortalAplicacionesMenu()
        {

        }

        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                // Reading this before create fails, because verticalStack is only assigned there.
                return this.verticalStack.ActualDimentions;
            }
        }

        public void create(string iconPath)
        {
            this.verticalStack = Instantiate<VerticalStack>();
            this.verticalStack.ActualDimentions = new Vector3(0.55f, 0.55f, 0.1f);
            this.verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Bottom;
            this.verticalStack.setBackground(Color.white);

            // "file" is tested first, so a local file URL takes the asynchronous path and not the
            // resource path.
            if (iconPath.StartsWith("file"))
            {
                var www = new WWW(iconPath);
                Coroutiner.StartCoroutine(this.setIcon(www, "Default"));
            }
            else
            {
                if (iconPath.StartsWith("http") == false)
                {
                    this.setBackground(iconPath, true);
                    // Uses the same offset (z -1.8) and 95% scale that setIcon applies, so both
                    // icon sources sit the same way.
                    this.backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, -1.8f);
                    this.backgroundPlaneGo.transform.localScale = Vector3.one * 0.95f;
                }
            }

            this.AddChildren(this.verticalStack);
            // Sets a 0.04 margin on every side, replacing any earlier Margin object.
            this.MarginProperty = new Margin(0.04f);

            this.createColiderBackground();
        }

        /// <summary>
        /// Creates the icon plane hidden, with a 1x1 placeholder texture, and waits for the
        /// download. It then copies the image into that texture and shows the plane. A non-empty
        /// layer name sets the plane's layer.
        /// </summary>
        public IEnumerator setIcon(WWW www, string layer)
        {
            this.backgroundPlaneGo = new GameObject("BackgroundPlane");
            deactivateGO(this.backgroundPlaneGo);

            if (layer != string.Empty)
            {
                this.backgroundPlaneGo.layer = LayerMask.NameToLayer(layer);
            }

            this.backgroundPlaneGo.transform.parent = this.gameObject.transform;
            this.backgroundPlaneGo.transform.localPosition = new Vector3(0, 0, -1.8f);
            this.backgroundPlaneGo.transform.localScale = Vector3.one * 0.95f;

            this.backgroundPlaneGo.transform.Rotate(0, 180, 90);

            var meshFilter = (MeshFilter)this.backgroundPlaneGo.AddComponent(typeof(MeshFilter));

            var s = this.gameObject.transform.localScale;
            // The mesh size is divided by the tile's local scale so its world size matches the
            // tile. For example, a scale of 2 turns 0.55 into 0.275 local units.
            meshFilter.mesh = Helpers.CreateMesh(this.ActualDimentions.y / s.y, this.ActualDimentions.x / s.x);

            var backgroundRenderer = (MeshRenderer)((this.backgroundPlaneGo.AddComponent(typeof(MeshRenderer))) as MeshRenderer);
            backgroundRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            var tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            backgroundRenderer.material.mainTexture = tex;

            // Suspends the coroutine until the WWW request finishes.
            yield return www;

            // Any exception from loading the image is discarded. The plane is activated after the
            // attempt either way.
            try
            {
                www.LoadImageIntoTexture(backgroundRenderer.material.mainTexture as Texture2D);
            }
            catch (Exception)
            {
            }
            activateGO(this.backgroundPlaneGo);
        }
    }
}
