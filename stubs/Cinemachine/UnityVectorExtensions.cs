// Stand-in for Cinemachine.Utility.UnityVectorExtensions (Unity's Cinemachine package): the vector helpers src/Cinemachine/Utility calls.
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        /// <summary>Below this length a vector counts as zero.</summary>
        public const float Epsilon = 0.0001f;

        /// <summary>True when the vector is shorter than Epsilon.</summary>
        public static bool AlmostZero(this Vector3 v) => v.sqrMagnitude < Epsilon * Epsilon;

        /// <summary>The vector less its component along planeNormal (a unit vector).</summary>
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal)
            => vector - Vector3.Dot(vector, planeNormal) * planeNormal;

        /// <summary>Degrees from one direction to the other, negative when the turn runs clockwise about refNormal.</summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 refNormal)
        {
            from = from.normalized;
            to = to.normalized;
            if (from.AlmostZero() || to.AlmostZero()) return 0f;
            float angle = Vector3.Angle(from, to);
            return Vector3.Dot(Vector3.Cross(from, to), refNormal) < 0f ? -angle : angle;
        }
    }
}
