/*
 * Tracks whether a spring has been used, plays an animation found on the spring or its children
 * when it is, and in the editor draws a predicted launch arc along the street curve. Awake caches
 * the animation that Use later plays.
 */
using UnityEngine;

public class Spring : MonoBehaviour
{
    public bool disableCrouch;
    public SpringType springType;
    private bool m_used;
    public bool used { get { return m_used; } }

    public float forwardSpeed = 22;
    public float jumpPower = 30;

    private Animation m_animation;

    public void Use()
    {
        m_used = true;
        if (m_animation)
            m_animation.Play();
    }

    void OnDrawGizmos()
    {
        StreetController curStreet = PathController.GetStreetAt(transform.position, true);
        ObstacleController trackpos = GetComponentInParent<ObstacleController>();

        if (curStreet && trackpos)
        {
            // The arc starts with the spring's local forward and up speeds combined. Only the y
            // part is stepped by physics; forward motion follows the path.
            Vector3 fwSpeed = transform.forward * forwardSpeed + transform.up * jumpPower;

            float dist = trackpos.time;

            Vector3 prevPos = curStreet.pathCurve.GetPoint(dist, trackpos.modulePosition.x);
            prevPos.y = transform.position.y;
            Vector3 curPos = prevPos;
            curPos += Vector3.up * .1f;

            float curY = curPos.y;
            // The loop tests the height from the previous step and stops once it falls below -16.
            while (curY >= -16)
            {
                Debug.DrawLine(prevPos, curPos);
                curY = curPos.y;     
                prevPos = curPos;
                // The step is divided by street length so the curve parameter moves forwardSpeed
                // units per physics tick. For example, 22 * 0.02 / 440 = 0.001.
                dist += (forwardSpeed) * Time.fixedDeltaTime / curStreet.streetLength;
                curPos = curStreet.pathCurve.GetPoint(dist, trackpos.modulePosition.x);
                curPos.y = curY + fwSpeed.y * Time.fixedDeltaTime;
                // Gravity is four times the project gravity, matching a steeper fall.
                Vector3 gravity = Physics.gravity * 4;
                fwSpeed += gravity * Time.fixedDeltaTime;
            }
        }
    }

    void Awake()
    {
        m_animation = GetComponentInChildren<Animation>();
    }

    public enum SpringType
    {
        normal,
        jungle,
        bonus,
    }
}
