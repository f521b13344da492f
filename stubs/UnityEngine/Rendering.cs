// Stand-in for the Unity engine: renderers, meshes, materials, textures, sprites and Resources. Nothing is drawn;
// what is measured is real: Renderer.bounds from the mesh (or sprite) through the transform, texture sizes from the
// image headers. Missing art (no file under <dataPath>/Resources) loads as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }

        // the renderer's own copy of its material, made on first use (Unity's "(Instance)")
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m == null || m.owner != this) sharedMaterial = m = new Material(m ?? new Material(Shader.Find("Diffuse"))) { owner = this };
                return m;
            }
            set => sharedMaterial = value;
        }

        public Material[] materials { set => mats = (Material[])value.Clone(); }

        // what it draws, in its transform's own space
        internal virtual Bounds? LocalBounds() => GetComponent<MeshFilter>()?.sharedMesh?.bounds;

        public Bounds bounds => LocalBounds() is Bounds b ? Spatial.ToWorld(transform, b) : new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        internal override Bounds? LocalBounds() => sprite?.bounds;
    }

    public struct Rect
    {
        /// <summary>
        /// x and y are dropped, so only the size is kept; Unity's Rect keeps its position as well.
        /// </summary>
        public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        // pivot in parts of the rect (0.5, 0.5 = centre); pixelsPerUnit pixels make one world unit
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0);
            return new Sprite { bounds = new Bounds(center, size), name = texture?.name ?? "" };
        }
    }

    public class MeshFilter : Component
    {
        Mesh shared;

        public Mesh sharedMesh { get => shared; set => shared = value; }

        // the filter's own mesh: one it was given, or a copy of one another filter owns (e.g. after Instantiate)
        public Mesh mesh
        {
            get
            {
                // Unlike Unity, a mesh that no filter owns yet is taken over rather than copied,
                // so edits through this getter also reach every other holder of that mesh.
                if (shared != null && shared.owner != null && shared.owner != this) shared = shared.Copy();
                if (shared != null) shared.owner = this;
                return shared;
            }
            set
            {
                shared = value;
                if (value != null && value.owner == null) value.owner = this;
            }
        }
    }

    public class Mesh : Object
    {
        internal MeshFilter owner;
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        int[][] tris = { new int[0] };

        public Vector3[] vertices
        {
            get => (Vector3[])verts.Clone();
            set { verts = (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])value.Clone(); }
        public int[] triangles { get => tris.SelectMany(t => t).ToArray(); set => tris = new[] { (int[])value.Clone() }; }
        public Bounds bounds { get; set; }

        public int subMeshCount
        {
            get => tris.Length;
            set => Array.Resize(ref tris, Math.Max(1, value));
        }

        public void SetTriangles(int[] triangles, int submesh) => tris[submesh] = (int[])(triangles ?? new int[0]).Clone();
        public void RecalculateBounds() => bounds = Spatial.Around(verts);

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0];
            tris = new[] { new int[0] };
            bounds = default;
        }

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance", verts = verts, norms = norms, uvs = uvs, cols = cols,
            tris = tris.Select(t => (int[])t.Clone()).ToArray(), bounds = bounds,
        };
    }

    public class Material : Object
    {
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture;
            name = source.name.EndsWith(" (Instance)") ? source.name : source.name + " (Instance)";
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public void SetColor(string propertyName, Color value)
        {
            // Only "_Color" is kept and any other property name is ignored; Unity stores a value
            // under each name.
            if (propertyName == "_Color") color = value;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        // every shader the code names is taken as present (the project's own shaders are not here)
        public static Shader Find(string name)
        {
            // Unity gives null for a shader that is not in the build; here any name gives a
            // shader.
            if (name == null) return null;
            if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public enum TextureFormat { ARGB32 = 5, RGB24 = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
        }

        /// <summary>
        /// Pixels are not stored, so SetPixel and Apply have no effect; Unity keeps the pixels and
        /// uploads them on Apply.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }

        // reads the size from a PNG or JPEG header; anything else is refused
        public bool LoadImage(byte[] data)
        {
            if (data == null || !ImageSize(data, out int w, out int h)) return false;
            width = w; height = h;
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 3 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                int length = d[i + 2] << 8 | d[i + 3];
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame && i + 8 < d.Length)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done; Unity reports false until the work has finished.
        /// </summary>
        public bool isDone => true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Host: assets that are not image files (e.g. the text stand-in's fonts), asked first by path.</summary>
        public static Func<string, Object> Provider { get; set; }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!loaded.TryGetValue(path, out var asset) || asset == null)
                asset = Provider?.Invoke(path) ?? FromFile(path) ?? Placeholder(path, systemTypeInstance);
            if (asset == null || !systemTypeInstance.IsInstanceOfType(asset)) return null;
            return loaded[path] = asset;
        }

        static Texture2D FromFile(string path)
        {
            foreach (var ext in new[] { ".png", ".jpg", ".jpeg" })
            {
                var file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (!File.Exists(file)) continue;
                var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                tex.LoadImage(File.ReadAllBytes(file));
                return tex;
            }
            return null;
        }

        // missing art, told apart by the type asked for or else by the project's folders (Textures, Materials,
        // Prefabs; font materials are named material*): a blank texture, a plain material, an empty prefab
        static Object Placeholder(string path, Type type)
        {
            var segments = path.Split('/');
            string name = segments[segments.Length - 1];
            bool Asked<T>(string folder) => type != typeof(Object) ? type.IsAssignableFrom(typeof(T)) : segments.Contains(folder);
            if (Asked<Texture2D>("Textures")) return new Texture2D(128, 128) { name = name };
            if (Asked<Material>("Materials") || type == typeof(Object) && name.StartsWith("material"))
                return new Material(Shader.Find("Diffuse")) { name = name };
            if (Asked<GameObject>("Prefabs"))
            {
                // a prefab is not part of the scene: kept inactive so nothing finds, updates or hits it
                var prefab = new GameObject(name);
                prefab.SetActive(false);
                return prefab;
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The whole cache is dropped, so a later Load gives a new object even for an asset
            // still in use; Unity unloads only assets nothing refers to.
            loaded.Clear();
            return new AsyncOperation();
        }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace { get; set; } = true;
        /// <summary>
        /// The vertex count, positions, widths and colours are all ignored here.
        /// </summary>
        public void SetVertexCount(int count) { }
        public void SetPosition(int index, Vector3 position) { }
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    public enum LightType { Point }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float maxEmission { get; set; }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public sealed class GUILayoutOption { }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
    }
}
