/*
 * Drives a board's sounds: a frame after Start it plays a one-shot enable sound, then starts the
 * looping sound once that finishes. It silences both while the game is paused. Pause and resume
 * arrive through Messenger listeners added in Start and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BR.Attachment;

public class Board : MonoBehaviour
{
    [SerializeField]
    private BoardType m_boardType;

    public BoardType boardType => m_boardType;

    private CharacterAttachment m_characterAttachment;
    /// <summary>
    /// Looked up lazily; while no component is found, each access tries again.
    /// </summary>
    public CharacterAttachment characterAttachment
    {
        get
        {
            if (m_characterAttachment == null)
            {
                m_characterAttachment = GetComponent<CharacterAttachment>();
            }
            return m_characterAttachment;
        }
    }

    [SerializeField]
    protected AudioSource m_EnableAudioSource = default(AudioSource);
    [SerializeField]
    protected AudioSource m_LoopAudioSource = default(AudioSource);

    private Coroutine m_StartActiveFx = default(Coroutine);

    private bool m_IsFirstEnable = true;

    protected virtual void Start()
    {
        m_StartActiveFx = StartCoroutine(StartActiveFx());

        Messenger.AddListener(BusEvent.GameStateEvents.GamePaused, OnGamePaused);
        Messenger.AddListener(BusEvent.GameStateEvents.GameResumed, OnGameResumed);
    }

    protected virtual void OnDestroy()
    {
        if (m_StartActiveFx != null)
        {
            StopCoroutine(m_StartActiveFx);
            m_StartActiveFx = null;
        }

        Messenger.RemoveListener(BusEvent.GameStateEvents.GamePaused, OnGamePaused);
        Messenger.RemoveListener(BusEvent.GameStateEvents.GameResumed, OnGameResumed);
    }

    /// <summary>
    /// The enable source is turned down rather than muted, and OnGameResumed sets it back to full
    /// volume 1, not to any earlier setting.
    /// </summary>
    protected virtual void OnGamePaused()
    {
        m_EnableAudioSource.volume = 0;
        m_LoopAudioSource.mute = true;
    }

    protected virtual void OnGameResumed()
    {
        m_EnableAudioSource.volume = 1;
        m_LoopAudioSource.mute = false;
    }

    protected virtual IEnumerator StartActiveFx()
    {
        // After this frame Start has stored the coroutine handle that the checks below read;
        // OnDestroy clears that handle.
        yield return null;

        if (m_StartActiveFx != null)
            PlayEnableSound();

        // Polls every frame until the enable clip stops, so the loop starts right after it.
        while (m_EnableAudioSource.isPlaying)
        {
            yield return null;
        }

        if (m_StartActiveFx != null)
            PlayLoopSound();
    }

    protected void PlayEnableSound()
    {
        m_EnableAudioSource.Play();
    }

    protected void PlayLoopSound()
    {
        m_LoopAudioSource.Play();
    }

    protected void StopLoopSound()
    {
        m_LoopAudioSource.Stop();
    }

    public void OnEnableObj()
    {
        Debug.Log("OnEnableObj");
        PlayLoopSound();
    }

    public void OnDisableObj()
    {
        StopLoopSound();
    }
}
