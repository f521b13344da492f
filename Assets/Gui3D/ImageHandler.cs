using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;

/// <summary>
/// Builds flat textured image objects from a web address or from Resources, each with its own mesh
/// and material.
/// </summary>
public static class ImageHandler
{
		/// <summary>
		/// Size of the renderer's world-space bounding box on x and y, so it reflects the object's
		/// scale and rotation as well as its mesh.
		/// </summary>
		public static Vector2 getImageWorldDimentions (GameObject go)
	{
		float width = go.GetComponent<Renderer>().bounds.max.x -
			go.GetComponent<Renderer> ().bounds.min.x;
		float height = go.GetComponent<Renderer>().bounds.max.y -
			go.GetComponent<Renderer>().bounds.min.y;
		return new Vector2 (width, height);
	}

	/// <summary>
	/// Runs as a coroutine, so the plane exists right away but only gets a mesh and renderer once
	/// the download finishes and succeeds. On failure, or when the texture is empty, the plane is
	/// left without a renderer.
	/// </summary>
	public static IEnumerator	getImageFromURLIE (GameObject plane, WWW www, float worldWidth, float worldHeight, Shader shader)
	{
		plane.transform.localPosition = Vector3.zero;
		plane.transform.localScale = Vector3.one;
		plane.transform.Rotate (0, 180, 90);

		Texture2D tex;
		// The texture format follows the shader name, so only shaders with "alpha" in the name
		// keep transparency. The 1x1 size is a placeholder that LoadImageIntoTexture replaces.
		if (shader.name.ToUpperInvariant ().Contains ("ALPHA"))
			tex = new Texture2D (1, 1, TextureFormat.ARGB32, false);
		else
			tex = new Texture2D (1, 1, TextureFormat.RGB24, false);

		// Wait for download to complete
		yield return www;

		// The actual error code is not trivial to extract at the moment.
		// see http://answers.unity3d.com/questions/502597/www-error-codes.html
		if (www.error == null || www.error.Trim().Length == 0 ||
			(www.responseHeaders.ContainsKey("STATUS") && www.responseHeaders["STATUS"].Contains(HttpStatusCode.OK.ToString())))
		{
			// This replaces the texture's size and contents with the downloaded image.
			www.LoadImageIntoTexture(tex);

			// Add a Mesh Filter component to the card
			MeshFilter filter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));

			// A zero-sized texture gets no mesh or renderer, so nothing is drawn.
			if (!Mathf.Approximately(tex.width, 0) && !Mathf.Approximately(tex.height, 0))
			{
				// The mesh uses the requested world size as given, so the image's aspect ratio is
				// not kept.
				filter.mesh = Helpers.CreateMesh (worldWidth, worldHeight);
				
				MeshRenderer renderer = plane.AddComponent<MeshRenderer> ();
				renderer.material.shader = shader;
				renderer.material.mainTexture = tex;
			}
		}
	}

	/// <summary>
	/// Loads the image into the plane object given the url. The image will not be preserve its dimensions ratio.
	/// </summary>
	/// <returns>The image Plane gameObject.</returns>
	/// <param name="url">The url of the image.</param>
	/// <param name="worldWidth">The desired world width for the image plane.</param>
	/// <param name="worldHeight">World height.</param>
	/// <param name="shader">Which Unity shader will use the object's material to be rendered. 
	/// (If not specified the Mobile/Particles/Alpha Blended shader will be used)</param>  
	public static GameObject getImageFromURL (string url, float worldWidth, float worldHeight, Shader shader = null)
	{
		// Returned before the download completes, so callers can parent and place it at once.
		GameObject plane = new GameObject ("Image");
		
		WWW www = new WWW(url);
		// The added component only hosts the coroutine. If the object is destroyed or deactivated
		// first, the image never loads.
		MonoBehaviour mono = plane.AddComponent(typeof(MonoBehaviour)) as MonoBehaviour;
		if (shader == null)
			mono.StartCoroutine (getImageFromURLIE (plane, www, worldWidth, worldHeight, Shader.Find ("Mobile/Particles/Alpha Blended")));
		else
			mono.StartCoroutine (getImageFromURLIE (plane, www, worldWidth, worldHeight, shader));
		
		return plane;
	}

	/// <summary>
	/// Loads the image from resources.
	/// </summary>
	/// <returns>The image from resources.</returns>
	/// <param name="path">Path.</param>
	/// <param name="worldWidth">Desired world width.</param>
	public static GameObject getImageFromResources (string path, float worldWidth)
	{
		GameObject plane = new GameObject("Image");
		plane.transform.localPosition = new Vector3 (0, 0, 2);
		plane.transform.localScale = Vector3.one;
		plane.transform.Rotate (0, 180, 90);
		
		MeshFilter filter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
		
		Texture2D texture = Resources.Load (path) as Texture2D;
		// imageScale is width over height, e.g. 200x100 gives 2. A texture missing from Resources
		// makes this line throw, and a zero height gives an infinite ratio.
		float imageScale = (float)texture.width / texture.height;
		// Width is passed second here, as in the height variant. For worldWidth 4 and ratio 2 this
		// gives CreateMesh(2, 4).
		filter.mesh = Helpers.CreateMesh (worldWidth / imageScale, worldWidth);
		
		MeshRenderer renderer = plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
		renderer.material.color=new Color(1.0f,1.0f,1.0f,1.0f);
		renderer.material.mainTexture = texture;
		
		return plane;
	}

	/// <summary>
	/// Gets the image from resources.
	/// </summary>
	/// <returns>The image from resources.</returns>
	/// <param name="path">Path.</param>
	/// <param name="worldHeight">Desired world height.</param>
	public static GameObject getImageFromResourcesH (string path, float worldHeight)
	{
		// Same as getImageFromResources, but the size is derived from a target height instead of a
		// width.
		GameObject plane = new GameObject("Image");
		plane.transform.localPosition = new Vector3 (0, 0, 2);
		plane.transform.localScale = Vector3.one;
		plane.transform.Rotate (0, 180, 90);
		
		MeshFilter filter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
		
		Texture2D texture = Resources.Load (path) as Texture2D;
		float imageScale = (float)texture.width / texture.height;
		// For worldHeight 3 and ratio 2 this gives CreateMesh(3, 6), so the second size follows
		// the image width.
		filter.mesh = Helpers.CreateMesh (worldHeight, worldHeight * imageScale);
		
		MeshRenderer renderer = plane.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
		renderer.material.color=new Color(1.0f,1.0f,1.0f,1.0f);
		renderer.material.mainTexture = texture;
		
		return plane;
	}
}
