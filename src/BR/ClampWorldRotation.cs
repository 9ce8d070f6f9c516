/*
 * Each frame, resets this object's world rotation to the fixed serialized Euler angles, overriding
 * rotation inherited from parents.
 */
using UnityEngine;

namespace BR
{
    public class ClampWorldRotation : MonoBehaviour
    {
        [SerializeField]
        private Vector3 m_eulerWorldRotation = Vector3.zero;

        void Update()
        {
            transform.rotation = Quaternion.Euler(m_eulerWorldRotation);
        }
    }
}
