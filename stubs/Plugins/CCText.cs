// Stand-in for Catlike Coding Text Box's CCText: lays a string out as a text mesh (a quad of 4 vertices per visible character) wrapped at Width by the font's character widths.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class CCText : MonoBehaviour
{
    public enum AlignmentMode { Left, Center, Right, Justify }
    public enum VerticalAnchorMode { Top, Middle }
    public enum HorizontalAnchorMode { Left, Center }

    const float Tolerance = 0.001f;
    static readonly CCFont plainFont = new CCFont();

    // The laid-out text: 4 vertices (top-left, top-right, bottom-left, bottom-right) per character above ' ', in text order.
    public Vector3[] vertices = new Vector3[0];
    public Color[] colors = new Color[0];
    public Mesh mesh;
    public Vector3 minBounds, maxBounds;

    [SerializeField] string text = "";
    [SerializeField] float width = 10f;
    [SerializeField] Color color = Color.white;
    [SerializeField] AlignmentMode alignment = AlignmentMode.Left;
    [SerializeField] VerticalAnchorMode verticalAnchor = VerticalAnchorMode.Top;
    [SerializeField] HorizontalAnchorMode horizontalAnchor = HorizontalAnchorMode.Left;
    [SerializeField] CCFont font;
    [SerializeField] ScriptableObject modifier;
    int lineCount;

    /// <summary>Font assets (Resources paths ".../Fonts/.../font*") load without files: each is a CCFont of plain metrics.</summary>
    static CCText()
    {
        var next = Resources.Provider;
        Resources.Provider = path => (next == null ? null : next(path)) ??
            (path.Contains("/Fonts/") && Path.GetFileName(path).StartsWith("font") ? new CCFont { name = Path.GetFileName(path) } : null);
    }

    void Awake()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
        mesh = new Mesh { name = "CCText" };
        filter.mesh = mesh;
        UpdateText();
    }

    public string Text { get { return text; } set { text = value ?? ""; UpdateText(); } }
    public float Width { get { return width; } set { width = value; UpdateText(); } }
    public Color Color { get { return color; } set { color = value; UpdateText(); } }
    public AlignmentMode Alignment { get { return alignment; } set { alignment = value; UpdateText(); } }
    public VerticalAnchorMode VerticalAnchor { get { return verticalAnchor; } set { verticalAnchor = value; UpdateText(); } }
    public HorizontalAnchorMode HorizontalAnchor { get { return horizontalAnchor; } set { horizontalAnchor = value; UpdateText(); } }
    public CCFont Font { get { return font; } set { font = value; UpdateText(); } }

    /// <summary>A CCTextModifier (the app's type) whose Modify(CCText) recolours the mesh after each layout.</summary>
    public ScriptableObject Modifier { get { return modifier; } set { modifier = value; UpdateText(); } }

    public float LineHeight { get { return Metrics.lineHeight; } }
    public int LineCount { get { return lineCount; } }
    public int Length { get { return text.Length; } }
    public char this[int index] { get { return text[index]; } }

    CCFont Metrics { get { return font != null ? font : plainFont; } }

    struct Line { public int start, end; public float width; public bool wrapped; }

    /// <summary>Greedy wrap: a line breaks at '\n', or before a character that would pass Width (at the last space of the line if it has one).</summary>
    List<Line> Wrap(float adv)
    {
        var lines = new List<Line>();
        int start = 0, lastSpace = -1;
        float x = 0, right = 0;
        for (int i = 0; i <= text.Length; i++)
        {
            if (i == text.Length || text[i] == '\n')
            {
                lines.Add(new Line { start = start, end = i, width = right });
                start = i + 1; lastSpace = -1; x = right = 0;
                continue;
            }
            if (text[i] <= ' ')
            {
                if (right > 0) lastSpace = i;
                x += adv;
                continue;
            }
            if (x + adv > width + Tolerance && right > 0)
            {
                int end = lastSpace >= 0 ? lastSpace : i;
                float lineWidth = 0;
                for (int j = start; j < end; j++) if (text[j] > ' ') lineWidth = (j - start + 1) * adv;
                lines.Add(new Line { start = start, end = end, width = lineWidth, wrapped = true });
                start = lastSpace >= 0 ? lastSpace + 1 : i;
                lastSpace = -1;
                x = (i - start) * adv;
                right = x;
            }
            x += adv;
            right = x;
        }
        return lines;
    }

    public void UpdateText()
    {
        if (mesh == null) return;
        // Every character advances by the same charWidth here, whereas Text Box takes each
        // character's own advance from its font.
        float adv = Metrics.charWidth, lineHeight = Metrics.lineHeight;
        List<Line> lines = Wrap(adv);
        lineCount = lines.Count;

        float boxLeft = horizontalAnchor == HorizontalAnchorMode.Left ? 0 : -width / 2;
        float height = lineCount * lineHeight;
        float top = verticalAnchor == VerticalAnchorMode.Top ? 0 : height / 2;

        var verts = new List<Vector3>();
        for (int l = 0; l < lines.Count; l++)
        {
            Line line = lines[l];
            float x = boxLeft, spaceExtra = 0;
            if (alignment == AlignmentMode.Center) x += (width - line.width) / 2;
            else if (alignment == AlignmentMode.Right) x += width - line.width;
            else if (alignment == AlignmentMode.Justify && line.wrapped)
            {
                int gaps = 0;
                for (int j = line.start; j < line.end && (j - line.start) * adv < line.width; j++) if (text[j] <= ' ') gaps++;
                if (gaps > 0) spaceExtra = (width - line.width) / gaps;
            }
            float y = top - l * lineHeight;
            for (int j = line.start; j < line.end; j++)
            {
                if (text[j] <= ' ') { x += adv + spaceExtra; continue; }
                verts.Add(new Vector3(x, y, 0));
                verts.Add(new Vector3(x + adv, y, 0));
                verts.Add(new Vector3(x, y - lineHeight, 0));
                verts.Add(new Vector3(x + adv, y - lineHeight, 0));
                x += adv;
            }
        }

        vertices = verts.ToArray();
        colors = new Color[vertices.Length];
        var uv = new Vector2[vertices.Length];
        var triangles = new int[vertices.Length / 4 * 6];
        minBounds = maxBounds = Vector3.zero;
        for (int v = 0; v < vertices.Length; v++)
        {
            colors[v] = color;
            // Each quad gets the full 0..1 texture square here, not the glyph's place in the font
            // atlas as in Text Box.
            uv[v] = new Vector2(v % 2, v % 4 < 2 ? 1 : 0);
            minBounds = v == 0 ? vertices[v] : Vector3.Min(minBounds, vertices[v]);
            maxBounds = v == 0 ? vertices[v] : Vector3.Max(maxBounds, vertices[v]);
        }
        for (int q = 0; q < vertices.Length / 4; q++)
        {
            int v = q * 4, t = q * 6;
            triangles[t] = v; triangles[t + 1] = v + 1; triangles[t + 2] = v + 2;
            triangles[t + 3] = v + 2; triangles[t + 4] = v + 1; triangles[t + 5] = v + 3;
        }
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.triangles = triangles;
        if (modifier != null)
            modifier.GetType().GetMethod("Modify", new[] { typeof(CCText) }).Invoke(modifier, new object[] { this });
    }
}
