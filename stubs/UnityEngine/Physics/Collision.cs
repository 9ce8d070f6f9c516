// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): the data of a collision message; the host or a test builds one and sends it (OnCollisionEnter…) with SendMessage.
namespace UnityEngine
{
    public struct ContactPoint
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        Collider m_ThisCollider;
        Collider m_OtherCollider;
        float m_Separation;

        /// <summary>Stand-in helper (not Unity API): a contact for a collision that a test sends.</summary>
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation = 0f)
        {
            m_Point = point;
            m_Normal = normal;
            m_ThisCollider = thisCollider;
            m_OtherCollider = otherCollider;
            m_Separation = separation;
        }

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Collider thisCollider => m_ThisCollider;
        public Collider otherCollider => m_OtherCollider;
        public float separation => m_Separation;
    }

    /// <summary>What the receiver of OnCollisionEnter/Stay/Exit is told about the other collider.</summary>
    public class Collision
    {
        readonly Collider m_Collider;
        readonly ContactPoint[] m_Contacts;

        /// <summary>Stand-in helper (not Unity API): a collision with the other collider, with the given contacts.</summary>
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            m_Collider = collider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts ?? new ContactPoint[0];
        }

        /// <summary>
        /// Stand-in helper (not Unity API): the collision that thisCollider's object receives when it meets otherCollider;
        /// one contact at the point of otherCollider nearest to thisCollider's centre, its normal pointing from the other
        /// towards this one.
        /// </summary>
        public Collision(Collider thisCollider, Collider otherCollider, Vector3 relativeVelocity)
        {
            m_Collider = otherCollider;
            this.relativeVelocity = relativeVelocity;
            Vector3 centre = thisCollider.bounds.center;
            Vector3 p = otherCollider.ClosestPointOnShape(centre);
            Vector3 n = centre - p;
            if (n.sqrMagnitude < 1e-12f) n = centre - otherCollider.bounds.center;
            m_Contacts = new[] { new ContactPoint(p, n.sqrMagnitude < 1e-12f ? Vector3.up : n.normalized, thisCollider, otherCollider) };
        }

        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        public GameObject gameObject
        {
            get
            {
                var rb = rigidbody;
                return rb != null ? rb.gameObject : m_Collider != null ? m_Collider.gameObject : null;
            }
        }

        public Transform transform => gameObject != null ? gameObject.transform : null;
        public Vector3 relativeVelocity { get; }
        public int contactCount => m_Contacts.Length;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
        public ContactPoint GetContact(int index) => m_Contacts[index];
    }
}
