// Stand-in for UnityEngine.Camera: a perspective view with the engine's default field of view and the screen's aspect; nothing is rendered.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float FieldOfView = 60f;

        // The first enabled camera tagged MainCamera.
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera"));

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return transform.TransformPoint(new Vector3((2f * position.x - 1f) * halfWidth, (2f * position.y - 1f) * halfHeight, position.z));
        }
    }
}
