// The start: builds the objects the Unity scene held, runs the engine stand-in's frames and turns
// typed commands into touches, key presses and keyboard text that go through the app's own input path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	public class Host
	{
		const int SettleFrames = 30;
		const int MaxFrames = 1800;
		static readonly TimeSpan TapPause = TimeSpan.FromMilliseconds(600);
		Camera orthographic, topOrthographic, perspective;
		DateTime settled = DateTime.Now;

		/// <summary>The seed folder beside the app's scripts, looked up from the program's folder.</summary>
		public static string FindStreamingAssets()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, "Assets", "StreamingAssets");
				if (Directory.Exists(path))
					return path;
			}
			throw new DirectoryNotFoundException("Assets/StreamingAssets not found");
		}

		public void Start(string persistentDataPath, string streamingAssetsPath)
		{
			Directory.CreateDirectory(persistentDataPath);
			Application.SetPaths(Path.GetDirectoryName(streamingAssetsPath), streamingAssetsPath, persistentDataPath);

			// The scene's objects are built inactive and woken together, as Unity loads a scene: fields first, then Awake.
			var main = new GameObject("OrthographicCamera");
			main.SetActive(false);
			orthographic = main.AddComponent<Camera>();
			orthographic.orthographic = true;
			orthographic.cullingMask = ~(LayerMask.GetMask("TopOrthCamera", "PerspectiveObjects"));
			topOrthographic = new GameObject("TopOrthographicCamera").AddComponent<Camera>();
			topOrthographic.orthographic = true;
			topOrthographic.depth = 2;
			topOrthographic.cullingMask = LayerMask.GetMask("TopOrthCamera", "AllOrthCameras");
			perspective = new GameObject("PerspectiveCamera").AddComponent<Camera>();
			perspective.orthographic = false;
			perspective.depth = 1;
			perspective.cullingMask = LayerMask.GetMask("PerspectiveObjects");
			var configuration = main.AddComponent<BaseConfiguration>();
			configuration.orthographicCamera = orthographic;
			configuration.TopOrthographicCamera = topOrthographic;
			configuration.perspectiveCamera = perspective;
			main.AddComponent<InputHandler>().useTopOrthCamera = true;
			main.AddComponent<MyKeyboard>();
			main.AddComponent<Bootstrap>();
			new GameObject("ECPNManager").AddComponent<Scripts.MyLibs.ECPNManager>();
			BuildPreinitializedSprites();
			main.SetActive(true);
			// As on the phone, the app gets the focus once it has started.
			EngineHost.Frame();
			EngineHost.ApplicationFocus(true);
			Settle();
		}

		/// <summary>ObjetosPreinicializados/Sprites/dropDown and .../checkBox with the sprites the code finds by name (blank art).</summary>
		static void BuildPreinitializedSprites()
		{
			var root = new GameObject("ObjetosPreinicializados");
			var sprites = new GameObject("Sprites");
			sprites.transform.parent = root.transform;
			AddSprites(sprites, "dropDown", "dropDownBlueRegular", "dropDownRegularSmall", "dropDownWhiteSmall", "dropDownSimpleSmall", "dropDownSimpleBlue");
			AddSprites(sprites, "checkBox", "checkboxMod", "checkbox");
			root.transform.position = new Vector3(0, 0, -1000);
		}

		static void AddSprites(GameObject parent, string holderName, params string[] names)
		{
			var holder = new GameObject(holderName);
			holder.transform.parent = parent.transform;
			foreach (string name in names)
			{
				var go = new GameObject(name);
				go.transform.parent = holder.transform;
				var texture = new Texture2D(64, 64);
				go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100f);
			}
		}

		/// <summary>Runs frames until no request, tween or short wait is pending (at least one second, at most a minute).</summary>
		public void Settle()
		{
			int idle = 0;
			var deadline = DateTime.Now.AddMinutes(1);
			// A reply still on its way is waited for in wall-clock time (a loaded machine answers late), not cut off by the frame count.
			for (int frame = 0; (frame < MaxFrames || WWW.Pending > 0 && DateTime.Now < deadline) && !Application.QuitRequested; frame++)
			{
				EngineHost.Frame();
				// While a reply is awaited the frames keep the phone's pace, so the app's own timers don't run ahead of the network.
				if (WWW.Pending > 0)
					System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Time.deltaTime));
				bool busy = WWW.Pending > 0 || iTween.Running > 0 || LeanTween.Running > 0;
				idle = busy ? 0 : idle + 1;
				if (idle >= SettleFrames)
					break;
			}
			settled = DateTime.Now;
		}

		public string Command(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 2);
			string verb = parts[0].ToLowerInvariant();
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			string note = null;
			switch (verb)
			{
				case "screen":
					break;
				case "tap":
					note = Tap(arg);
					break;
				case "type":
					note = TypeText(arg);
					break;
				case "drag":
					note = Drag(arg);
					break;
				case "clear":
					note = ClearText();
					break;
				case "back":
					Input.HostPressKey(KeyCode.Escape);
					Settle();
					break;
				case "wait":
					float seconds;
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
						return "usage: wait SECONDS";
					int frames = (int)Math.Ceiling(seconds / Time.deltaTime);
					EngineHost.Frames(frames);
					Settle();
					break;
				default:
					return "commands: screen | tap TEXT | tap X Y | drag X1 Y1 X2 Y2 | type TEXT | clear | back | wait SECONDS | quit";
			}
			return (note != null ? note + "\n" : "") + Screen();
		}

		string Tap(string arg)
		{
			string[] xy = arg.Split(' ');
			float x, y;
			Vector2 point;
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				point = new Vector2(x, UnityEngine.Screen.height - y);
			else
			{
				var item = Visible().FirstOrDefault(v => string.Equals(v.Label, arg, StringComparison.OrdinalIgnoreCase))
					?? Visible().FirstOrDefault(v => v.Label.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0);
				if (item == null)
					return "nothing on screen shows \"" + arg + "\"";
				point = item.Point;
			}
			// The app drops taps that come within half a second of wall-clock time after the control was built.
			var since = DateTime.Now - settled;
			if (since < TapPause)
				System.Threading.Thread.Sleep(TapPause - since);
			Input.HostTouch(point, TouchPhase.Began);
			EngineHost.Frame();
			Input.HostTouch(point, TouchPhase.Ended);
			EngineHost.Frame();
			Settle();
			return null;
		}

		/// <summary>A finger put down at (X1,Y1), moved over some frames to (X2,Y2) and lifted (pixels from the top left): scrolls lists.</summary>
		string Drag(string arg)
		{
			float[] v = arg.Split(' ').Select(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
			if (v.Length != 4 || v.Any(float.IsNaN))
				return "usage: drag X1 Y1 X2 Y2";
			const int steps = 20;
			for (int i = 0; i <= steps; i++)
			{
				var point = new Vector2(v[0] + (v[2] - v[0]) * i / steps, UnityEngine.Screen.height - (v[1] + (v[3] - v[1]) * i / steps));
				Input.HostTouch(point, i == 0 ? TouchPhase.Began : TouchPhase.Moved);
				EngineHost.Frame();
			}
			// Held still before it is lifted, so the list stops where the finger left it.
			var end = new Vector2(v[2], UnityEngine.Screen.height - v[3]);
			for (int i = 0; i < 10; i++)
			{
				Input.HostTouch(end, TouchPhase.Stationary);
				EngineHost.Frame();
			}
			Input.HostTouch(end, TouchPhase.Ended);
			EngineHost.Frame();
			Settle();
			return null;
		}

		/// <summary>Deletes the text of the input that has the keyboard (the keyboard stays open for a following type).</summary>
		string ClearText()
		{
			var keyboard = TouchScreenKeyboard.Current;
			if (keyboard == null || !keyboard.active || keyboard.done)
				return "no input has the keyboard: tap one first";
			keyboard.text = "";
			EngineHost.Frame();
			Settle();
			return null;
		}

		string TypeText(string text)
		{
			var keyboard = TouchScreenKeyboard.Current;
			if (keyboard == null || !keyboard.active || keyboard.done)
				return "no input has the keyboard: tap one first";
			keyboard.HostType(text);
			EngineHost.Frame();
			keyboard.HostDone();
			Settle();
			return null;
		}

		class Item
		{
			public string Label;
			public Vector2 Point;
			public bool Icon;
		}

		Camera CameraFor(GameObject go)
		{
			string layer = LayerMask.LayerToName(go.layer);
			if (layer == "TopOrthCamera")
				return topOrthographic;
			if (layer == "PerspectiveObjects")
				return perspective;
			return orthographic;
		}

		bool OnScreen(Vector2 p)
		{
			return p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height;
		}

		/// <summary>Inside the window of the scrolling panel it sits in, if any (its depth-mask planes hide the rest).</summary>
		static bool InScrollWindow(GameObject go, Vector3 world)
		{
			var scrollable = Helpers.FindScriptRecursively<Gui3D.Controls.Scrollable>(go);
			var window = scrollable == null ? null : scrollable.transform.Find("coliderBackground");
			if (window == null || window.GetComponent<Renderer>() == null)
				return true;
			Bounds bounds = window.GetComponent<Renderer>().bounds;
			return world.x >= bounds.min.x && world.x <= bounds.max.x && world.y >= bounds.min.y && world.y <= bounds.max.y;
		}

		static readonly FieldInfo tapHandlers = typeof(MyGameObject).GetField("TapEventHandlerList", BindingFlags.Instance | BindingFlags.NonPublic);

		List<Item> Visible()
		{
			var items = new List<Item>();
			foreach (var text in UnityEngine.Object.FindObjectsOfType(typeof(CCText)).Cast<CCText>())
			{
				if (text == null || !text.gameObject.activeInHierarchy || string.IsNullOrEmpty(text.Text) || text.Text.Trim().Length == 0)
					continue;
				var renderer = text.GetComponent<Renderer>();
				if (renderer != null && !renderer.enabled)
					continue;
				Vector3 center = renderer != null ? renderer.bounds.center : text.transform.position;
				Vector2 p = CameraFor(text.gameObject).WorldToScreenPoint(center);
				if (OnScreen(p) && InScrollWindow(text.gameObject, center))
					items.Add(new Item { Label = text.Text.Replace("\n", " ").Trim(), Point = p });
			}
			foreach (var control in UnityEngine.Object.FindObjectsOfType(typeof(MyGameObject)).Cast<MyGameObject>())
			{
				if (control == null || !control.gameObject.activeInHierarchy || control.GetComponentsInChildren<CCText>().Any(t => !string.IsNullOrEmpty(t.Text)))
					continue;
				bool tappable = tapHandlers.GetValue(control) != null
					|| control.GetType().GetMethod("OnTap", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.DeclaringType != typeof(MyGameObject);
				if (!tappable)
					continue;
				Vector2 p = CameraFor(control.gameObject).WorldToScreenPoint(control.transform.position);
				if (OnScreen(p) && InScrollWindow(control.gameObject, control.transform.position))
					items.Add(new Item { Label = control.gameObject.name, Point = p, Icon = true });
			}
			return items.OrderByDescending(i => Math.Round(i.Point.y)).ThenBy(i => i.Point.x).ToList();
		}

		/// <summary>The visible texts top to bottom, then the tappable icons, with their positions in pixels from the top left.</summary>
		public string Screen()
		{
			var sb = new StringBuilder();
			// An address the app opened since the last screen: the phone's browser (or store) shows it.
			while (Application.OpenedUrls.TryDequeue(out string url))
				sb.Append("[browser] ").Append(url).Append('\n');
			foreach (var item in Visible())
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0}({1:0},{2:0}) {3}\n", item.Icon ? "[icon] " : "", item.Point.x, UnityEngine.Screen.height - item.Point.y, item.Label);
			return sb.ToString().TrimEnd('\n');
		}
	}
}
