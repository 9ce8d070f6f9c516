/*
 * Base for components that react to one collectable event on a BusRushCharacter. Subclasses set
 * collectableEventId, which moves the messenger subscription to the new event, and they override
 * OnCollectableEvent.
 */
using UnityEngine;

[RequireComponent(typeof(BusRushCharacter))]
public class CollectableHandler : MonoBehaviour
{
    protected BusRushCharacter m_character;

    [SerializeField]
    private ID m_collectableEventId;
    protected ID collectableEventId
    {
        get { return m_collectableEventId; }
        set
        {
            // An ID that is not a collectable event is logged and rejected, and the old
            // subscription stays in place.
            if (!value.isa(BusEvent.CollectableEvent))
                Debug.LogErrorFormat("{0} is not a Collectable Event!!", value.ToString<BusEvent>());
            else
            {
                // The old listener is removed before switching, so the handler never listens to
                // two events at once.
                Messenger.RemoveListener<Collectable>(m_collectableEventId, OnCollectableEvent);
                m_collectableEventId = value;
                Messenger.AddListener<Collectable>(m_collectableEventId, OnCollectableEvent);
            }
        }
    }

    protected virtual void Awake()
    {
        m_character = GetComponent<BusRushCharacter>();
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener<Collectable>(m_collectableEventId, OnCollectableEvent);
    }

    protected virtual void OnCollectableEvent(Collectable collectable)
    {
    }
}
