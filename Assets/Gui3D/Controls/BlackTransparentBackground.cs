/*
 * A full-screen overlay parented to the orthographic camera. create builds one child plane colored
 * by a 1x1 texture, starting fully transparent, with a box collider so taps can hit it.
 * BackgroundColor later recolors that plane.
 */
using UnityEngine;
using Gui3D;
using System.Timers;

namespace Gui3D.Controls
{
	public class BlackTransparentBackground : MyGameObject
	{
		//This background must be independent of others
		private GameObject backgroundPlane;

		public BlackTransparentBackground ()
		{
		}

		/// <summary>
		/// Converts the screen's pixel size to world units through the orthographic camera to size
		/// the overlay.
		/// </summary>
		public void create()
		{
			create (Helpers.FromPixelsToWorldUnits (
				new Vector3 (Screen.width, Screen.height, gameObject.transform.position.z),
				BaseConfiguration.Script.orthographicCamera
				));
		}

		public void create (Vector3 actualDimentions)
		{
			this.ActualDimentions = actualDimentions;
			this.gameObject.name = "TransparentBackground";
			this.gameObject.transform.parent = BaseConfiguration.Script.orthographicCamera.transform;
			Color transparentColor = new Color (0, 0, 0, 0);
			GameObject instanceGo = new GameObject ("BackgroundPlane");
			instanceGo.transform.parent = gameObject.transform;
			instanceGo.transform.localScale = Vector3.one;
			instanceGo.transform.Rotate (0, 180, 00);
			
			MeshFilter meshFilter = (MeshFilter)instanceGo.AddComponent (typeof(MeshFilter));
			Vector3 scale = instanceGo.transform.localScale;
			meshFilter.mesh = Helpers.CreateMesh (actualDimentions.x / 1,
				actualDimentions.y / 1);
			
			MeshRenderer render = (MeshRenderer)instanceGo.AddComponent (typeof(MeshRenderer));
			render.material.shader = Shader.Find ("Mobile/Particles/Alpha Blended");
			// Both the single-pixel texture and the material tint carry the color, so its alpha
			// decides how see-through the plane is.
			Texture2D texture = new Texture2D (1, 1); //construyo textura 1x1
			texture.SetPixel (0, 0, transparentColor);
			texture.Apply (); //"guardo" esta textura
			render.material.mainTexture = texture;
			render.material.color = transparentColor;
			
			instanceGo.AddComponent<BoxCollider> ();
			BoxCollider collider = instanceGo.GetComponent<BoxCollider> ();
			// Thin collider with a depth of 0.05. The plane's scale is one, so the division keeps
			// the sizes as given.
			collider.size = new Vector3 (actualDimentions.x / scale.x, actualDimentions.y / scale.y, .05f);
			this.backgroundPlane = instanceGo;
		}

		public Color BackgroundColor {
			// Needs create to have run, since it looks up the plane's renderer. Each assignment
			// builds a new 1x1 texture.
			set {
				Color transparentColor = value;
				MeshRenderer render = this.backgroundPlane.GetComponent<MeshRenderer> ();
				Texture2D texture = new Texture2D (1, 1); //construyo textura 1x1
				texture.SetPixel (0, 0, transparentColor);
				texture.Apply (); //"guardo" esta textura
				render.material.mainTexture = texture;
				render.material.color = transparentColor;
			}
		}
	}
}
