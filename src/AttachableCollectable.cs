/*
 * A collectable that records which character picked it up: when a Player-tagged collider enters
 * its trigger, the BusRushCharacter on that collider or one of its parents is stored, next to an
 * inspector-set attachment prefab provider.
 */
using BR.Attachment;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AttachableCollectable : Collectable
{
    [SerializeField]
    private AttachmentPrefabProviderAbstract m_attachmentPrefabProvider;

    private BusRushCharacter m_character;

    public AttachmentPrefabProviderAbstract attachmentPrefabProvider
    {
        get
        {
            return m_attachmentPrefabProvider;
        }
        set
        {
            m_attachmentPrefabProvider = value;
        }
    }

    public BusRushCharacter character
    {
        get
        {
            return m_character;
        }
        set
        {
            m_character = value;
        }
    }

    override protected void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            // Stored before the base call, so it is already set when the base trigger handling
            // runs.
            character = collider.GetComponentInParent<BusRushCharacter>();
        }
        base.OnTriggerEnter(collider);
    }
}
