// Stand-in for UnityEngine.Camera (Unity engine): real projection math (perspective and orthographic) from the transform, field of view and aspect; Render draws nothing but clears its target and runs the render callbacks.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_aspect = -1f; // < 0: from the pixel size

        /// <summary>The first enabled camera tagged "MainCamera" on an active object, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);
        public RenderTexture targetTexture { get; set; }

        /// <summary>Normalized viewport rectangle on the target.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The viewport in pixels of the target texture, or of the screen.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                var r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }


        /// <summary>Width over height: the viewport's in pixels until set.</summary>
        public float aspect
        {
            get
            {
                if (m_aspect >= 0f) return m_aspect;
                var pr = pixelRect;
                return pr.height > 0f ? pr.width / pr.height : 1f;
            }
            set => m_aspect = value;
        }

        // ---------------------------------------------------------------- projection

        float TanHalfFov => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>x, y in 0..1 across the viewport, z the distance in front of the camera along its forward axis.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var t = transform;
            Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfH = orthographic ? orthographicSize : l.z * TanHalfFov;
            float halfW = halfH * aspect;
            return new Vector3(0.5f + 0.5f * l.x / halfW, 0.5f + 0.5f * l.y / halfH, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var t = transform;
            float z = position.z;
            float halfH = orthographic ? orthographicSize : z * TanHalfFov;
            float halfW = halfH * aspect;
            var l = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, z);
            return t.position + t.rotation * l;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var pr = pixelRect;
            return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }

        /// <summary>Pixel coordinates (origin bottom-left), z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        /// <summary>A ray from the near plane through the viewport point (parallel to the forward axis when orthographic).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // ---------------------------------------------------------------- rendering

        /// <summary>
        /// Renders the camera once: nothing is drawn, the target texture is cleared to the background colour, and the
        /// camera's object receives OnPreRender and OnPostRender (with the target active, so ReadPixels reads it).
        /// </summary>
        public void Render()
        {
            if (gameObject == null) return;
            var previous = RenderTexture.active;
            try
            {
                gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                if (targetTexture != null) targetTexture.Clear(backgroundColor);
                RenderTexture.active = targetTexture;
                gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
            }
            finally
            {
                RenderTexture.active = previous;
            }
        }
    }
}
