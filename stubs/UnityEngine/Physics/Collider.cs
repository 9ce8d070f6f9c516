// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and CapsuleCollider (Unity engine): shapes placed in the world from their transform, found by the Physics queries; no simulation.
namespace UnityEngine
{
    /// <summary>Base of the 3D colliders. World shape comes from the transform's position, rotation and lossy scale.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>(true) : null;

        /// <summary>World axis-aligned bounds of the shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>Ray (unit direction) against the shape grown by inflate (0 for a raycast, the sphere radius for a sphere cast).</summary>
        internal virtual bool CastShape(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            distance = 0f; normal = Vector3.zero;
            return false;
        }

        /// <summary>Closest point of the shape to p (p itself when inside).</summary>
        internal virtual Vector3 ClosestPointOnShape(Vector3 p) => transform.position;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 WorldCenter => transform.TransformPoint(center);
        Vector3 WorldHalf => ShapeMath.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;

        /// <summary>
        /// Bounds here, as with the sphere and capsule, always come from the transform, even when
        /// the collider is disabled or its object inactive; Unity gives an empty bounding box for a
        /// disabled collider or an inactive object.
        /// </summary>
        public override Bounds bounds => ShapeMath.BoxBounds(WorldCenter, transform.rotation, WorldHalf);

        internal override bool CastShape(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
            => ShapeMath.RayRoundedBox(origin, direction, WorldCenter, transform.rotation, WorldHalf, inflate, out distance, out normal);

        internal override Vector3 ClosestPointOnShape(Vector3 p) => ShapeMath.ClosestOnBox(p, WorldCenter, transform.rotation, WorldHalf);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        Vector3 WorldCenter => transform.TransformPoint(center);

        float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * ShapeMath.MaxAbs(ShapeMath.MaxAbs(s.x, s.y), s.z);
            }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));

        internal override bool CastShape(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
            => ShapeMath.RaySphere(origin, direction, WorldCenter, WorldRadius + inflate, out distance, out normal);

        internal override Vector3 ClosestPointOnShape(Vector3 p)
        {
            Vector3 c = WorldCenter, v = p - c;
            float r = WorldRadius;
            return v.sqrMagnitude <= r * r ? p : c + v.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Axis of the capsule in local space: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        void WorldShape(out Vector3 p0, out Vector3 p1, out float r)
        {
            var s = ShapeMath.Abs(transform.lossyScale);
            int dir = direction < 0 || direction > 2 ? 1 : direction;
            float along = s[dir];
            float radial = dir == 0 ? System.Math.Max(s.y, s.z) : dir == 1 ? System.Math.Max(s.x, s.z) : System.Math.Max(s.x, s.y);
            r = radius * radial;
            float half = System.Math.Max(height * along * 0.5f, r);
            var localAxis = Vector3.zero;
            localAxis[dir] = 1f;
            Vector3 axis = transform.rotation * localAxis;
            Vector3 c = transform.TransformPoint(center);
            p0 = c - axis * (half - r);
            p1 = c + axis * (half - r);
        }

        public override Bounds bounds
        {
            get
            {
                WorldShape(out var p0, out var p1, out var r);
                var b = new Bounds(p0, Vector3.zero);
                b.Encapsulate(p1);
                b.extents += Vector3.one * r;
                return b;
            }
        }

        internal override bool CastShape(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            WorldShape(out var p0, out var p1, out var r);
            return ShapeMath.RayCapsule(origin, direction, p0, p1, r + inflate, out distance, out normal);
        }

        internal override Vector3 ClosestPointOnShape(Vector3 p)
        {
            WorldShape(out var p0, out var p1, out var r);
            Vector3 s = ShapeMath.ClosestOnSegment(p, p0, p1), v = p - s;
            return v.sqrMagnitude <= r * r ? p : s + v.normalized * r;
        }
    }
}
