/*
 * Slides the animated character toward a nearby obstacle during an Animator state. Entry records
 * the start position and sphere-casts forward for an object on the Obstacle layer, falling back to
 * the character's own transform. Updates then lerp the position over the move time, and exit
 * passes the transform to ResetTransformation.
 */
using BR;
using UnityEngine;

public class MoveCharacterToCrocodile : StateMachineBehaviour
{
    #region PRIVATE VARIABLES

    private Vector3 m_localEndPosition = new Vector3(-0.13f, -0.8f, 0.9197102f);
    private float m_moveTime = 0.2f;
    private Vector3 m_startPosition;
    private Quaternion m_startRotation;
    private GameObject m_character;
    private float m_currentTime;
    private Transform m_targetTransform;

    #endregion

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_character = animator.gameObject;
        m_startPosition = m_character.transform.position;
        m_startRotation = m_character.transform.rotation;
        RaycastHit hitInfo;

        if (Physics.SphereCast(new Ray(m_character.transform.position, m_character.transform.forward), 5f, out hitInfo, 1f, 1 << LayerMask.NameToLayer("Obstacle")))
        {
            m_targetTransform = hitInfo.transform;
        }
        else
        {
            m_targetTransform = m_character.transform;
        }
        m_currentTime = 0f;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_currentTime += Time.deltaTime;
        if (m_currentTime > m_moveTime)
        {
            return;
        }
        // The end offset is added in world axes, not rotated by the target; at 0.1 seconds t is
        // 0.1 / 0.2 = 0.5.
        m_character.transform.position = Vector3.Lerp(m_startPosition, m_targetTransform.position + m_localEndPosition, m_currentTime / m_moveTime);

    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_character.transform.ResetTransformation();
    }
}
