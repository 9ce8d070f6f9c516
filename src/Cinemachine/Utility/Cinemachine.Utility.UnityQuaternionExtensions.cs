using UnityEngine;
using Cinemachine.Utility;

namespace Cinemachine.Utility
{
    /// <summary>
    /// Handy extensions for Quaternion
    /// </summary>
    public static class UnityQuaternionExtensions
    {
        /// <summary>
        /// Spherically interpolate yaw about a referece up vector, shortest path.  
        /// The reference up vector is used to calculate the yaw.
        /// </summary>
        /// <param name="qA">Start orientation</param>
        /// <param name="qB">End orientation</param>
        /// <param name="t">Interpolation factor, in range [0...1].</param>
        /// <param name="up">The reference up vector</param>
        /// <returns>The interpolated quaternion result</returns>
        public static Quaternion SlerpWithReferenceUp(Quaternion qA, Quaternion qB, float t, Vector3 up)
        {
            // Both forward vectors are flattened onto the plane normal to up, so only their
            // headings are compared.
            Vector3 a = (qA * Vector3.forward).ProjectOntoPlane(up);
            Vector3 b = (qB * Vector3.forward).ProjectOntoPlane(up);
            // If either forward is parallel to up, it has no heading to build a reference frame
            // from, so a plain slerp is used instead.
            if (a.AlmostZero() || b.AlmostZero())
                return Quaternion.Slerp(qA, qB, t);

            // q is an upright frame facing qA's heading. Expressing both orientations relative to
            // it keeps qA's Euler angles small, so the per-axis interpolation behaves.
            Quaternion q = Quaternion.LookRotation(a, up);
            Quaternion r1 = Quaternion.Inverse(q) * qA;
            Quaternion r2 = Quaternion.Inverse(q) * qB;
            Vector3 euler1 = r1.eulerAngles;
            Vector3 euler2 = r2.eulerAngles;
            // LerpAngle takes the shorter way round each axis. For example, 350 to 10 degrees
            // passes through 0, not through 180.
            return q * Quaternion.Euler(
                Mathf.LerpAngle(euler1.x, euler2.x, t),
                Mathf.LerpAngle(euler1.y, euler2.y, t),
                Mathf.LerpAngle(euler1.z, euler2.z, t));
        }

        /// <summary>
        /// Return a quaternion with normalized values.  If all values are zero,
        /// return quaternion identity.
        /// </summary>
        /// <returns>Normalized version of input</returns>
        public static Quaternion Normalized(this Quaternion q)
        {
            // The quaternion is treated as a 4D vector, so x, y, z and w are all scaled by the
            // same factor to reach unit length.
            Vector4 v4 = new Vector4(q.x, q.y, q.z, q.w).normalized;
            return new Quaternion(v4.x, v4.y, v4.z, v4.w);
        }
        
        /// <summary>
        /// Assumes the quaternion orient represents a rotation relative to worldUp.
        /// It finds the rotation to apply to worldUp to align it with the lookAtDir.
        /// This is the rotation to apply to orient in order to align the Z axis to lookAtDir.
        /// </summary>
        /// <param name="orient">The coordinate space in question</param>
        /// <param name="lookAtDir">The target direction, in worldspace.  
        /// It may be non-normalized, but must not be a zero vector.
        /// </param>
        /// <param name="worldUp">World up vector</param>
        /// <returns> Rotation to apply to the worldUp at origin, to align it with 
        /// lookAtDir.  Result is relative to orient, and represents the (pitch, yaw)
        /// angles to apply
        /// </returns>
        public static Vector2 GetCameraRotationToTarget(
            this Quaternion orient, Vector3 lookAtDir, Vector3 worldUp)
        {
            // A zero direction has no angle to reach, so no rotation is returned.
            if (lookAtDir.AlmostZero())
                return Vector2.zero;
            
            // Work in orient's local space, so the returned angles are relative to orient.
            Quaternion q = Quaternion.Inverse(orient);

            Vector3 up = q * worldUp;
            lookAtDir = q * lookAtDir;
            float yaw = 0;
            Vector3 targetInHorizPlane = lookAtDir.ProjectOntoPlane(up);
            if (!targetInHorizPlane.AlmostZero())
            {
                // Work out where the Z axis would be, if it were upright
                // We want the rotation that, applied to the orient, will make 
                // the Z axis point at the camera target while keeping the camera upright
                Vector3 vOriginal = Vector3.forward.ProjectOntoPlane(up);
                // Forward lies along up, so it has no horizontal component to measure yaw from,
                // and a substitute axis is chosen.
                if (vOriginal.AlmostZero())
                {
                    // We're looking at the north or south pole
                    if (Vector3.Dot(vOriginal, up) > 0f)
                        vOriginal = Vector3.down.ProjectOntoPlane(up);
                    else
                        vOriginal = Vector3.up.ProjectOntoPlane(up);
                }
                // Yaw is signed about up, so turns to either side come out with opposite signs.
                yaw = UnityVectorExtensions.SignedAngle(vOriginal, targetInHorizPlane, up);
            }
            // Pitch is measured after the yaw is applied, about the yawed right axis, so the pair
            // composes as yaw then pitch.
            Quaternion qYaw = Quaternion.AngleAxis(yaw, up);
            float pitch = UnityVectorExtensions.SignedAngle(
                qYaw * Vector3.forward, lookAtDir, qYaw * Vector3.right);
            return new Vector2(pitch, yaw);
        }

        /// <summary>
        /// Applies the rotation to the quaternion.
        /// </summary>
        /// <param name="orient">This is the quaternion, for example 
        /// vcam.State.CorrectedOrientation</param>
        /// <param name="rot">The (pitch, yaw) values to apply to the orientation</param>
        /// <param name="worldUp">The worldspace up that the rotation will be applied about</param>
        /// <returns>The orientation with the rotation applied.</returns>
        public static Quaternion ApplyCameraRotation(
            this Quaternion orient, Vector2 rot, Vector3 worldUp)
        {
            // Pitch is applied in orient's local frame (multiplied on the right) and yaw about
            // worldUp (multiplied on the left). This matches the (pitch, yaw) order returned by
            // GetCameraRotationToTarget.
            Quaternion pitch = Quaternion.AngleAxis(rot.x, Vector3.right);    // X axis
            return Quaternion.AngleAxis(rot.y, worldUp) * orient * pitch;
        }

    }
}
