/*
 * Moves the animated character in front of the camera during an Animator state. Entry records the
 * start pose, finds a CameraController, initializes it with the parent BusRushCharacter and turns
 * the configured offset into camera axes. Updates then wait 0.2 seconds, ease the character toward
 * the camera and shake the camera once.
 */
using BR;
using UnityEngine;

public class MoveCharacterToCamera : StateMachineBehaviour
{
    private Vector3 m_localEndPosition;
    private Vector3 m_startPosition;
    private Quaternion m_startRotation;
    private Transform m_characterTransform;
    private float m_currentTime;
    private CameraController m_camera;
    private bool m_shaked;
    #region CONFIG

    private Vector3 m_localEndPositionDef = new Vector3(-0.13f, -0.8f, 0.9197102f);
    private float m_moveTime = 0.2f;

    #endregion

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_characterTransform = animator.transform;
        m_startPosition = m_characterTransform.transform.position;
        m_startRotation = m_characterTransform.transform.rotation;
        m_camera = FindObjectOfType<CameraController>();
        m_camera.Initialize(animator.GetComponentInParent<BusRushCharacter>(), null);
        // Built once from the camera's axes, so later camera rotation does not turn this offset,
        // though the camera position is re-read every frame.
        m_localEndPosition = m_camera.transform.right * m_localEndPositionDef.x + m_camera.transform.up * m_localEndPositionDef.y + m_camera.transform.forward * m_localEndPositionDef.z;
        m_currentTime = 0f;
        m_shaked = false;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_currentTime += Time.deltaTime;
        if (m_currentTime < 0.2f)
        {
            return;
        }

        // Lerp clamps t, so at 0.3 seconds t is (0.3 - 0.2) / 0.2 = 0.5, halfway, and from 0.4
        // seconds on the character stays at the end pose.
        m_characterTransform.position = Vector3.Lerp(m_startPosition, m_camera.transform.position + m_localEndPosition, (m_currentTime - 0.2f) / m_moveTime);
        m_characterTransform.rotation = Quaternion.Lerp(m_startRotation, m_camera.transform.rotation, (m_currentTime - 0.2f) / m_moveTime);
        if (m_currentTime > 0.5f && !m_shaked)
        {
            m_shaked = true;
            m_camera.cameraShakeManager.Play(0);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_characterTransform.ResetTransformation();
    }
}
