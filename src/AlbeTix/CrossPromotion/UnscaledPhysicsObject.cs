/*
 * Lets a 2D object move and detect contacts independently of Time.timeScale. Each frame, Update
 * damps m_Velocity and moves the transform using unscaled delta time. Objects register with
 * UnscaledPhysicsController in Start and unregister on destroy, and SetCollisionDisabled toggles
 * registration. CheckCollision2D tests this object against a given list using bounds checks and 2D
 * ray casts, not engine collision callbacks. The Send methods forward the resulting
 * UnscaledCollision records by SendMessage to any component on the object that handles them.
 */
using System.Collections.Generic;
using UnityEngine;


namespace AlbeTix.CrossPromotion
{
    public class UnscaledPhysicsObject : MonoBehaviour
    {
        /// <summary>
        /// Serialized, but reset to zero in Awake and again in Start, so an inspector value does
        /// not carry into play.
        /// </summary>
        [SerializeField]
        Vector3 m_Velocity;

        Collider2D m_Collider;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>
        /// The Collider2D is looked up once and cached. It stays null when the object has no 2D
        /// collider.
        /// </summary>
        public Collider2D collider
        {
            get
            {
                if(m_Collider == null)
                {
                    m_Collider = GetComponent<Collider2D>();
                }

                return m_Collider;
            }
        }

        /// <summary>
        /// Null when the collider is missing or is not a circle.
        /// </summary>
        public CircleCollider2D circleCollider
        {
            get
            {
                if (collider != null)
                    return collider as CircleCollider2D;

                return null;
            }
        }

        void Awake()
        {
            m_Velocity = Vector3.zero;
        }

        void Start()
        {
            m_Velocity = Vector3.zero;

            // If no controller exists at Start, the object stays unregistered unless
            // SetCollisionDisabled(false) is called later.
            if (UnscaledPhysicsController.Instance)
            {
                UnscaledPhysicsController.Instance.AddPhysicsObject(this);
            }
        }

        void Update()
        {
            UpdateUnscaledPhysics();
        }

        void UpdateUnscaledPhysics()
        {
            // Damping step, equivalent to v *= (1 - dt), applied before integrating position.
            // Example: v = (10,0,0) and dt = 0.02 give v = (9.8,0,0) and a move of 0.196 units.
            m_Velocity += -m_Velocity * Time.unscaledDeltaTime;
            transform.position += m_Velocity * Time.unscaledDeltaTime;
        }

        private void OnDrawGizmos()
        {
            if(collider == null)
            {
                return;
            }

            if(collider is CircleCollider2D)
            {
                // The radius is scaled by the x component of lossyScale only, matching
                // CheckCollision2D.
                float radius = circleCollider.radius * transform.lossyScale.x;

                Gizmos.DrawWireSphere(collider.transform.TransformPoint(collider.offset), radius);
            }
            else if(collider is BoxCollider2D)
            {
                // The box gizmo is drawn at the object's lossyScale, not at the BoxCollider2D
                // size.
                Gizmos.DrawWireCube(collider.transform.TransformPoint(collider.offset), transform.lossyScale);
            }
        }

        public void SetCollisionDisabled(bool value)
        {
            // `this` is false for a destroyed object. Re-adding therefore happens only for a live
            // object with value false; every other case removes it.
            if(value == false && this)
            {
                UnscaledPhysicsController.Instance.AddPhysicsObject(this);
            }
            else
            {
                UnscaledPhysicsController.Instance.RemovePhysicsObject(this);
            }
        }

        void OnDestroy()
        {
            if(UnscaledPhysicsController.Instance)
            {
                UnscaledPhysicsController.Instance.RemovePhysicsObject(this);
            }
        }

        public List<UnscaledCollision> CheckCollision2D(List<UnscaledPhysicsObject> allPhysicsObjects)
        {
            List<UnscaledCollision> collisions = new List<UnscaledCollision>();

            // Only an object with a circle collider detects contacts; any other object returns an
            // empty list.
            if (circleCollider != null)
            {
                Vector3 center = collider.transform.TransformPoint(collider.offset);
                float radius = circleCollider.radius * transform.lossyScale.x;

                foreach (UnscaledPhysicsObject physicsObject in allPhysicsObjects)
                {
                    Collider2D colliderOther = physicsObject.collider;

                    // Skips itself when the list includes this object.
                    if (colliderOther == collider)
                        continue;

                    // A pair is skipped when the bounding boxes don't overlap, unless the other
                    // collider's bounds contain this object's pivot.
                    if (!collider.bounds.Intersects(colliderOther.bounds))
                    {
                        if (!colliderOther.bounds.Contains(collider.transform.position))
                            continue;
                    }

                    // The other object must carry an UnscaledPhysicsObject component, or no record
                    // is made.
                    UnscaledPhysicsObject physicObject = colliderOther.GetComponent<UnscaledPhysicsObject>();
                    if (physicObject)
                    {
                        if (colliderOther is CircleCollider2D)
                        {
                            Vector3 direction = colliderOther.transform.position - transform.position;
                            direction = direction.normalized;

                            // The ray starts on the far side of this circle and spans its diameter
                            // toward the other centre. Example: centre (0,0), radius 1, other at
                            // (3,0) gives origin (-1,0) pointing right with length 2. It reaches
                            // only (1,0), so a hit needs the other circle's edge at x ≤ 1.
                            Ray ray = new Ray(center - direction * (radius), direction);
                            if (ray.direction != Vector3.zero)
                            {
                                // The mask limits hits to the other collider's layer, and only a
                                // hit on that exact collider counts. In this branch a miss adds no
                                // record.
                                RaycastHit2D[] hitsRay = Physics2D.RaycastAll(ray.origin, ray.direction, radius * 2, 1 << colliderOther.gameObject.layer);
                                foreach(RaycastHit2D hit in hitsRay)
                                {
                                    if(hit.collider == colliderOther)
                                    {
                                        collisions.Add(new UnscaledCollision(hit.point, hit.normal, physicObject, this));
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // When the centres coincide, normalizing gives a zero direction. A
                                // record is then made at this position with the other object's
                                // forward as the normal.
                                collisions.Add(new UnscaledCollision(transform.position, colliderOther.transform.forward, physicObject, this));
                            }
                        }
                        else if (colliderOther is BoxCollider2D)
                        {
                            Vector3 direction = Vector3.right;

                            Ray ray = new Ray(center - direction * (radius), direction);

                            bool hasCollision = false;
                            if (ray.direction != Vector3.zero)
                            {
                                // Casts right, then down, left and up, each ray spanning this
                                // circle's diameter through its centre. The loop stops at the
                                // first hit on the other box.
                                for (int i = 0; i < 4 && hasCollision == false; i++)
                                {
                                    RaycastHit2D[] hitsRay = Physics2D.RaycastAll(ray.origin, ray.direction, radius * 2, 1 << colliderOther.gameObject.layer);
                                    foreach (RaycastHit2D hit in hitsRay)
                                    {
                                        if (hit.collider == colliderOther)
                                        {
                                            collisions.Add(new UnscaledCollision(hit.point, hit.normal, physicObject, this));
                                            hasCollision = true;
                                            break;
                                        }
                                    }


                                    switch (i)
                                    {
                                        case 0: ray.direction = Vector3.down; break;
                                        case 1: ray.direction = Vector3.left; break;
                                        case 2: ray.direction = Vector3.up; break;
                                        default: break;
                                    }
                                    // The origin is moved so the next ray again starts one radius
                                    // behind the centre, opposite its new direction.
                                    ray.origin = center - ray.direction * radius;
                                }

                                // Bounds overlapped but no ray hit, so a fallback record is still
                                // made for the box.
                                if(!hasCollision)
                                {
                                    collisions.Add(new UnscaledCollision(transform.position, colliderOther.transform.forward, physicObject, this));
                                }
                            }
                            else
                            {
                                collisions.Add(new UnscaledCollision(transform.position, colliderOther.transform.forward, physicObject, this));
                            }
                        }
                        else
                        {
                            // For colliders that are neither circles nor boxes, every bounds
                            // overlap produces a fallback record.
                            collisions.Add(new UnscaledCollision(transform.position, colliderOther.transform.forward, physicObject, this));
                        }
                    }
                }
            }

            return collisions;
        }

        public List<UnscaledCollision> CheckCollision(List<UnscaledPhysicsObject> allPhysicsObjects)
        {
            return CheckCollision2D(allPhysicsObjects);
        }

        public void SendUnscaledCollisionEnter(UnscaledCollision collision)
        {
            // DontRequireReceiver means no error is raised when no component handles the message.
            gameObject.SendMessage("OnUnscaledCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
        }
        public void SendUnscaledCollisionStay(UnscaledCollision collision)
        {
            gameObject.SendMessage("OnUnscaledCollisionStay", collision, SendMessageOptions.DontRequireReceiver);

        }
        public void SendUnscaledCollisionExit(UnscaledCollision collision)
        {
            gameObject.SendMessage("OnUnscaledCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
