// Stand-in for UnityEngine.Rigidbody, RigidbodyConstraints and ForceMode (Unity engine): keeps velocities and settings, forces change the velocity; no simulation moves the body.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        /// <summary>Velocity as set or as changed by forces (forces leave frozen position axes alone).</summary>
        public Vector3 velocity { get; set; }

        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>The body's position is its transform's (there is no separate physics pose without simulation).</summary>
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>Moves the body to the position at once (Unity completes it in the next physics step).</summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Vector3 dv;
            switch (mode)
            {
                case ForceMode.Impulse: dv = force / mass; break;
                case ForceMode.VelocityChange: dv = force; break;
                case ForceMode.Acceleration: dv = force * Time.fixedDeltaTime; break;
                default: dv = force * (Time.fixedDeltaTime / mass); break;
            }
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0f;
            velocity += dv;
        }

        /// <summary>A push away from the explosion centre that falls off linearly to zero at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 pos = transform.position;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = pos - from;
            float dist = (pos - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            if (dir.sqrMagnitude < 1e-12f) dir = Vector3.up;
            AddForce(dir.normalized * (explosionForce * falloff), mode);
        }
    }
}
