// Stand-in for UnityEngine.Collider2D, CircleCollider2D, BoxCollider2D, RaycastHit2D and Physics2D (Unity engine): shapes in the XY plane from their transform, found by Physics2D.RaycastAll; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        /// <summary>World axis-aligned bounds (flat in z, at the transform's depth).</summary>
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        /// <summary>Ray in the XY plane (unit direction). A ray starting inside hits at distance 0 with the normal against the ray, as in Unity 2D.</summary>
        internal virtual bool Cast(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal)
        {
            distance = 0f; normal = Vector2.zero;
            return false;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        Vector2 WorldCenter => transform.TransformPoint(offset);

        float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * ShapeMath.MaxAbs(s.x, s.y);
            }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(offset);
                float r = WorldRadius;
                return new Bounds(c, new Vector3(2f * r, 2f * r, 0f));
            }
        }

        internal override bool Cast(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal)
        {
            distance = 0f; normal = Vector2.zero;
            Vector2 m = origin - WorldCenter;
            float r = WorldRadius;
            float c = Vector2.Dot(m, m) - r * r;
            if (c <= 0f) { normal = -direction; return true; }
            float b = Vector2.Dot(m, direction);
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            distance = t;
            normal = (origin + direction * t - WorldCenter).normalized;
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        void WorldShape(out Vector2 c, out Vector2 ux, out Vector2 uy, out Vector2 half)
        {
            c = transform.TransformPoint(offset);
            var rot = transform.rotation;
            ux = ((Vector2)(rot * Vector3.right)).normalized;
            uy = ((Vector2)(rot * Vector3.up)).normalized;
            var s = transform.lossyScale;
            half = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f;
        }

        public override Bounds bounds
        {
            get
            {
                WorldShape(out var c, out var ux, out var uy, out var h);
                float ex = Math.Abs(ux.x) * h.x + Math.Abs(uy.x) * h.y;
                float ey = Math.Abs(ux.y) * h.x + Math.Abs(uy.y) * h.y;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(2f * ex, 2f * ey, 0f));
            }
        }

        internal override bool Cast(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal)
        {
            distance = 0f; normal = Vector2.zero;
            WorldShape(out var c, out var ux, out var uy, out var h);
            Vector2 m = origin - c;
            float[] lo = { Vector2.Dot(m, ux), Vector2.Dot(m, uy) };
            float[] ld = { Vector2.Dot(direction, ux), Vector2.Dot(direction, uy) };
            float[] hh = { h.x, h.y };
            if (Math.Abs(lo[0]) <= hh[0] && Math.Abs(lo[1]) <= hh[1]) { normal = -direction; return true; }
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(ld[i]) < 1e-6f)
                {
                    if (lo[i] < -hh[i] || lo[i] > hh[i]) return false;
                    continue;
                }
                float t1 = (-hh[i] - lo[i]) / ld[i], t2 = (hh[i] - lo[i]) / ld[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            distance = tMin;
            Vector2 u = axis == 0 ? ux : uy;
            normal = ld[axis] > 0f ? -u : u;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        Collider2D m_Collider;
        Vector2 m_Point;
        Vector2 m_Normal;
        float m_Distance;
        float m_Fraction;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Fraction = fraction;
        }

        public Collider2D collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector2 point { get => m_Point; set => m_Point = value; }
        public Vector2 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float fraction { get => m_Fraction; set => m_Fraction = value; }

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>Every enabled 2D collider on an active object (layer mask honoured) that the ray meets within distance, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f) return hits.ToArray();
            Vector2 d = direction.normalized;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                // Trigger colliders are always hit here; Unity includes them only while
                // Physics2D.queriesHitTriggers is set, which is its default.
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.Cast(origin, d, out float t, out Vector2 n) || t > distance) continue;
                float fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance;
                hits.Add(new RaycastHit2D(c, origin + d * t, n, t, fraction));
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
