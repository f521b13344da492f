// Stand-in for the Unity engine: Camera with real orthographic and perspective conversions between screen, viewport
// and world points through the camera's transform (nothing is drawn).
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // half the view's height at the given distance in front of the camera
        float HalfHeight(float distance) =>
            orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * distance;

        // camera space: x right, y up, z forward, from the camera's position and rotation (its scale plays no part)
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            var local = new Vector3((2f * position.x / pixelWidth - 1f) * h * aspect, (2f * position.y / pixelHeight - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3((local.x / (h * aspect) + 1f) / 2f * pixelWidth, (local.y / h + 1f) / 2f * pixelHeight, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));

        // from the near plane: straight ahead when orthographic, away from the eye when perspective
        public Ray ScreenPointToRay(Vector3 position)
        {
            var start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(start, orthographic ? transform.rotation * Vector3.forward : start - transform.position);
        }
    }
}
