// Stand-in for UnityEngine.Canvas, CanvasGroup, RectTransformUtility and DrivenRectTransformTracker (Unity engine's UI module): a root canvas places its RectTransform over the screen or its camera's view as Unity does; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;

        public bool isRootCanvas
        {
            get
            {
                var p = transform.parent;
                return p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var p = transform.parent; p != null; p = p.parent)
                {
                    var c = p.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        /// <summary>Brings every root canvas's rectangle up to date with the screen and its camera.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (var c in FindObjectsOfType<Canvas>())
                if (c.isRootCanvas) c.DriveRootRect();
        }

        /// <summary>
        /// As Unity does for a root canvas: overlay fills the screen in pixels (centre at the screen's centre, scaled by
        /// scaleFactor); camera mode fills the camera's view at planeDistance; world space is left as placed.
        /// </summary>
        internal void DriveRootRect()
        {
            if (!isRootCanvas || !(transform is RectTransform rt)) return;
            var cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (renderMode == RenderMode.WorldSpace) return;
            float scale = scaleFactor > 0f ? scaleFactor : 1f;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            if (cam == null)
            {
                rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one * scale;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                return;
            }
            var pr = cam.pixelRect;
            float viewHeight = cam.orthographic ? 2f * cam.orthographicSize : 2f * planeDistance * (float)Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float unitsPerPixel = pr.height > 0f ? viewHeight / pr.height : 1f;
            rt.sizeDelta = new Vector2(pr.width / scale, pr.height / scale);
            rt.rotation = cam.transform.rotation;
            rt.localScale = Vector3.one * (unitsPerPixel * scale);
            rt.position = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, planeDistance));
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        /// <summary>Where the screen point's ray (from cam, or straight into the screen without one) meets the rectangle's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            DriveCanvasOf(rect);
            var ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 n = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, n);
            if (Math.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, n) / denom;
            if (t < 0f) return false;
            worldPoint = ray.GetPoint(t);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);

        static void DriveCanvasOf(RectTransform rect)
        {
            var canvas = rect.GetComponentInParent<Canvas>();
            if (canvas != null) canvas.rootCanvas.DriveRootRect();
        }
    }

    [Flags]
    public enum DrivenTransformProperties
    {
        None = 0, All = -1,
        AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPositionZ = 8, Rotation = 16,
        ScaleX = 32, ScaleY = 64, ScaleZ = 128,
        AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048,
        SizeDeltaX = 4096, SizeDeltaY = 8192, PivotX = 16384, PivotY = 32768,
        AnchoredPosition = 6, AnchoredPosition3D = 14, Scale = 224, AnchorMin = 768, AnchorMax = 3072,
        Anchors = 3840, SizeDelta = 12288, Pivot = 49152
    }

    /// <summary>Marks properties as driven by a component so the editor greys them out; a player does nothing with it.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }
}
