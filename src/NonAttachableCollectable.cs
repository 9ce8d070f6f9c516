/*
 * Collectable that also carries a prefab and remembers which character touched it.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class NonAttachableCollectable : Collectable
{


    [SerializeField] GameObject m_prefab;

    BusRushCharacter m_character;
    #region Properties
    public GameObject Prefab
    {
        get { return m_prefab; }
        set { m_prefab = value; }
    }

    public BusRushCharacter character
    {
        get { return m_character; }
        set { m_character = value; }
    }
    #endregion

    protected override void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            // The character is stored before the base call broadcasts the event, so event handlers
            // can already read it.
            character = collider.GetComponentInParent<BusRushCharacter>();
        }
        base.OnTriggerEnter(collider);
    }
}
