/*
 * Board that plays skateboard sounds. After a delay it waits for forward movement, plays the
 * enable sound, then starts a rolling loop whose clip follows the tag of the surface reported by
 * the Grounded event. A jump stops the loop and plays the jump sound. Landing restarts the loop
 * once skating has begun, and the loop stops for good when the character dies.
 */
using BR;
using BR.Attachment;
using BR2.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkateBoard : Board
{
    [SerializeField]
    AudioSource m_JumpAudioSource;

    [SerializeField]
    AudioSource m_MoveSideAudioSource;

    [SerializeField]
    AudioSource m_GrindsAudioSource;

    [SerializeField]
    AudioClip m_overWoodClip;

    [SerializeField]
    AudioClip m_overStreetClip;

    [SerializeField]
    AudioClip m_grindClip;

    SoundCharacter m_SoundCharacter;
    BusRushCharacter m_BusRushCharacter;
    bool m_GroundFirtable = false;
    bool m_PlayerDead = false;
    /// <summary>
    /// Stays false until StartActiveFx has finished the enable sound, so Grounded events before
    /// then only choose the clip.
    /// </summary>
    bool m_playerSkating = false;

    protected override void Start()
    {
        base.Start();

        m_BusRushCharacter = transform.root.GetComponent<BusRushCharacter>();
        m_SoundCharacter = transform.root.GetComponentInChildren<SoundCharacter>();

        m_SoundCharacter.onJump += OnJump;

        m_playerSkating = false;

        Messenger.AddListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnGrounded);
    }

    protected override IEnumerator StartActiveFx()
    {
        Debug.Log("SkateBoard.StartActiveFx");
        // Waits five seconds, then until forward velocity reaches 0.01, then until the enable
        // sound ends; only then is skating marked on and the loop started.
        yield return new WaitForSeconds(5.0f);
        while(m_BusRushCharacter.velocity.z < 0.01f)
            yield return null;
        PlayEnableSound();
        while (m_EnableAudioSource.isPlaying)
            yield return null;
        m_playerSkating = true;
        PlayLoopSound();
    }

    void Update()
    {
        // Once death is seen, Update returns early, so StopLoopSound runs only once.
        if (m_PlayerDead)
            return;

        if (m_BusRushCharacter.isDead)
        {
            m_PlayerDead = true;
            StopLoopSound();
        }
        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_SoundCharacter.onJump -= OnJump;

        Messenger.RemoveListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnGrounded);
    }

    protected override void OnGamePaused()
    {
        base.OnGamePaused();

        // The grind source is muted on pause and set back to full volume on resume, rather than
        // being paused.
        m_GrindsAudioSource.volume = 0.0f;
    }

    protected override void OnGameResumed()
    {
        base.OnGameResumed();

        m_GrindsAudioSource.volume = 1.0f;
    }

    void OnGrounded(GameObject floor)
    {
        // Any tag other than the two named ones falls back to the wood clip.
        switch( floor.tag )
        {
            case "Fistable":
                m_LoopAudioSource.clip = m_grindClip;
            break;
            case "Street":
                m_LoopAudioSource.clip = m_overStreetClip;
            break;
            default:
                m_LoopAudioSource.clip = m_overWoodClip;
            break;
        }
        // Landing before skating has begun only swaps the clip; StartActiveFx starts playback
        // later.
        if (m_playerSkating)
            PlayLoopSound();
    }

    void OnJump()
    {
        // The loop is stopped on a jump and restarted by the next Grounded event.
        StopLoopSound();
        m_JumpAudioSource.Play();
    }

	void OnMoveSide()
	{
		m_MoveSideAudioSource.Play();
	}
}
