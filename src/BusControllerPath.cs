/*
 * Drives a rigidbody along a chain of waypoint transforms once the player character comes close.
 * Until IsMoveBus reports the character within m_minDistanceToMove, FixedUpdate does nothing else.
 * After that, each physics step finds the segment that holds the bus's measured distance from the
 * first point. MoveBus then pushes the rigidbody toward that segment's next point, RotateBus tilts
 * the visual transform toward the turn, and the distance is measured again. When no segment
 * matches, the rigidbody component is destroyed and the script stays stopped.
 */
using UnityEngine;

public class BusControllerPath : MonoBehaviour
{
    [SerializeField]
    private Transform[] m_points;
    [SerializeField]
    private float[] m_pointDistances;

    /// <summary>
    /// Once the character comes closer than this to the bus, IsMoveBus lets the bus start; after
    /// that it is never checked again.
    /// </summary>
    [SerializeField]
    public float m_minDistanceToMove; //caminhao

    [SerializeField]
    private Rigidbody m_busRb;

    [SerializeField]
    private Transform m_busGo;

    [SerializeField]
    private float m_pathDistance;

    [SerializeField]
    private float m_lineChangeRotation = 5f;

    [SerializeField]
    private float m_speedRotation = 10f;

    /// <summary>
    /// Straight-line distance from point 0 to the rigidbody, not the length travelled along the
    /// path, so on a bending path it grows more slowly than the summed segment lengths.
    /// </summary>
    private float m_busDistanceFromInitPoint;
    private BusRushCharacter m_character;

    public Transform[] points
    {
        get { return m_points; }
        set { m_points = value; }
    }

    public float[] pointDistances
    {
        get { return m_pointDistances; }
        set { m_pointDistances = value; }
    }

    public Rigidbody busRb
    {
        get
        {
            return m_busRb;
        }
    }

    public float pathDistance
    {
        get
        {
            return m_pathDistance;
        }

        set
        {
            m_pathDistance = value;
        }
    }

    public float travelDistance
    {
        get
        {
            return m_busDistanceFromInitPoint;
        }
    }

    private void Start()
    {
        m_character = GameRules.current.character;
    }

    /// <summary>
    /// Once m_isMove becomes true it is never cleared; m_isStop makes every later FixedUpdate
    /// return at once.
    /// </summary>
    private bool m_isMove;
    private bool m_isStop;
    /// <summary>
    /// The next waypoint's local position, set by the segment search and read by MoveBus on the
    /// same step.
    /// </summary>
    private Vector3 m_targetPositionChanceLine;

    private void FixedUpdate()
    {
        if (m_isStop)
            return;

        if (!m_isMove)
        {
            if (IsMoveBus())
            {
                m_isMove = true;
            }
        }
        else
        {
            //Define Direction Vector (Forward)
            var direction = Vector3.zero;
            var pointsCount = m_points.Length;
            // Past the last bound the search is skipped and direction stays zero, which ends the
            // run below.
            if (m_busDistanceFromInitPoint < m_pointDistances[pointsCount - 1])
            {
                for (var i = 0; i < pointsCount; i++)
                {
                    if (m_busDistanceFromInitPoint >= m_pointDistances[i] &&
                        m_busDistanceFromInitPoint < m_pointDistances[i + 1])
                    {
                        var nextPoint = m_points[i + 1];
                        m_targetPositionChanceLine = m_points[i+1].localPosition;
                        direction = (nextPoint.position - m_points[i].position);
                        direction.Normalize();
                        break;
                    }
                }
            }

            // A zero direction means the end of the path or no matching segment. Destroying the
            // Rigidbody leaves the object where it is.
            if (direction.Equals(Vector3.zero))
            {
                Destroy(m_busRb);
                m_isStop = true;
                return;
            }

            // Direction in the bus's local space; the sign of x tells whether the next point lies
            // to its left or right.
            var localDirection = m_busRb.transform.InverseTransformDirection(direction);
            MoveBus(direction, localDirection);
            RotateBus(localDirection);
            // Measured after the move, so the next step's segment search uses the new position.
            m_busDistanceFromInitPoint = Vector3.Distance(m_points[0].position, m_busRb.transform.position); //Verify the first position is equal the real world position of Bus
        }
    }

    private void RotateBus(Vector3 localDirection)
    {
        float angle = 0;
        // The target yaw is 0 near straight and ±m_lineChangeRotation past ±0.01. LerpAngle covers
        // a fixed share of the gap each step; with 10 × 0.02 that share is 0.2, or 20%.
        if (Mathf.Approximately(localDirection.x, 0))
        {
            angle = 0;
        }
        else if (localDirection.x < -0.01f)
        {
            angle = -m_lineChangeRotation;
        }
        else if (localDirection.x > 0.01f)
        {
            angle = m_lineChangeRotation;
        }
        m_busGo.localEulerAngles = new Vector3(m_busGo.localEulerAngles.x, Mathf.LerpAngle(m_busGo.localEulerAngles.y, angle, m_speedRotation * Time.fixedDeltaTime), m_busGo.localEulerAngles.z);
    }

    private void MoveBus(Vector3 direction, Vector3 localDirection)
    {
        // Quando fizer a troca da faixa, realizar a mudan√ßa apenas quando o caminhao chegar nas coordenadas da faixa
        // caso nao esteja nas coordenadas da faixa, realizar o foward.
        if (localDirection.x < 0)
        {
            // Turning left, once the bus's x is already below the target x, the segment direction
            // is replaced by plain forward. For example, with a target of -3 and the bus at -3.2,
            // it stops drifting sideways.
            if (m_busRb.transform.localPosition.x < m_targetPositionChanceLine.x)
            {
                direction = m_busRb.transform.forward;
            }
        }
        else if(localDirection.x > 0)
        {
            if (m_busRb.transform.localPosition.x > m_targetPositionChanceLine.x)
            {
                direction = m_busRb.transform.forward;
            }
        }

        // Each step covers the character's current speed times the fixed delta, so the bus keeps
        // pace with the player.
        m_busRb.MovePosition(m_busRb.transform.position + direction * m_character.currentSpeed * Time.fixedDeltaTime);
    }

    private bool IsMoveBus()
    {
        // Missing references keep the bus waiting rather than moving.
        if (m_busRb == null || m_character == null)
            return false;

        var distance = Vector3.Distance(m_busRb.transform.position, m_character.transform.position);
        return distance < m_minDistanceToMove;
    }


}
