/*
 * Keeps a bone from pushing into geometry ahead of the character. Once Initialize has stored its
 * settings, each LateUpdate, after animation has posed the bone, pulls the bone back when a ray
 * finds an obstacle too close.
 */
using BR;
using UnityEngine;

public class PreventZMonobehaviour : MonoBehaviour
{
    #region PRIVATE VARIABLES

    private HumanBodyBones m_boneReference;
    private LayerMask m_checkMask;
    private Transform m_referenceTransform;
    private Transform m_armatureTransform;
    private bool m_initialized;
    private float m_checkForward = 1f;
    private float m_checkBackThreshold = 5f;

    #endregion

    public void Initialize(HumanBodyBones boneReference, LayerMask checkMask, Transform referenceTransform, Transform armatureTransform, float checkForward, float checkBackThreshold)
    {
        m_boneReference = boneReference;
        m_checkMask = checkMask;
        m_checkForward = checkForward;
        m_checkBackThreshold = checkBackThreshold;
        m_referenceTransform = referenceTransform;
        m_armatureTransform = armatureTransform;
        m_initialized = true;
    }


    private void LateUpdate()
    {
        if (!m_initialized)
        {
            return;
        }
        // A ray is cast forward from behind the bone; if it hits an obstacle too close ahead, the bone is moved back.
        // If nothing is hit, nothing is done.
        RaycastHit hitInfo;
        if (Physics.Raycast(new Ray(m_referenceTransform.position - m_armatureTransform.forward * m_checkBackThreshold, m_armatureTransform.forward), out hitInfo, m_checkForward + m_checkBackThreshold, (int)m_checkMask))
        {
            // The hit distance is measured from the ray origin, so hitInfo.distance -
            // m_checkBackThreshold is the gap from the bone; with forward 1, back 5 and a hit at
            // 5.4, the gap is 0.4 and the bone moves back 0.6, ending 1 unit from the hit.
            m_referenceTransform.transform.position -= m_armatureTransform.forward * (m_checkForward - (hitInfo.distance - m_checkBackThreshold));
        }
    }
    private void OnDestroy()
    {
        m_armatureTransform.ResetTransformation();
    }
}
