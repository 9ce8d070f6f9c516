/*
 * Drives the chase camera that follows a character along the path. Game events received through
 * Messenger choose which entry of m_cameraConfigurations is active. Each physics step, FixedUpdate
 * eases the current offset, rotation and field of view toward that entry. While following, the
 * camera is aligned with the path direction at the character's distance, kept within a side
 * threshold of the path line, held at floor level while the character stays near the ground, and
 * capped under any ceiling found above. Initialize, or the character-changed event, supplies the
 * character and target that following needs.
 */
using BR;
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [SerializeField]
    private LayerMask m_floorLayers;
    [SerializeField]
    private LayerMask m_ceilLayers;
    [SerializeField]
    private float m_floorCheckDistance = 0.8f;
    [SerializeField]
    private float m_ceilCheckDistance = 4f;

    private float m_floorLevel = 0f;

    private Transform m_transform;
    private Camera m_camera;
    private Transform m_followTarget;
    private BusRushCharacter m_character;
    private CameraShakeManager m_cameraShakeManager;

    /// <summary>
    /// When true, the camera height tracks the character instead of the remembered floor level. It
    /// is set once the character rises above the floor or the camera drifts too high, and cleared
    /// again on a grounded floor hit.
    /// </summary>
    private bool m_snapToCharacterY;
    private bool m_followCharacter;

    /// <summary>
    /// SmoothDamp velocity state; only its y component is used, by the final height smoothing. It
    /// is zeroed whenever the configuration or snap mode changes so old vertical speed does not
    /// carry over.
    /// </summary>
    private Vector3 m_currSmoothVel = new Vector3();
    private Vector3 m_currSmoothVelSide = new Vector3();
    private Vector3 m_currSmoothVelTargetOffset;
    private Vector3 m_currSmoothVelTargetRot;
    private float m_currSmoothVelTargetFov;
    [SerializeField]
    private Vector3 m_cameraOffset;
    [SerializeField]
    private Vector3 m_targetRotation;

    [SerializeField]
    private Vector3 m_currTargetOffset;
    [SerializeField]
    private Vector3 m_currTargetRot;

    /// <summary>
    /// Index into m_cameraConfigurations chosen by the event handlers; values come from
    /// CameraConfigIndex or the literal 4 in OnBonusFinished.
    /// </summary>
    [SerializeField]
    private int m_currentIndex = 0;
    [SerializeField]
    private CameraConfiguration[] m_cameraConfigurations;
    /// <summary>
    /// Read on every FixedUpdate, so m_cameraConfigurations needs an entry at every index the
    /// handlers can select.
    /// </summary>
    private CameraConfiguration currentConfiguration
    {
        get
        {
            return m_cameraConfigurations[m_currentIndex];
        }
    }

    public CameraShakeManager cameraShakeManager
    {
        get
        {
            return m_cameraShakeManager;
        }
        set
        {
            m_cameraShakeManager = value;
        }
    }

    /// <summary>
    /// Needs a child Camera and at least one configuration; the starting offset and rotation are
    /// copied from entry 0 so smoothing begins there.
    /// </summary>
    private void Awake()
    {
        m_cameraShakeManager = GetComponentInChildren<CameraShakeManager>();
        Messenger.AddListener(BusEvent.GameStateEvents.InGame, OnGameEnterInGame);
        Messenger.AddListener(BusEvent.GameStateEvents.Reset, OnGameReset);
        Messenger.AddListener<BusRushCharacter>(BusEvent.GameStateEvents.CharacterInstanceChanged, OnCharacterInstanceChanged);
        Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterCollision);
        Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterCollision);
        Messenger.AddListener<Collectable>(BusEvent.CollectableEvents.Jetpack, OnJetpackGrabbed);
        Messenger.AddListener(BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackEquipped);
        Messenger.AddListener(BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        Messenger.AddListener<BusRushCharacter>(MultiplayerEvents.CharacterEvents.Stunned, OnCharacterStunned);
        Messenger.AddListener<BusRushCharacter>(MultiplayerEvents.CharacterEvents.SpeedBoostStart, OnCharacterSpeedBoostStart);
        Messenger.AddListener<BusRushCharacter>(MultiplayerEvents.CharacterEvents.SpeedBoostEnd, OnCharacterSpeedBoostEnd);
        Messenger.AddListener<BusRushCharacter>(MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, OnFinishLineCrossed);
        Messenger.AddListener<System.Action, float>(BusEvent.BonusEvents.BonusChest, OnBonusFinished);
        m_snapToCharacterY = false;
        m_floorLevel = 0f;
        m_transform = transform;
        m_camera = GetComponentInChildren<Camera>();
        m_currentIndex = 0;
        m_currTargetOffset = m_cameraConfigurations[m_currentIndex].m_targetOffset;
        m_currTargetRot = m_cameraConfigurations[m_currentIndex].m_targetRotation;
    }

    /// <summary>
    /// Removes every listener added in Awake so Messenger keeps no handler for a destroyed camera.
    /// </summary>
    private void OnDestroy()
    {
        Messenger.RemoveListener(BusEvent.GameStateEvents.InGame, OnGameEnterInGame);
        Messenger.RemoveListener(BusEvent.GameStateEvents.Reset, OnGameReset);
        Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterCollision);
        Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterCollision);
        Messenger.RemoveListener<BusRushCharacter>(BusEvent.GameStateEvents.CharacterInstanceChanged, OnCharacterInstanceChanged);
        Messenger.RemoveListener<Collectable>(BusEvent.CollectableEvents.Jetpack, OnJetpackGrabbed);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackEquipped);
        Messenger.RemoveListener(BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
        Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionCompleted, OnLevelCompleted);
        Messenger.RemoveListener<BusRushCharacter>(MultiplayerEvents.CharacterEvents.Stunned, OnCharacterStunned);
        Messenger.RemoveListener<BusRushCharacter>(MultiplayerEvents.CharacterEvents.SpeedBoostStart, OnCharacterSpeedBoostStart);
        Messenger.RemoveListener<BusRushCharacter>(MultiplayerEvents.CharacterEvents.SpeedBoostEnd, OnCharacterSpeedBoostEnd);
        Messenger.RemoveListener<BusRushCharacter>(MultiplayerEvents.GameRulesEvents.CharacterReachedFinishLine, OnFinishLineCrossed);
        Messenger.RemoveListener<System.Action, float>(BusEvent.BonusEvents.BonusChest, OnBonusFinished);
    }

    /// <summary>
    /// Switches to configuration 4 and runs callback once the smoothed offset is within offset of
    /// that configuration along z.
    /// </summary>
    private void OnBonusFinished(System.Action callback , float offset)
    {
        m_currentIndex = 4;
        m_currSmoothVel = Vector3.zero;
        StartCoroutine(WaitPositionEnd(callback, m_currentIndex, offset));
    }

    IEnumerator WaitPositionEnd(System.Action callback, int index, float offset)
    {
        // Compares against m_currentIndex, not the index argument, so if another event changes the
        // configuration first, this waits for that one instead.
        while (Mathf.Abs(m_currTargetOffset.z - m_cameraConfigurations[m_currentIndex].m_targetOffset.z) > offset)
        {
            yield return new WaitForEndOfFrame();
        }
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Snaps offset and rotation straight to the default configuration, skipping the smoothing
    /// FixedUpdate would otherwise apply.
    /// </summary>
    public void ResetCameraIndex()
    {
        m_currentIndex = (int)CameraConfigIndex.Default;
        m_currTargetOffset = m_cameraConfigurations[m_currentIndex].m_targetOffset;
        m_currTargetRot = m_cameraConfigurations[m_currentIndex].m_targetRotation;
    }

    /// <summary>
    /// Reacts only to the followed character; other characters crossing the line do not move this
    /// camera.
    /// </summary>
    private void OnFinishLineCrossed(BusRushCharacter c)
    {
        if (m_character == c)
        {
            m_currentIndex = (int)CameraConfigIndex.Finish;
            m_currSmoothVel = Vector3.zero;
        }
    }

    private void OnCharacterSpeedBoostStart(BusRushCharacter c)
    {
        if (m_character == c)
        {
            m_currentIndex = (int)CameraConfigIndex.Boost;
            m_currSmoothVel = Vector3.zero;
        }
    }

    private void OnCharacterSpeedBoostEnd(BusRushCharacter c)
    {
        //PlayerCam reset to base configuration if needed
        if (m_character == c)
        {
            m_currentIndex = (int)CameraConfigIndex.Default;
            m_currSmoothVel = Vector3.zero;
        }
    }

    private void OnCharacterStunned(BusRushCharacter c)
    {
        if (m_character == c)
        {
            m_cameraShakeManager.Play(CameraShakeManager.ShakeType.Stunned);
        }
    }

    private void OnCharacterCollision(Collision c)
    {
        if (m_character != null)
        {
            // Shakes only when the first contact's own collider is the followed character's motor
            // collider.
            if(c.contacts[0].thisCollider == m_character.motor.collider)
            {
                m_cameraShakeManager.Play(CameraShakeManager.ShakeType.Stunned);
            }
        }
    }

    private void OnLevelCompleted(Level level)
    {
    }

    // Fancy "hitting the ground" animation
    private void OnLose()
    {
        m_currTargetOffset = new Vector3(0, 1, -2f);
    }

    private void OnJetpackOver()
    {
        m_currentIndex = (int)CameraConfigIndex.Default;
        m_currSmoothVel = Vector3.zero;
    }

    private void OnJetpackGrabbed(Collectable c)
    {
    }

    private void OnJetpackEquipped()
    {
        m_currentIndex = (int)CameraConfigIndex.Boost;
        m_currSmoothVel = Vector3.zero;
    }

    private void OnCharacterInstanceChanged(BusRushCharacter newChar)
    {
        Initialize(newChar);
    }

    /// <summary>
    /// Follows followTarget when one is given, else the character's own transform; distance along
    /// the path is always read from character.
    /// </summary>
    public void Initialize(BusRushCharacter character, Transform followTarget = null)
    {
        if (followTarget == null)
        {
            m_followTarget = character.transform;
        }
        else
        {
            m_followTarget = followTarget;
        }

        m_character = character;
        m_followCharacter = true;
    }

    private void OnGameEnterInGame()
    {
        m_followCharacter = true;
    }

    /// <summary>
    /// Stops FixedUpdate from moving the camera until InGame or Initialize turns following back on.
    /// </summary>
    private void OnGameReset()
    {
        m_followCharacter = false;
    }

    private void FixedUpdate()
    {
        // Offset, rotation and field of view ease toward the active configuration with a
        // one-second smooth time, whether or not a target is followed.
        if (m_currTargetOffset != currentConfiguration.m_targetOffset)
        {
            m_currTargetOffset = Vector3.SmoothDamp(m_currTargetOffset, currentConfiguration.m_targetOffset, ref m_currSmoothVelTargetOffset, 1);
        }

        if (m_currTargetRot != currentConfiguration.m_targetRotation)
        {
            m_currTargetRot = Vector3.SmoothDamp(m_currTargetRot, currentConfiguration.m_targetRotation, ref m_currSmoothVelTargetRot, 1);
        }

        if (m_camera.fieldOfView != currentConfiguration.m_targetFoV)
        {
            m_camera.fieldOfView = Mathf.SmoothDamp(m_camera.fieldOfView, currentConfiguration.m_targetFoV, ref m_currSmoothVelTargetFov, 1);
        }

        if (m_followCharacter && m_followTarget != null)
        {
            // Path direction and centre point at the character's distance; side is the horizontal
            // axis perpendicular to forward.
            Vector3 forward = PathController.Instance.GetDirection(m_character.currentDistance);
            Vector3 side = Vector3.Cross(Vector3.up, forward);
            Vector3 fixedPos = PathController.Instance.GetPosition(m_character.currentDistance);

            m_transform.forward = forward;
            // Yaw comes from the path direction just set; pitch and roll come from the smoothed
            // target rotation's x and y.
            m_transform.rotation = Quaternion.Euler(m_currTargetRot.x, m_transform.rotation.eulerAngles.y, m_currTargetRot.y);

            //Set position based on side input
            Vector3 cameraPos = m_transform.position;

            // Both results are used with x as the sideways and z as the forward component,
            // relative to the camera and to the path point respectively.
            Vector3 playerRelativePos = m_followTarget.position.GetRelativePosition(side, Vector3.up, forward, cameraPos);
            Vector3 pointRelativePos = m_followTarget.position.GetRelativePosition(side, Vector3.up, forward, fixedPos);

            //offset forward
            cameraPos -= forward * playerRelativePos.z;

            //offset side but limited by the lane threshold
            if (pointRelativePos.x > currentConfiguration.m_sideThreshold)
            {
                // Past the threshold, the camera slides sideways by only the excess of
                // playerRelativePos.x over the threshold, eased over 0.1 s; e.g. threshold 1 and
                // 1.5 give a shift of 0.5. Exactly at the threshold no branch runs, and the side
                // position is left as is.
                cameraPos = Vector3.SmoothDamp(cameraPos, cameraPos - side * (playerRelativePos.x - currentConfiguration.m_sideThreshold), ref m_currSmoothVelSide, 0.1f);
            }
            else if (pointRelativePos.x < -currentConfiguration.m_sideThreshold)
            {
                cameraPos = Vector3.SmoothDamp(cameraPos, cameraPos + side * -(playerRelativePos.x + currentConfiguration.m_sideThreshold), ref m_currSmoothVelSide, 0.1f);
            }
            else if (pointRelativePos.x > -currentConfiguration.m_sideThreshold && pointRelativePos.x < currentConfiguration.m_sideThreshold)
            {
                // Within the threshold, the whole position eases toward the path point; its y is
                // overwritten below.
                cameraPos = Vector3.SmoothDamp(cameraPos, fixedPos, ref m_currSmoothVelSide, 0.1f);
            }

            float camY = m_transform.position.y;

            // Default height is the target's; the floor logic below may replace it with the floor
            // level.
            cameraPos.y = m_followTarget.position.y;
            Ray ray_;

            if (m_character.motor.isGrounded && !m_character.isDead)
            {
                // The floor probe runs only while grounded and alive. It starts 0.2 above the
                // target, reaches m_floorCheckDistance down and ignores triggers. A hit records
                // the floor plus the motor's ground threshold and leaves snap mode.
                ray_ = new Ray(m_followTarget.position + Vector3.up * 0.2f, Vector3.down);

                RaycastHit hit;
                if (Physics.Raycast(ray_, out hit, m_floorCheckDistance, m_floorLayers, QueryTriggerInteraction.Ignore))
                {
                    m_snapToCharacterY = false;
                    m_floorLevel = hit.point.y + m_character.motor.groundThreshold;
                }
            }

            if (!m_snapToCharacterY)
            {
                // The camera stays at floor level while the target is less than m_heightThreshold
                // above the floor and the camera is not beyond offset y plus m_downThreshold above
                // the target. Breaking either rule switches to snapping, which lasts until the
                // next grounded floor hit.
                if (m_followTarget.position.y - m_floorLevel < currentConfiguration.m_heightThreshold)
                {
                    if (camY - m_followTarget.position.y < currentConfiguration.m_targetOffset.y + currentConfiguration.m_downThreshold)
                    {
                        cameraPos.y = m_floorLevel;
                    }
                    else
                    {
                        m_snapToCharacterY = true;
                        m_currSmoothVel = Vector3.zero;
                    }
                }
                else
                {
                    m_snapToCharacterY = true;
                    m_currSmoothVel = Vector3.zero;
                }
            }

            // Adds the smoothed offset in the path frame: z along forward, y up, x along side.
            cameraPos += m_currTargetOffset.z * forward + m_currTargetOffset.y * Vector3.up + m_currTargetOffset.x * side;

            float smoothValue = currentConfiguration.m_defaultSmoothTime;
            if (m_snapToCharacterY)
            {
                if (camY - cameraPos.y < 0)
                {
                    // Camera below its goal: the smooth time moves from m_maxSmoothTime toward
                    // m_minSmoothTime, never under one physics step, as the gap grows relative to
                    // offset y. E.g. gap 1 with offset y 2 gives the midpoint; Lerp clamps the
                    // ratio to 0..1.
                    smoothValue = Mathf.Lerp(currentConfiguration.m_maxSmoothTime, Mathf.Clamp(currentConfiguration.m_minSmoothTime, Time.fixedDeltaTime, Mathf.Infinity), (cameraPos.y - camY) / m_currTargetOffset.y);
                }
                else
                {
                    // Camera above its goal while snapping: a one-step smooth time makes it drop
                    // almost at once.
                    smoothValue = Time.fixedDeltaTime;
                }
            }

            // The ceiling probe goes upward from 0.2 below the target and hits triggers too; a hit
            // caps the camera height at the hit point minus m_ceilThreshold.
            ray_ = new Ray(m_followTarget.position + Vector3.down * 0.2f, Vector3.up);
            float ceilLevel = Mathf.Infinity; // + Infinity means we won't close the gap between camera and character ceiling
            RaycastHit ceilhit;
            if (Physics.Raycast(ray_, out ceilhit, m_ceilCheckDistance, m_ceilLayers, QueryTriggerInteraction.Collide))
            {
                ceilLevel = ceilhit.point.y - currentConfiguration.m_ceilThreshold;
            }

            // Only height is smoothed here; x and z from the steps above are applied directly.
            cameraPos.y = Mathf.SmoothDamp(camY, Mathf.Min(cameraPos.y, ceilLevel), ref m_currSmoothVel.y, smoothValue);

            m_transform.position = cameraPos;
        }
    }
}
