/*
 * Two animator state behaviours adjust a BusRushCharacter while a state plays. One scales forward
 * speed and lane-switch speed by curves sampled at the state's normalized time, using the
 * character's SpeedGetter hook for forward speed, and restores both on exit. The other pins the
 * armature to the ground height found by a downward raycast near a bone. It also hands the
 * animator transform to the CameraController until exit.
 */
using UnityEngine;

public class AnimationStateCharacterVelocityInterpolation : StateMachineBehaviour
{
    private float m_forwardMultiplier = 1.0f;
    private float m_sideMultiplier = 1.0f;
    [SerializeField] private AnimationCurve m_forwardMultiplierInterpolation;
    [SerializeField] private AnimationCurve m_sideMultiplierInterpolation;
    /// <summary>
    /// Static, so the saved lane speed, claimed character and delegate are shared by all instances
    /// of this behaviour; only one character is driven at a time.
    /// </summary>
    private static float m_originLaneSwitchVelocity = 1.0f;

    private static BusRushCharacter m_character;

    private static GetSpeedMultiplierDelegate m_incrementVelocity;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var character = animator.transform.root.GetComponentInChildren<BusRushCharacter>();
        if (character != null) 
        {
            // Claims the character only when no instance holds one, so a second state entering
            // while one is active changes nothing.
            if (m_character == null)
            {
                m_forwardMultiplier = m_forwardMultiplierInterpolation.Evaluate(stateInfo.normalizedTime);
                m_incrementVelocity = AlterVelocity;
                character.SpeedGetter += m_incrementVelocity;

                // Saved before scaling so exit can restore it; e.g. 4 with a curve value of 0.5
                // gives 2 while the state runs.
                m_originLaneSwitchVelocity = character.laneSwitchVelocity;
                m_sideMultiplier = m_sideMultiplierInterpolation.Evaluate(stateInfo.normalizedTime);
                character.laneSwitchVelocity = m_originLaneSwitchVelocity * m_sideMultiplier;

                m_character = character;
            }
        }
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_character != null && m_character == animator.transform.root.GetComponentInChildren<BusRushCharacter>())
        {
            m_forwardMultiplier = m_forwardMultiplierInterpolation.Evaluate(stateInfo.normalizedTime);
            m_sideMultiplier = m_sideMultiplierInterpolation.Evaluate(stateInfo.normalizedTime);
            m_character.laneSwitchVelocity = m_originLaneSwitchVelocity * m_sideMultiplier;
        }
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_character != null && m_character == animator.transform.root.GetComponentInChildren<BusRushCharacter>())
        {
            m_forwardMultiplier = m_forwardMultiplierInterpolation.Evaluate(stateInfo.normalizedTime);
            m_sideMultiplier = m_sideMultiplierInterpolation.Evaluate(stateInfo.normalizedTime);
            // Removes the same delegate instance that was added; clearing m_character lets a later
            // state entry claim a character again.
            m_character.SpeedGetter -= m_incrementVelocity;
            m_character.laneSwitchVelocity = m_originLaneSwitchVelocity;
            m_character = null;
        }
    }

    /// <summary>
    /// Hooked into SpeedGetter; multiplies the by-reference speed by the last sampled forward curve
    /// value, e.g. 10 at 0.8 gives 8.
    /// </summary>
    private void AlterVelocity(ref float speed)
    {
        speed = speed * m_forwardMultiplier;
    }
}

public class KeepCharacterOnGroundLevel : StateMachineBehaviour
{
    [SerializeField] private HumanBodyBones m_boneReference;
    [SerializeField] private LayerMask m_groundMask;

    private Transform m_referenceTransform;
    private Transform m_armatureTransform;
    [SerializeField] private float m_checkHeight = 5;
    private float m_targetHeight;
    [SerializeField] private UnityEngine.Vector2 m_distanceThreshold = UnityEngine.Vector2.one;
    [SerializeField] private UnityEngine.Vector2 m_distanceMove = UnityEngine.Vector2.one;
    private float m_maxZrelative;
    private float m_checkForward = 0.01f;

    private CameraController m_camera;

    public bool smooth;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_armatureTransform = animator.transform;
        m_referenceTransform = animator.GetBoneTransform(m_boneReference);
        m_targetHeight = m_armatureTransform.transform.position.y;
        m_camera = FindObjectOfType<CameraController>();

        m_camera.Initialize(animator.GetComponentInParent<BusRushCharacter>(), animator.transform);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        RaycastHit hit;

        // The probe starts m_checkHeight above the bone and slightly ahead of it; the ray below
        // reaches twice that height, so ground up to m_checkHeight below the bone is found.
        Vector3 top = m_referenceTransform.position + m_armatureTransform.forward * m_checkForward + Vector3.up * m_checkHeight;
        Vector3 localTop = m_armatureTransform.InverseTransformPoint(top);
        // The probe's forward offset in armature space never moves back: once the bone retreats,
        // the largest z reached so far is used instead.
        if (localTop.z > m_maxZrelative)
        {
            m_maxZrelative = localTop.z;
        }
        else
        {
            localTop.z = m_maxZrelative;
            top = m_armatureTransform.TransformPoint(localTop);
        }

        if (Physics.Raycast(new Ray(top, -Vector3.up), out hit, m_checkHeight * 2f, m_groundMask))
        {
            // With no hit, the last target height is kept.
            m_targetHeight = hit.point.y;
        }

        if (smooth)
        {
            // Move speed follows the height gap: with thresholds (1,3) and moves (1,5), a gap of 2
            // gives t = 0.5 and 3 units per second; Mathf.Lerp clamps t, so gaps outside the
            // thresholds use the end speeds.
            float distance = UnityEngine.Mathf.Lerp(m_distanceMove.x, m_distanceMove.y, (UnityEngine.Mathf.Abs(m_armatureTransform.position.y - m_targetHeight) - m_distanceThreshold.x) / (m_distanceThreshold.y - m_distanceThreshold.x));

            m_armatureTransform.position = UnityEngine.Vector3.MoveTowards(m_armatureTransform.position, new Vector3(m_armatureTransform.position.x, m_targetHeight, m_armatureTransform.position.z), distance * Time.deltaTime);
        }
        else
        {
            m_armatureTransform.position = new Vector3(m_armatureTransform.position.x, m_targetHeight, m_armatureTransform.position.z);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_armatureTransform.ResetTransformation();
        m_camera.Initialize(animator.GetComponentInParent<BusRushCharacter>(), null);
    }
}
