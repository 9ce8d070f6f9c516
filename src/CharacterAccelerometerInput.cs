/*
 * Turns device tilt into sideways movement. Start stores the resting acceleration as zero. Update
 * eases toward the current offset from that zero, then scales and clamps each axis to -1..1.
 * FixedUpdate moves the character by axis x × speed x × delta time.
 */
using UnityEngine;




public class CharacterAccelerometerInput : CharacterInput {
	private BusRushCharacter m_character;
	private Vector2 m_axis;

	private Vector2 m_speed = new Vector2( 10f, 10f );
	private Vector2 m_sens = new Vector2( 10f, 0 );
	private Vector2 m_curAcc;
	private Vector2 m_zeroAcc = Vector3.zero;

	private float m_smooth = 0.5f;


	public Vector3 sensitivity {
		get { return m_sens; }
		set { m_sens = value; }
	}

	private void Start() {
		m_character = GetComponent<BusRushCharacter>();
		m_zeroAcc = Input.acceleration;
	}

	private void Update() {
		// Moves at most deltaTime / 0.5 per frame, so a change of 1 unit in tilt takes about half
		// a second to be followed fully.
		m_curAcc = Vector3.MoveTowards( m_curAcc, (Vector2)Input.acceleration - m_zeroAcc, Time.deltaTime / m_smooth );
		m_axis.y = Mathf.Clamp( m_curAcc.y * m_sens.y, -1, 1 );
		m_axis.x = Mathf.Clamp( m_curAcc.x * m_sens.x, -1, 1 );
	}

	private void FixedUpdate() {
		m_character.motor.MoveFree( m_axis.x * m_speed.x * Time.deltaTime );
	}
}
