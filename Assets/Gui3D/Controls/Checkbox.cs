/*
 * Shows a two-state checkbox as one of two textured quads parented under this object; it starts
 * checked and flips its state on each tap. AwakeContent builds both quads hidden and adds a
 * BoxCollider. activateAll, correctCenter, the IsChecked setter and the tap handler each show the
 * quad for the current state and hide the other.
 */
using System;
using UnityEngine;

namespace Gui3D.Controls
{
	/// <summary>
	/// Checkbox.
	/// </summary>
	public class Checkbox : MyGameObject
	{
		GameObject trueTexture;
		GameObject falseTexture;

		/// <summary>
		/// Starts checked, but neither quad is visible until one of the paths that show the
		/// matching quad runs.
		/// </summary>
		private bool status = true;

		#region MonoBehaviour methodes
		public override void AwakeContent()
		{
            gameObject.name = "Checkbox";
            string path = "Unity3DGUIResources/Textures/";

            trueTexture = LoadImage(path + "checkboxTrue", this.ActualDimentions.x, this.ActualDimentions.y);
            falseTexture = LoadImage(path + "checkboxFalse", this.ActualDimentions.x, this.ActualDimentions.y);
			trueTexture.gameObject.transform.parent = gameObject.transform;
			falseTexture.gameObject.transform.parent = gameObject.transform;
			
			MyGameObject.deactivateGO(falseTexture);
			MyGameObject.deactivateGO(trueTexture);

			this.gameObject.AddComponent<BoxCollider>();
			this.TapEvent += HandleTapEvent;
		}
		
		public override void activateAll ()
		{
			base.activateAll ();
			if(status)
			{
				MyGameObject.activateGO(trueTexture);
				MyGameObject.deactivateGO(falseTexture);
			}
			else
			{
				MyGameObject.activateGO(falseTexture);
				MyGameObject.deactivateGO(trueTexture);
			}
		}

		public bool IsChecked
		{
			get { return status; }
			// Setting the value shows the matching quad at once and, unlike a tap, does not go
			// through HandleTapEvent.
			set 
			{
				status = value;
				if(status)
				{
					MyGameObject.activateGO(trueTexture);
					MyGameObject.deactivateGO(falseTexture);
				}
				else
				{
					MyGameObject.activateGO(falseTexture);
					MyGameObject.deactivateGO(trueTexture);
				}
			}
		}
		
		void HandleTapEvent (MyGameObject sender, EventArgs e)
		{
            status = !status;
			
			if(status)
			{
				MyGameObject.activateGO(trueTexture);
				MyGameObject.deactivateGO(falseTexture);
			}
			else
			{
				MyGameObject.activateGO(falseTexture);
				MyGameObject.deactivateGO(trueTexture);
			}
		}
		#endregion


		public override Vector3 ActualDimentions { 
			get {
				return new Vector3(0.25f,0.1f,1);
			}
		}
		
		/// <summary>
		/// Divides by localScale so the collider, sized in local space, covers the fixed
		/// dimensions. With x and y scale 0.5 it becomes 0.5 by 0.2, with a fixed depth of 0.2.
		/// </summary>
		public override void correctColliderSize ()
		{
			var dimentions = ActualDimentions;
			var localScale = gameObject.transform.localScale;
			BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
			boxCollider.size = new Vector3(dimentions.x/localScale.x,dimentions.y/localScale.y,0.2f);
		}

		public override void correctCenter (bool animated = false)
		{
			base.correctCenter(animated);
			
			if(status)
			{
				MyGameObject.activateGO(trueTexture);
				MyGameObject.deactivateGO(falseTexture);
			}
			else
			{
				MyGameObject.activateGO(falseTexture);
				MyGameObject.deactivateGO(trueTexture);
			}
		}

		/// <summary>
		/// Builds a standalone quad at local z 2, turned 180 degrees about y and 90 about z, using
		/// an alpha-blended mobile shader. If Resources.Load finds no texture at the path, the
		/// material is left without one. The caller parents the quad afterwards.
		/// </summary>
		static GameObject LoadImage(string path, float worldWidth, float worldHeight)
		{
			GameObject gameObject = new GameObject("Image");
			gameObject.transform.localPosition = new Vector3(0,0,2); //Puse 2 para que quedara por delante del promo
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.Rotate(0, 180, 90);
			
			MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent(typeof( MeshFilter ));
			meshFilter.mesh = Helpers.CreateMesh(worldHeight, worldWidth);
			
			MeshRenderer meshRenderer = gameObject.AddComponent(typeof( MeshRenderer )) as MeshRenderer;

            meshRenderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            meshRenderer.material.color = new Color(1, 1, 1, 1);
			
			Texture2D tex = Resources.Load(path) as Texture2D;
			meshRenderer.material.mainTexture = tex;
			
			return gameObject;
		}

	}
}
