/*
 * Animation events call PlaySFX with an index; out-of-range indices play nothing.
 */
using UnityEngine;

public class AnimationEventSFX : MonoBehaviour {
    [SerializeField] AudioSource[] m_audios;

    public void PlaySFX(int id)
    {
        if (id >= 0 && id < m_audios.Length)
        {
            m_audios[id].Play();
        }
    }
}
