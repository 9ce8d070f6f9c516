using UnityEngine;

/// <summary>
/// A collectable with a sound of its own, played when the player collects it, also when a magnet
/// brings it in.
/// </summary>
public class CollectableSound : Collectable
{
    [SerializeField]
    AudioClip m_sound;

    public void PlaySound()
    {
        BR.SoundManager.Instance.PlayOneShotSfx(m_sound);
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            PlaySound();
        }
        base.OnTriggerEnter(collider);
    }
}
