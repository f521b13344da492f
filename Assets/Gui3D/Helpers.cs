using System.Collections.Generic;
using UnityEngine;
using Gui3D.Controls;

/// <summary>
/// Static utilities of the Gui3D library: screen and pixel to world conversions, colours on a
/// 0-255 scale, layers, quad meshes, script lookup up the parents, and input helpers.
/// </summary>
public static class Helpers
{
	/// <summary>
	/// Full screen size in world units as seen by the camera, the orthographic one by default.
	/// </summary>
	public static Vector3 getScreenWorldDimentions (Camera camera = null)
	{
		if (camera == null) {
			camera = BaseConfiguration.Script.orthographicCamera;
		}
		return FromPixelsToWorldUnits (new Vector3 (Screen.width, Screen.height, 0), camera);
	}

	/// <summary>
	/// A size in pixels (x, y) as world units at world depth z; z is kept as given.
	/// </summary>
	public static Vector3 FromPixelsToWorldUnits (Vector3 pixels, Camera camera)
	{
		float distance = pixels.z - camera.transform.position.z;
		Vector3 world = camera.ScreenToWorldPoint (new Vector3 (pixels.x, pixels.y, distance)) - camera.ScreenToWorldPoint (new Vector3 (0, 0, distance));
		world.z = pixels.z;
		return world;
	}

	/// <summary>
	/// A size in world units (x, y) at world depth z as pixels; z is kept as given.
	/// </summary>
	public static Vector3 FromWorldUnitsToPixels (Vector3 worldUnits, Camera camera)
	{
		Vector3 pixels = camera.WorldToScreenPoint (worldUnits) - camera.WorldToScreenPoint (new Vector3 (0, 0, worldUnits.z));
		pixels.z = worldUnits.z;
		return pixels;
	}

	/// <summary>
	/// Colour from components on a 0-255 scale; opaque unless alpha is given.
	/// </summary>
	public static Color RGBColor (float r, float g, float b, float a = 255)
	{
		return new Color (r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// Puts the object and all its descendants on the layer.
	/// </summary>
	public static void setLayerRecursively (GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) {
			setLayerRecursively (child.gameObject, layer);
		}
	}

	public static void setLayerRecursively (GameObject go, string layerName)
	{
		setLayerRecursively (go, LayerMask.NameToLayer (layerName));
	}

	/// <summary>
	/// Puts the descendants, not the object itself, on the layer. Stops at a Scrollable so that an
	/// inner panel keeps the layer it assigned itself.
	/// </summary>
	public static void setChildrenLayer (GameObject go, int layer)
	{
		if (go.GetComponent<Scrollable> () == null) {
			for (int i = 0; i < go.transform.childCount; i++) {
				Transform child = go.transform.GetChild (i);
				child.gameObject.layer = layer;

				setChildrenLayer (child.gameObject, layer);
			}
		}
	}

	/// <summary>
	/// A width x height quad centred on the origin in the xy plane, with its texture spread over it.
	/// </summary>
	public static Mesh CreateMesh (float width, float height)
	{
		Mesh mesh = new Mesh ();
		mesh.vertices = new Vector3[] {
			new Vector3 (-width / 2, -height / 2, 0),
			new Vector3 (width / 2, -height / 2, 0),
			new Vector3 (width / 2, height / 2, 0),
			new Vector3 (-width / 2, height / 2, 0)
		};
		mesh.uv = new Vector2[] { new Vector2 (0, 0), new Vector2 (1, 0), new Vector2 (1, 1), new Vector2 (0, 1) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.normals = new Vector3[] { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward };
		return mesh;
	}

	/// <summary>
	/// The first T found on the object or, failing that, on its nearest ancestor; null if none or
	/// if go is null.
	/// </summary>
	public static T FindScriptRecursively<T> (GameObject go) where T : Component
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) {
			T script = t.GetComponent<T> ();
			if (script != null) {
				return script;
			}
		}
		return null;
	}

	public static MyGameObject FindScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<MyGameObject> (go);
	}

	public static Scrollable FindScrollableScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<Scrollable> (go);
	}

	public static Draggable FindDraggableScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<Draggable> (go);
	}

	public static Droppable FindDroppableScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<Droppable> (go);
	}

	public static Carousel FindCarouselScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<Carousel> (go);
	}

	public static NovedadesCarousel FindNovedadesCarouselScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<NovedadesCarousel> (go);
	}

	public static CarouselNovedadesELREVAN FindCarouselNovedadesELREVANScriptRecursively (GameObject go)
	{
		return FindScriptRecursively<CarouselNovedadesELREVAN> (go);
	}

	/// <summary>
	/// The first key in the dictionary's order, or null when it is empty.
	/// </summary>
	public static string getFirstKeyOf (Dictionary<string, string> dictionary)
	{
		foreach (string key in dictionary.Keys) {
			return key;
		}
		return null;
	}

	/// <summary>
	/// The speed after deltaTime under a constant acceleration against its sign (acceleration is
	/// negative); it stops at zero and never reverses.
	/// </summary>
	public static float newDeceleratedSpeed (float speed, float deltaTime, float acceleration)
	{
		float magnitude = Mathf.Max (0f, Mathf.Abs (speed) + acceleration * deltaTime);
		return speed < 0 ? -magnitude : magnitude;
	}

	/// <summary>
	/// True when two pointer positions in pixels are far enough apart to count as a drag rather
	/// than a tap: more than 3% of the screen's shorter side.
	/// </summary>
	public static bool mouseDistanceRepresentative (Vector3 position, Vector3 otherPosition)
	{
		Vector3 delta = position - otherPosition;
		delta.z = 0;
		return delta.magnitude > 0.03f * Mathf.Min (Screen.width, Screen.height);
	}

	/// <summary>
	/// A ray that starts at the world point and runs the way the camera looks through the screen
	/// point (straight ahead for an orthographic camera).
	/// </summary>
	public static Ray getRaycastFromWorldPoint (Vector3 screenPoint, Vector3 worldPoint, Camera camera)
	{
		return new Ray (worldPoint, camera.ScreenPointToRay (screenPoint).direction);
	}

	/// <summary>
	/// Lowest world z of the renderers of the object and its descendants; the object's own z when
	/// it has none.
	/// </summary>
	public static float getMinZBound (GameObject go)
	{
		float min = float.PositiveInfinity;
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer> ()) {
			min = Mathf.Min (min, renderer.bounds.min.z);
		}
		return float.IsPositiveInfinity (min) ? go.transform.position.z : min;
	}

	/// <summary>
	/// Highest world z of the renderers of the object and its descendants; the object's own z when
	/// it has none.
	/// </summary>
	public static float getMaxZBound (GameObject go)
	{
		float max = float.NegativeInfinity;
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer> ()) {
			max = Mathf.Max (max, renderer.bounds.max.z);
		}
		return float.IsNegativeInfinity (max) ? go.transform.position.z : max;
	}
}
