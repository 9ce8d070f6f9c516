/*
 * Emits sewer splash particles when the parent character lands on a floor whose name contains
 * "Alcantarilla", with size and count scaled by the vertical landing speed. PlayStep adds small
 * step splashes only while the last landing was on such a floor and no board is equipped. While a
 * board is equipped it raises the character motor's groundThreshold by m_boardOffset, lowers it
 * again on the board-over event, and undoes the raise in OnDestroy. The particle system is
 * instantiated from Resources under the character in Start, so Emit and PlayStep depend on Start
 * having run.
 */
using UnityEngine;
using System;

public class SewerSplash : MonoBehaviour
{
	[SerializeField]
	private float m_minCount;
	[SerializeField]
	private float m_maxCount;
	[SerializeField]
	private float m_minSize;
	[SerializeField]
	private float m_maxSize;
	[SerializeField]
	private float m_minSpeed;
	[SerializeField]
	private float m_maxSpeed;

    [SerializeField]
    private ParticleSystem m_particleSystem;
    private BusRushCharacter m_character;
    private bool m_playStep;
    private bool m_boardEquipped;
    /// <summary>
    /// MainModule is a handle into the particle system, so setting its properties changes the live
    /// system.
    /// </summary>
    private ParticleSystem.MainModule mainModule;
    [SerializeField]
    private float m_boardOffset = 0.25f;

    public void Clone(SewerSplash other) {
        m_minCount = other.m_minCount;
        m_maxCount = other.m_maxCount;
        m_minSize = other.m_minSize;
        m_maxSize = other.m_maxSize;
        m_minSpeed = other.m_minSpeed;
        m_maxSpeed = other.m_maxSpeed;
    }

    void Awake()
	{
		m_character = GetComponentInParent<BusRushCharacter> ();
        // Reading the board state here means a board already equipped before this component exists
        // still gets the threshold raise.
        m_boardEquipped = m_character.GetComponent<BR.CommonBoardHandler>().isBoardEquipped;
        if (m_boardEquipped)
        {
            IncreaseGroundThreshold();
        }

        Messenger.AddListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
        Messenger.AddListener((uint)BusEvent.PowerUpEvents.BoardOver, OnBoardOver);
	}

    void OnDestroy()
    {
        // Lowering the threshold before the listeners go keeps the motor from staying raised after
        // this component is removed.
        if (m_boardEquipped)
        {
            OnBoardOver();
        }
        Messenger.RemoveListener<GameObject>((uint)BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
        Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.BoardOver, OnBoardOver);
    }

    private void OnBoardEquipped()
    {
        // BoardEquipped and SuperBoardEquipped both land here, and this guard stops a second raise
        // while a board is already on.
        if (!m_boardEquipped)
        {
            IncreaseGroundThreshold();
            m_boardEquipped = true;
        }
    }

    private void OnBoardOver()
    {
        DecreaseGroundThreshold();
        m_boardEquipped = false;
    }

    private void IncreaseGroundThreshold()
    {
        // For example, a threshold of 0.1 with the default offset of 0.25 becomes 0.35 while the
        // board is equipped.
        m_character.motor.groundThreshold += m_boardOffset;
    }

    private void DecreaseGroundThreshold()
    {
        m_character.motor.groundThreshold -= m_boardOffset;
    }

    private void Start()
    {
        // Instantiate prefab after character instantiate
        m_particleSystem = (GameObject.Instantiate(Resources.Load("Effects/SewerSplash"), m_character.transform, false) as GameObject).GetComponent<ParticleSystem>();
        // Any object assigned to the serialized m_particleSystem field has already been replaced
        // by the spawned instance at this point.
        mainModule = m_particleSystem.main;
        mainModule.startSizeMultiplier = m_minSize;
        // Step splashes are on from the start, before any landing has happened.
        m_playStep = true;
    }

    public void PlayStep()
    {
        if (m_playStep && !m_boardEquipped)
        {
            // A step splash uses the minimum count at the minimum size.
            m_particleSystem.Emit(Mathf.RoundToInt(m_minCount));
        }
    }

	public void OnCharacterGrounded(GameObject floor)
	{
        // A landing on any other floor turns step splashes off until the next sewer landing.
        m_playStep = floor.name.Contains("Alcantarilla");
        if (m_playStep) {
			    Emit(Mathf.Abs(m_character.motor.rigidbody.velocity.y));
		}
	}

	public void Emit(float speed) 
	{
		// A single t drives both size and count, and Lerp clamps it to 0..1. With sizes 0.5..1.5
		// and speeds 2..10, a speed of 8 gives t = 0.75 and a size of 1.25.
		var t = (speed - m_minSpeed) / (m_maxSpeed - m_minSpeed);
		// The larger size applies only to this emission; it is set back to m_minSize afterwards so
		// later step splashes stay small.
		mainModule.startSizeMultiplier = Mathf.Lerp(m_minSize, m_maxSize, t);
		m_particleSystem.Emit (Mathf.RoundToInt(Mathf.Lerp(m_minCount, 
															m_maxCount, 
															t)
													));
		// Go back to original m_minSize.
		mainModule.startSizeMultiplier = m_minSize;
	}
}
