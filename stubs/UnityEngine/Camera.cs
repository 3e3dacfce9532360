// Stand-in for the Unity engine (UnityEngine): Camera with real orthographic and perspective projection. Not the engine's code.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color32(49, 77, 121, 5);
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Always the full screen or target texture; Unity uses the camera's pixel rect, taken from
        /// its viewport rect, which this stub has no setting for.
        /// </summary>
        private float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => PixelWidth / PixelHeight;

        // Half the view's height at a given depth in front of the camera.
        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hy = HalfHeight(l.z);
            return new Vector3(0.5f + l.x / (2f * hy * aspect), 0.5f + l.y / (2f * hy), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hy = HalfHeight(position.z);
            var l = new Vector3((position.x - 0.5f) * 2f * hy * aspect, (position.y - 0.5f) * 2f * hy, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }
}
