// Stand-in for the Unity engine: picking. Ray, RaycastHit, Bounds, Plane, LayerMask (the project's layer table),
// Box/Sphere colliders hit-tested in world space through their transforms, Physics.Raycast(All), GeometryUtility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
    }

    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Vector3 normal { get; }
        public float distance { get; }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
    }

    public struct LayerMask
    {
        // the project's layers (ProjectSettings): Unity's built-in ones, then the app's; Scroll<i> is 10+i (Scrollable.cs)
        static readonly string[] Names = Enumerable.Range(0, 32).Select(i => i switch
        {
            0 => "Default", 1 => "TransparentFX", 2 => "Ignore Raycast", 4 => "Water", 5 => "UI",
            8 => "PerspectiveObjects", 9 => "OrthographicObjects", 26 => "TopOrthCamera", 27 => "AllOrthCameras",
            _ when i >= 10 && i <= 25 => "Scroll" + (i - 10),
            _ => "",
        }).ToArray();

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] : "";
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    static class Spatial
    {
        // world axis-aligned box around a box given in the transform's own space
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            var world = new Bounds(t.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return world;
        }

        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            Bounds? b = null;
            foreach (var p in points)
            {
                if (b is Bounds have) { have.Encapsulate(p); b = have; }
                else b = new Bounds(p, Vector3.zero);
            }
            return b ?? new Bounds(Vector3.zero, Vector3.zero);
        }

        // flattened to nothing on some axis somewhere up the chain (a collider so scaled is not hit)
        internal static bool Flat(Transform t)
        {
            for (; t is not null; t = t.parent)
                if (t.localScale.x == 0 || t.localScale.y == 0 || t.localScale.z == 0) return true;
            return false;
        }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // distance along the ray to where it enters the collider; none when the ray starts inside (as PhysX)
        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Hit(ray, out float d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = d };
            return true;
        }

        // a collider added beside a mesh (or sprite) takes the size of what it draws
        internal Bounds? DrawnBounds()
        {
            var mesh = GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh != null) return mesh.bounds;
            var sprite = GetComponent<SpriteRenderer>()?.sprite;
            return sprite != null ? sprite.bounds : null;
        }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            if (gameObject is not null && DrawnBounds() is Bounds b) { center = b.center; size = b.size; }
        }

        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Spatial.ToWorld(transform, new Bounds(center, size));

        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            // in the box's own space the ray stays a line with the same parameter, so t is the world distance
            if (Spatial.Flat(transform)) return false;
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            var half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            Vector3 lo = center - half, hi = center + half;
            if (o.x >= lo.x && o.x <= hi.x && o.y >= lo.y && o.y <= hi.y && o.z >= lo.z && o.z <= hi.z) return false;
            float enter = 0, exit = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < los[i] || os[i] > his[i]) return false;
                    continue;
                }
                float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit) return false;
            }
            distance = enter;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public SphereCollider()
        {
            if (gameObject is not null && DrawnBounds() is Bounds b)
            {
                center = b.center;
                radius = Math.Max(b.extents.x, Math.Max(b.extents.y, b.extents.z));
            }
        }

        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        float WorldRadius()
        {
            var s = transform.lossyScale;
            return Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius()));

        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            var c = transform.TransformPoint(center);
            float r = WorldRadius();
            if (r <= 0) return false;
            var toOrigin = ray.origin - c;
            float b = Vector3.Dot(toOrigin, ray.direction), q = toOrigin.sqrMagnitude - r * r;
            if (q <= 0) return false;
            float disc = b * b - q;
            if (disc < 0 || b > 0) return false;
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// The flag is only stored and nothing is simulated; Unity moves a non-kinematic body under
        /// gravity and collisions.
        /// </summary>
        public bool isKinematic { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var go in EngineHost.AllGameObjects().ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.components.OfType<Collider>().ToArray())
                    if (!c.destroyed && c.Raycast(ray, out var hit, maxDistance)) yield return hit;
            }
        }

        /// <summary>
        /// Nearest hit first, as in Unity, but only boxes and spheres are tested here, and only for
        /// objects that are active in the hierarchy and on a layer in the mask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var hits = Hits(ray, maxDistance, layerMask).ToList();
            if (hits.Count == 0) return false;
            hitInfo = hits.OrderBy(h => h.distance).First();
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Hits(ray, maxDistance, layerMask).OrderBy(h => h.distance).ToArray();
    }

    public static class GeometryUtility
    {
        // left, right, bottom, top, near, far; each normal points into the view volume
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 P(float x, float y, float z) => camera.ViewportToWorldPoint(new Vector3(x, y, z));
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 nbl = P(0, 0, n), nbr = P(1, 0, n), ntl = P(0, 1, n), ntr = P(1, 1, n);
            Vector3 fbl = P(0, 0, f), fbr = P(1, 0, f), ftl = P(0, 1, f), ftr = P(1, 1, f);
            var inside = (nbl + nbr + ntl + ntr + fbl + fbr + ftl + ftr) / 8f;
            Plane Through(Vector3 a, Vector3 b, Vector3 c)
            {
                var normal = Vector3.Cross(b - a, c - a);
                if (Vector3.Dot(normal, inside - a) < 0) normal = -normal;
                return new Plane(normal, a);
            }
            return new[]
            {
                Through(nbl, ntl, fbl), Through(nbr, ntr, fbr), Through(nbl, nbr, fbl),
                Through(ntl, ntr, ftl), Through(nbl, nbr, ntl), Through(fbl, fbr, ftl),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                var e = bounds.extents;
                var n = p.normal;
                // the box corner farthest along the plane's normal
                var far = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
                if (p.GetDistanceToPoint(far) < 0) return false;
            }
            return true;
        }
    }
}
