/*
 * Plays a footstep sound each time the character's SoundCharacter raises onStep, and unmutes or
 * mutes it through OnEnableObj and OnDisableObj.
 */
using BR2.Sound;
using UnityEngine;

public class Boots : MonoBehaviour
{
    [SerializeField]
    private AudioSource m_AudioSource;

    private SoundCharacter m_SoundCharacter;

    private int m_CurrentIndexPlay = 0;

    private void Start()
    {
        // Searches from the hierarchy root, so the SoundCharacter may sit anywhere under the
        // character.
        m_SoundCharacter = transform.root.GetComponentInChildren<SoundCharacter>();
        m_SoundCharacter.onStep += OnStep;
    }

    private void OnDestroy()
    {
        m_SoundCharacter.onStep -= OnStep;
    }

    public void OnStep()
    {
        m_AudioSource.Play();
    }

    public void OnEnableObj()
    {
        m_AudioSource.mute = false;
    }

    public void OnDisableObj()
    {
        m_AudioSource.mute = true;
    }
}
