/*
 * Board that plays a crouch or jump sound whenever the character's SoundCharacter raises the
 * matching event. Handlers are hooked in Start and unhooked in OnDestroy, so OnDestroy relies on
 * Start having run and found a SoundCharacter.
 */
using BR;
using BR.Attachment;
using BR2.Sound;
using UnityEngine;

public class SuperBoard : Board
{
    [SerializeField]
    AudioSource m_CrouchAudioSource;

    [SerializeField]
    AudioSource m_JumpAudioSource;

    SoundCharacter m_SoundCharacter;

    protected override void Start()
    {
        base.Start();

        m_SoundCharacter = transform.root.GetComponentInChildren<SoundCharacter>();

        m_SoundCharacter.onCrouch += OnCrouch;
        m_SoundCharacter.onJump += OnJump;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_SoundCharacter.onCrouch -= OnCrouch;
        m_SoundCharacter.onJump -= OnJump;
    }

    void OnCrouch()
    {
        m_CrouchAudioSource.Play();
    }

    void OnJump()
    {
        m_JumpAudioSource.Play();
    }
}
