// Stand-in for the Unity engine: Transform (hierarchy and the full position/rotation/scale maths through it).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT is null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        // scale of the world matrix with the world rotation taken out (Unity's lossyScale)
        public Vector3 lossyScale
        {
            get
            {
                var inv = Quaternion.Inverse(rotation);
                return new Vector3((inv * TransformVector(Vector3.right)).x, (inv * TransformVector(Vector3.up)).y, (inv * TransformVector(Vector3.forward)).z);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT is null ? v : parentT.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = parentT is null ? p : parentT.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRot) * (q - localPos), localScl);
        }

        public Vector3 TransformVector(Vector3 v)
        {
            var w = localRot * Vector3.Scale(localScl, v);
            return parentT is null ? w : parentT.TransformVector(w);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            var q = parentT is null ? v : parentT.InverseTransformVector(v);
            return Divide(Quaternion.Inverse(localRot) * q, localScl);
        }

        static Vector3 Divide(Vector3 a, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(Vector3 eulerAngles) => Rotate(eulerAngles, Space.Self);
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            var q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        // ---- hierarchy ----
        public Transform parent { get => parentT; set => SetParent(value, true); }

        // worldPositionStays: the world position, rotation and scale stay; else the local ones do
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == this || (newParent is not null && newParent.IsChildOf(this))) return;
            Vector3 wPos = position, wScale = lossyScale;
            Quaternion wRot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            AttachTo(newParent);
            if (wasActive != gameObject.activeInHierarchy) gameObject.RunActivation(!wasActive);
            if (!worldPositionStays) return;
            position = wPos;
            rotation = wRot;
            if (parentT is null) { localScl = wScale; return; }
            // local scale such that parent * localRotation * localScale matches the old world scale per axis
            var invLocal = Quaternion.Inverse(localRot);
            Vector3 Local(Vector3 world) => invLocal * parentT.InverseTransformVector(wRot * world);
            localScl = new Vector3(Local(Vector3.right * wScale.x).x, Local(Vector3.up * wScale.y).y, Local(Vector3.forward * wScale.z).z);
        }

        internal void AttachTo(Transform newParent)
        {
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
        }

        public bool IsChildOf(Transform t)
        {
            for (var p = this; p is not null; p = p.parentT) if (p == t) return true;
            return false;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // a direct child by name
        public Transform Find(string name)
        {
            // A name with slashes is compared whole against each child; Unity's Find follows such
            // a path down the hierarchy.
            foreach (var c in children)
                if (c.gameObject.name == name) return c;
            return null;
        }
        public Transform FindChild(string name) => Find(name);

        // live, index-based like Unity's
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }
}
