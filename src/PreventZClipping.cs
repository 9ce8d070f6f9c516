using UnityEngine;

public class PreventZClipping : StateMachineBehaviour
{
    #region PUBLIC VARIABLES

    /// <summary>
    /// The bone type used to grab the prefab's transform in order to cast a ray.
    /// </summary>
    [SerializeField]
    private HumanBodyBones m_boneReference;

    [SerializeField]
    private LayerMask m_checkMask;

    /// <summary>
    /// The max distance to check for obstruction.
    /// </summary>
    [SerializeField]
    private float m_checkForward = 1f;

    /// <summary>
    /// How far behind the bone the ray starts, so that it does not begin past the character.
    /// </summary>
    [SerializeField]
    private float m_checkBackThreshold = 5f;

    #endregion

    #region PRIVATE VARIABLES

    /// <summary>
    /// Per instance, so each state of each character keeps its own helper; entering the
    /// state removes its previous helper first.
    /// </summary>
    private PreventZMonobehaviour m_monoReference;

    #endregion

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_monoReference != null)
        {
            // Destroying the old helper also resets its armature transform through its OnDestroy.
            Destroy(m_monoReference);
        }

        m_monoReference = animator.gameObject.AddComponent<PreventZMonobehaviour>();
        // The helper gets the bone transform and the animator's transform, so pushback is measured
        // along the character's forward.
        m_monoReference.Initialize(m_boneReference, m_checkMask, animator.GetBoneTransform(m_boneReference), animator.transform, m_checkForward, m_checkBackThreshold);
    }


    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_monoReference != null)
        {
            Destroy(m_monoReference);
        }
    }
}
