/*
 * Drives a moving vehicle along the path toward the player, so that it reaches its placed module
 * position at the moment the player reaches the pivot. Init runs one frame after Start has
 * subscribed to the lose and revive events. It converts the placement into a path distance plus a
 * head start, and FixedUpdate then walks that distance down and places the rigidbody on the path.
 * Lose halts the motion and revive resumes it, but only once Init has succeeded.
 */
using System.Collections;
using UnityEngine;

public class BusController : MonoBehaviour {
    [SerializeField]
    private Transform           m_pivot;
    [SerializeField]
    private float               m_speed;
    [SerializeField]
    private Rigidbody           m_rigidbody ;

    private bool                m_initialized;
    private bool                m_active;
    private bool                m_playedAudio;

    private float               m_targetX;
    private float               m_targetY;

    private float               m_distance;
    private float               m_charInitialSpeed;

    private float               m_busGlobalDistance;
    private float               m_pivotGlobalDistance;

    private BusRushCharacter    m_character;

    public float speed
    {
        get
        {
            return m_speed;
        }
    }
	
	protected virtual void Awake () 
    {
        m_initialized   = false;
        // Replaces any serialized rigidbody with the first one found on this object or its
        // children.
        m_rigidbody     = GetComponentInChildren<Rigidbody>();
    }

    protected virtual IEnumerator Start () 
    {
        Messenger.AddListener (BusEvent.GameStateEvents.Lose, OnGameLose);
        Messenger.AddListener<ReviveType> (BusEvent.GameStateEvents.Revive, OnGameRevive);
        yield return null;
        Init();
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener (BusEvent.GameStateEvents.Lose, OnGameLose);
        Messenger.RemoveListener<ReviveType> (BusEvent.GameStateEvents.Revive, OnGameRevive);
    }

    protected virtual void OnGameLose()
    {
        if (m_initialized)
        {
            m_active = false;
        }
    }

    protected virtual void OnGameRevive(ReviveType type)
    {
        if (m_initialized)
        {
            m_active = true;
        }
    }

    protected virtual void Init()
    {
        m_playedAudio   = false;
        m_rigidbody.isKinematic = true;

        // With zero speed the bus stays uninitialized: FixedUpdate never moves it, and the lose
        // and revive handlers do nothing.
        if (m_speed == 0)
            return;

        if (m_pivot == null)
        {
            m_pivot = transform;
        }

        m_character     = GameRules.current.character;
        StreetController str        = PathController.GetStreetAt (m_pivot.position);
        ObstacleController controller = GetComponent<ObstacleController>();

        if (str != null)
        {
            m_busGlobalDistance     = PathController.Instance.GetGlobalDistance(str, controller.modulePosition.z);
            m_pivotGlobalDistance   = PathController.Instance.GetGlobalDistance(str, str.pathCurve.ClosestTimeOnBezier(m_pivot.position) * str.streetLength);

            m_targetX = controller.modulePosition.x;
            m_targetY = controller.modulePosition.y;

            m_charInitialSpeed  = m_character.currentSpeed;
            // The head start is speed times the seconds the character needs to reach the pivot at
            // its current speed. Example: a bus at 500, a pivot at 400 and a character at 100
            // moving at 20 give 15 seconds. At a speed of 10 the bus starts at 650 and arrives at
            // 500 when the character reaches the pivot.
            m_distance          = m_busGlobalDistance + m_speed * ((m_pivotGlobalDistance - m_character.currentDistance) / m_charInitialSpeed);

            m_initialized       = true;
            m_active            = true;
        }
        else
        {
            Debug.LogErrorFormat ("Couldn't initialize BusController for {0}, can't find floor!", name);
        }
    }

    protected virtual void FixedUpdate () 
    {
        if (m_initialized && m_active && m_rigidbody)
		{
            // Scaling by the ratio of current to initial character speed makes the bus speed up
            // and slow down with the character, which keeps the meeting point fixed. The bus only
            // advances while the character is actually moving.
            if(m_character.currentSpeed > 0f)
            {
                if (m_character.motor.velocity.sqrMagnitude > 0)
                    m_distance -= m_speed * (m_character.currentSpeed / m_charInitialSpeed) * Time.fixedDeltaTime;
            }

			// The bus faces against the path direction, toward the oncoming character. Its x and y
			// keep the lateral and height offsets from the module placement.
			m_rigidbody.transform.forward  = -PathController.Instance.GetDirection(m_distance);
            m_rigidbody.MovePosition(PathController.Instance.GetPosition(m_distance, m_targetX) + Vector3.up * m_targetY);   
		}
    }
}
