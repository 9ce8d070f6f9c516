// Stand-in helper for Unity's physics queries (Unity engine): ray and distance tests against boxes, spheres and capsules.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Geometry for the query stand-ins. Rays are (origin, unit direction); a hit gives the distance along the ray and
    /// the outward surface normal. A ray that starts inside a shape does not hit it, as with Unity's 3D raycasts.
    /// </summary>
    internal static class ShapeMath
    {
        const float Eps = 1e-6f;

        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc < 0f) return false;            // starts inside
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            n = (o + d * t - c).normalized;
            return true;
        }

        /// <summary>Oriented box: centre c, rotation rot, half sizes half (along the rotated axes).</summary>
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Quaternion rot, Vector3 half, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            var inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (o - c), ld = inv * d;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = lo[i], di = ld[i], h = half[i];
                if (Math.Abs(di) < Eps)
                {
                    if (oi < -h || oi > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false; // behind, or starts inside
            t = tMin;
            var ln = Vector3.zero;
            ln[axis] = ld[axis] > 0f ? -1f : 1f;
            n = rot * ln;
            return true;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < Eps) return a;
            float s = Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            return a + ab * s;
        }

        internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 p0, Vector3 p1, float r, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity; n = Vector3.zero;
            if ((o - ClosestOnSegment(o, p0, p1)).sqrMagnitude < r * r) return false; // starts inside
            bool hit = false;
            Vector3 axis = p1 - p0;
            float len = axis.magnitude;
            if (len > Eps)
            {
                axis /= len;
                Vector3 m = o - p0;
                Vector3 dd = d - axis * Vector3.Dot(d, axis);
                Vector3 mm = m - axis * Vector3.Dot(m, axis);
                float A = Vector3.Dot(dd, dd);
                if (A > Eps)
                {
                    float B = 2f * Vector3.Dot(dd, mm);
                    float C = Vector3.Dot(mm, mm) - r * r;
                    float disc = B * B - 4f * A * C;
                    if (disc >= 0f)
                    {
                        float tc = (-B - (float)Math.Sqrt(disc)) / (2f * A);
                        if (tc >= 0f)
                        {
                            Vector3 p = o + d * tc;
                            float s = Vector3.Dot(p - p0, axis);
                            if (s >= 0f && s <= len)
                            {
                                t = tc;
                                n = (p - (p0 + axis * s)).normalized;
                                hit = true;
                            }
                        }
                    }
                }
            }
            if (RaySphere(o, d, p0, r, out float ts, out Vector3 ns) && ts < t) { t = ts; n = ns; hit = true; }
            if (RaySphere(o, d, p1, r, out ts, out ns) && ts < t) { t = ts; n = ns; hit = true; }
            return hit;
        }

        /// <summary>Ray against a box grown by radius r (the shape a sphere of radius r sweeps against): three slabs plus twelve edge capsules.</summary>
        internal static bool RayRoundedBox(Vector3 o, Vector3 d, Vector3 c, Quaternion rot, Vector3 half, float r, out float t, out Vector3 n)
        {
            if (r <= 0f) return RayBox(o, d, c, rot, half, out t, out n);
            t = float.PositiveInfinity; n = Vector3.zero;
            if ((o - ClosestOnBox(o, c, rot, half)).sqrMagnitude < r * r) return false; // starts overlapping
            bool hit = false;
            for (int i = 0; i < 3; i++)
            {
                var h = half;
                h[i] += r;
                if (RayBox(o, d, c, rot, h, out float tb, out Vector3 nb) && tb < t) { t = tb; n = nb; hit = true; }
            }
            for (int axis = 0; axis < 3; axis++)
            {
                int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
                for (int s1 = -1; s1 <= 1; s1 += 2)
                    for (int s2 = -1; s2 <= 1; s2 += 2)
                    {
                        var e0 = Vector3.zero;
                        e0[a1] = s1 * half[a1];
                        e0[a2] = s2 * half[a2];
                        var e1 = e0;
                        e0[axis] = -half[axis];
                        e1[axis] = half[axis];
                        if (RayCapsule(o, d, c + rot * e0, c + rot * e1, r, out float tc, out Vector3 nc) && tc < t) { t = tc; n = nc; hit = true; }
                    }
            }
            return hit;
        }

        internal static Vector3 ClosestOnBox(Vector3 p, Vector3 c, Quaternion rot, Vector3 half)
        {
            Vector3 l = Quaternion.Inverse(rot) * (p - c);
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return c + rot * l;
        }

        /// <summary>World axis-aligned bounds of an oriented box.</summary>
        internal static Bounds BoxBounds(Vector3 c, Quaternion rot, Vector3 half)
        {
            Vector3 ax = rot * new Vector3(half.x, 0f, 0f), ay = rot * new Vector3(0f, half.y, 0f), az = rot * new Vector3(0f, 0f, half.z);
            var ext = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }
}
