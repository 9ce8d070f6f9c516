/*
 * Sums the distance the character travels, scaled by distanceRatio, reading currentDistance once
 * per LateUpdate. When the distance changed, it broadcasts DistanceUpdated with the total.
 * Counting pauses during tutorial phases: any phase start pauses it, and only completion of
 * MovementTutorial resumes it.
 */
using UnityEngine;




public class DistanceCounter : MonoBehaviour {
    private float m_distanceSum = 0;///< The distance meters sum.

	private bool m_isTutorial = false;

    public float distanceSum {
		get { return m_distanceSum; }
		set { m_distanceSum = value; }
	}

	/// <summary>
	/// Gets or sets the meter ratio.
	/// </summary>
	/// <value>The meter ratio.</value>
	public float distanceRatio {
		get { return m_distanceRatio; }
		set { m_distanceRatio = value; }
	}



	#region Monobehaviour

	private BusRushCharacter m_character;
	[SerializeField]	private float m_distanceRatio	= 1f;
	private float m_lastDistance = 0;

	/// <summary>
	/// Resets both the total and the last reading, so the next frame adds the character's whole
	/// current distance from zero.
	/// </summary>
	public void Initialize() {
		m_distanceSum = 0;
		m_lastDistance = 0;
	}

	private void Awake() {
		Messenger.AddListener<TutorialPhase>( BusEvent.TutorialEvents.BasicPhaseStarted, OnTutorialPhaseStart );
		Messenger.AddListener<TutorialPhase>( BusEvent.TutorialEvents.BasicPhaseCompleted, OnTutorialPhaseEnd );
	}

	private void Start() {
		m_character = GetComponent<BusRushCharacter>();
		m_lastDistance = 0f;
		m_distanceSum = 0f;
		// CompareTo below zero means the last completed phase comes before MovementTutorial, so
		// the run starts in tutorial mode and counts nothing.
		if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) < 0)
		{
			m_isTutorial = true;
		}
	}

	private void LateUpdate() {
		if (!m_isTutorial) {
            // Adds ratio × change since last frame; with ratio 1 and distance going from 10 to 12,
            // the sum grows by 2. A backward change subtracts.
            m_distanceSum += distanceRatio * (m_character.currentDistance -m_lastDistance);
			if (m_lastDistance != m_character.currentDistance) {
				Messenger.Broadcast( BusEvent.CharacterEvents.DistanceUpdated, m_distanceSum );
			}
		}
		// Updated even in tutorial mode, so distance covered during a tutorial is never added
		// later. If the reading moves from 100 to 150 in the tutorial, counting resumes from 150.
		m_lastDistance = m_character.currentDistance;
	}

	private void OnDestroy() {
		Messenger.RemoveListener<TutorialPhase>( BusEvent.TutorialEvents.BasicPhaseStarted, OnTutorialPhaseStart );
		Messenger.RemoveListener<TutorialPhase>( BusEvent.TutorialEvents.BasicPhaseCompleted, OnTutorialPhaseEnd );
	}

	#endregion

	#region Messenger Callbacks

	private void OnTutorialPhaseEnd(TutorialPhase phase)
	{
		if (phase == TutorialPhase.MovementTutorial)
		{
			m_isTutorial = false;
		}
		
	}

	private void OnTutorialPhaseStart(TutorialPhase phase)
	{
		m_isTutorial = true;
	}

	#endregion
}
