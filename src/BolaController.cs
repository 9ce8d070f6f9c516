/*
 * Swings an obstacle back and forth around its z axis, timing the swing from how long the player
 * still needs to reach it. Start caches the character, the street and the parent
 * ObstacleController, and builds the two end rotations. FixedUpdate then blends between those
 * rotations on each physics step. A revive event zeroes the cached speed, so the swing rate is
 * rebuilt from the pace after the revive.
 */
using System;
using BR;
using UnityEngine;

public class BolaController : MonoBehaviour {

    public enum Lanes{
        Left, Center, Right ,Random
    }

    private float m_startTime;
    private Quaternion m_startRotation;
    private Quaternion m_endRotation;
    private BusRushCharacter m_character;
    private float m_characterSpeed;

    public Lanes crashLane;
    
    public float m_velocity = 10f;
    private float m_angle = 20f;
    private float m_characterDistance;
    private StreetController m_streetReference;
    private ObstacleController obstacleController;
    private float m_offset;

    /// <summary>
    /// Editor marker only: a wire sphere 3 units to the left or right of the object for Left and
    /// Right; Center and Random draw nothing.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 posToDraw = new Vector3(transform.position.x, 0.5f, transform.position.z);
        switch (crashLane)
        {
            case Lanes.Right:
                posToDraw.x += 3;
                Gizmos.DrawWireSphere(posToDraw, 0.5f);
                break;
            case Lanes.Left:
                posToDraw.x -= 3;
                Gizmos.DrawWireSphere(posToDraw, 0.5f);
                break;
        }
    }

    void Start () {
		// Both limits are derived from the rotation the object has when Start runs, so the swing
		// is centred on its placed angle, 20 degrees to each side.
		m_startRotation = calculateAngle (m_angle);
		m_endRotation   = calculateAngle (-m_angle);
        Debug.Log("START " + m_startRotation);
        Debug.Log("END " + m_endRotation);

		m_character     = GameRules.current.character;

        m_streetReference  = PathController.GetStreetAt(transform.position);
        obstacleController = GetComponentInParent<ObstacleController>();

        m_offset        = GetOffset(crashLane);

        Messenger.AddListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnRevive);
	}

	void FixedUpdate () {
        // Keeps the highest speed seen since the last revive, so the swing rate never slows down
        // when the character does.
        m_characterSpeed    = (m_character.currentSpeed > m_characterSpeed) ? m_character.currentSpeed : m_characterSpeed;

        // Sin(x + PI/2) + 1, halved, maps to 0..1 and equals 1 when the phase is zero. With the
        // Left offset of 0, the blend reaches m_endRotation just as the estimated time to reach
        // the ball hits zero; Right's offset of 3 gives about 0.005 at that moment, close to
        // m_startRotation.
        transform.rotation  = Quaternion.Lerp(m_startRotation, m_endRotation, (Mathf.Sin(m_offset + m_startTime * m_characterSpeed * m_velocity / 100f + Mathf.PI/2) + 1f)/2);

        m_characterDistance = PathController.Instance.GetGlobalDistance(m_streetReference, obstacleController.modulePosition.z);
        // Estimated seconds until the player reaches the ball; skipped while speed is zero, as
        // right after a revive.
        if (m_characterSpeed > 0f)
            m_startTime     = (m_characterDistance - m_character.currentDistance ) /m_characterSpeed;
        m_startTime         += Time.deltaTime;
    }

    /// <summary>
    /// Phase offset in radians added to the swing; Random picks a different phase for each
    /// instance.
    /// </summary>
    float GetOffset(Lanes lane)
    {
        switch (lane)
        {
            case Lanes.Left:
                return 0;
            case Lanes.Center:
                return 1.5f;
            case Lanes.Right:
                return 3f;
            case Lanes.Random:
                return UnityEngine.Random.Range(0f,3f);
        }
        return 0;
    }
    
    /// <summary>
    /// Only one wrap is needed because eulerAngles.z lies in 0..360 and the angle added here is 20
    /// degrees either way. For example, a z of 350 plus 20 gives 370, which wraps to 10.
    /// </summary>
    Quaternion calculateAngle(float angle){
		Quaternion rotation 	= transform.rotation;
		float 	   z 			= rotation.eulerAngles.z + angle;
		
		if (z > 180)
			z -= 360;
		else if (z < -180)
			z += 360;

		rotation.eulerAngles 	= new Vector3(
			rotation.eulerAngles.x,
			rotation.eulerAngles.y,
			z
		);
		return rotation;
	}

    private void OnRevive(ReviveType type)
    {
        m_characterSpeed = 0f;
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnRevive);
    }
}
