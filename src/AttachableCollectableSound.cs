using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reproduce un sonido desde su instancia al ser tocado por el jugador.
/// </summary>
public class AttachableCollectableSound : AttachableCollectable
{
    [SerializeField]
    AudioSource m_audioSource;   

    protected override void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player")
        {
            // The sound is detached from the collectable, so destroying or hiding it does not cut
            // the sound short.
            m_audioSource.transform.parent = null;
            m_audioSource.Play();
            // The detached source removes itself one second after its clip would end.
            Destroy(m_audioSource.gameObject, m_audioSource.clip.length + 1f);
        }

        // The base handler runs after the sound has started, for any collider.
        base.OnTriggerEnter(collider);        
    }
}
