/*
 * Shows a Google Static Maps image of one coordinate pair, with a red marker and an optional
 * custom icon, inside a two-way scrollable area with a zoom slider. create builds a square
 * EmptySpace as the image holder plus the slider, then loads zoom 14. Releasing the slider maps
 * its position onto zooms 10 to 16 and reloads only when the zoom changes. refreshMap builds the
 * request URL and starts a coroutine, and getMap swaps in a fresh image plane and fills it once
 * the download ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Data;
using iBoxDB.LocalServer;
using Scripts.Controls;

namespace Scripts.Pages
{
	public class GoogleMapSingleLandmark : MyPage
	{
		private Scrollable scrollable;
		private EmptySpace image;
		
		private string lat;
		private string lon;
		private string icon;
			
		public GoogleMapSingleLandmark(): base()
		{
		}

		public override void AwakeContent ()
		{
		}
		
		/// <summary>
		/// Stores lat, lon and icon for every later refresh. The slider must exist before
		/// refreshMap(14), because refreshMap moves it.
		/// </summary>
		public void create(string lat, string lon, string icon=null)
		{
			init("Mapa");
			
			this.lat = lat;
			this.lon = lon;
			this.icon = icon;
			scrollable = MyGameObject.Instantiate<Scrollable>();
			scrollable.ScrollingDirectionProperty = Scrollable.ScrollingDirection.Both;
			scrollable.hideScrollBar = true;
			image = MyGameObject.Instantiate<EmptySpace>();
			
			float maxWidth = Helpers.getScreenWorldDimentions().x;
			// A square as wide as the screen in world units, 0.1 deep.
			image.ActualDimentions = new Vector3(maxWidth,maxWidth,0.1f);
			image.createColiderBackground();
			scrollable.ActualDimentions = ActualDimentions * 0.9f;

			scrollable.AddChildren(image);
			this.AddChildren(scrollable);		
			
			slider = MyGameObject.Instantiate<Slider>();
			slider.create(Helpers.getScreenWorldDimentions().x * 0.65f, 0.5f);
			scrollable.AddChildren(slider);
			
			setBackground("Textures/ElrevanTextures/Backgrounds/fondoMapaAyuda",true);
			
			correctCenter(false);
			
			refreshMap(14);
			// Subscribed after the first load, so only user releases trigger reloads.
			slider.MouseUpEvent += HandleMouseUpEvent;
		}
		
		private Slider slider;
		
		void HandleMouseUpEvent (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e)
		{
			int sliderMaxZoom = 16;
			int sliderMinZoom = 10;
			
			// Maps Percentage 0..1 linearly onto 10..16 and rounds. For example, 0.4 gives 12.4,
			// which rounds to 12.
			int newZoom = Mathf.RoundToInt(slider.Percentage*(sliderMaxZoom-sliderMinZoom)+sliderMinZoom);
			if (currentZoom!=newZoom) {
				refreshMap(newZoom);
			}
		}
		
		public void refreshMap(int zoom)
		{
			// Recorded before the request so the next mouse-up compares against the latest zoom.
			currentZoom = zoom;
			
			string url = "http://maps.googleapis.com/maps/api/staticmap";
			var args = new Dictionary<string,string>();
			args["center"] = lat + "," + lon;
			if (icon==null) {
				// %7C is the encoded pipe that separates marker style from location.
				args["markers"] = "color:red%7C" + lat + "," + lon;
			}else{
				// The icon is escaped because it is placed inside a parameter value.
				args["markers"] = "icon:" + System.Uri.EscapeDataString(icon) + "%7Ccolor:red%7C" + lat + "," + lon;
			}
			args["zoom"] = "" + zoom;
			// Uses 640 pixels per world unit of page size. For example, a 1.0 × 1.5 page requests
			// 640x960, and scale 2 asks for double-density pixels.
			args["size"] = string.Format("{0}x{1}",(int)(640*ActualDimentions.x),(int)(640*ActualDimentions.y));
			args["scale"] = "2";
			args["maptype"] = "roadmap";
			args["sensor"] = "true";

			url += DictionaryToQueryString(args);
			WWW webClient = new WWW(url);		
			
			Coroutiner.StartCoroutine(waitRequest(webClient));
			
			correctCenter(false);
			// Re-centres the scroll so the marker at the map centre is in view.
			scrollable.setScrollPercentage(0.5f,0.5f);
			
			slider.transform.localPosition = new Vector3(0f,-0.7f,-1f);
		}
		
		/// <summary>
		/// Starts getMap with the scrollable's layer name, then yields until the download finishes.
		/// </summary>
		IEnumerator waitRequest(WWW webClient)
		{
			Coroutiner.StartCoroutine(getMap(webClient,LayerMask.LayerToName(scrollable.gameObject.layer)));
			yield return webClient;
		}

		/// <summary>
		/// Values are appended as given, so callers must pre-escape them. Pairs follow the
		/// dictionary's enumeration order, and an empty dictionary yields an empty string.
		/// </summary>
		private static string DictionaryToQueryString(Dictionary<string, string> dict)
		{
			if (dict.Count == 0)
				return string.Empty;
			
			StringBuilder sb = new StringBuilder("?");
			
			foreach (string key in dict.Keys)
			{
				sb.Append(key);
				sb.Append(@"=");
				sb.Append(dict[key]);
				sb.Append(@"&");
			}
			
			// Drops the trailing '&'. Example: "?a=1&b=2&" becomes "?a=1&b=2".
			string result = sb.ToString().Substring(0, sb.ToString().Length - 1);
			
			return result;
		}
		
		/// <summary>
		/// Destroys the previous plane together with its shared material and texture before
		/// building a new one, so repeated zooms do not pile up objects.
		/// </summary>
		public IEnumerator getMap(WWW www, string layer)
		{
			if (image.backgroundPlaneGo!=null) {
				Renderer oldRenderer = image.backgroundPlaneGo.GetComponent<Renderer>();
				if (oldRenderer!=null && oldRenderer.sharedMaterial!=null) {
					if (oldRenderer.sharedMaterial.mainTexture!=null) {
						GameObject.Destroy(oldRenderer.sharedMaterial.mainTexture);
					}
					GameObject.Destroy(oldRenderer.sharedMaterial);
				}
				GameObject.Destroy(image.backgroundPlaneGo);
				image.backgroundPlaneGo = null;
			}
			
			Shader shader = Shader.Find ("Mobile/Particles/Alpha Blended");
			
			image.backgroundPlaneGo = new GameObject("BackgroundPlane");
			image.backgroundPlaneGo.transform.parent = image.gameObject.transform;
			image.backgroundPlaneGo.transform.localPosition = Vector3.zero;
			image.backgroundPlaneGo.transform.localScale = Vector3.one;
			image.backgroundPlaneGo.transform.Rotate(0, 180, 90);
			
			MeshFilter _planeFilter = (MeshFilter)image.backgroundPlaneGo.AddComponent (typeof(MeshFilter));
			
			//Por defecto creaba 0.5 de ancho x 0.5 de alto
			Vector3 scale = Vector3.one * 0.5f;
			// Passes page height and width divided by 0.5. For example, a 1.0 × 1.5 page passes 3
			// then 2.
			_planeFilter.mesh = Helpers.CreateMesh(ActualDimentions.y/scale.y, ActualDimentions.x/scale.x);

			Renderer backgroundRenderer = image.backgroundPlaneGo.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			backgroundRenderer.material.shader = shader;
			
			Texture2D tex;
			// The fixed shader name contains Alpha, so the placeholder is ARGB32. It is a 1×1
			// texture that LoadImageIntoTexture later resizes to the downloaded image.
			if (shader.name.ToUpperInvariant().Contains("ALPHA")) {
				tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			}else{
				tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
			}
			backgroundRenderer.material.mainTexture = tex;
			
			MyMessageBox mb = null;			
			// The loading box stays up while the download runs and is destroyed after it, whether
			// or not the image was loaded.
			mb = MyMessageBox.Loading("Cargando", null, null,"Cybeno", false);
			yield return www;
			
			// If a newer getMap destroyed this plane during the wait, Unity's null check fails
			// here and the image is skipped.
			if (backgroundRenderer!=null && backgroundRenderer.material!=null && backgroundRenderer.material.mainTexture!=null) {
				www.LoadImageIntoTexture(backgroundRenderer.material.mainTexture as Texture2D);
			}
			
			mb.destroy();
		}
		
		/// <summary>
		/// The zoom of the most recent request, compared against the slider on release.
		/// </summary>
		private int currentZoom;
		
	}
}
