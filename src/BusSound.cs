/*
 * Plays a horn clip picked at random on one AudioSource. Random.Range excludes its upper bound, so
 * any clip can be chosen. Requests made while the source is already playing are ignored, and stop
 * requests are ignored while it is silent.
 */
using System;
using UnityEngine;

/// <summary>
/// Controla la reproduccion de sonidos en el nivel.
/// </summary>
public class BusSound : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Sonido del claxon.")]
    AudioClip[] m_audioHorn;

    [SerializeField]
    AudioSource m_audioSource;

    public void PlayHorn()
    {
        if (m_audioSource.isPlaying)
            return;

        m_audioSource.clip = m_audioHorn[UnityEngine.Random.Range(0, m_audioHorn.Length)];
        m_audioSource.Play();
    }

    public void StopHorn()
    {
        if (!m_audioSource.isPlaying)
            return;
        m_audioSource.Stop();
    }
}
