using UnityEngine;

/// <summary>
/// This script will be used with a collider as a trigger, so when the
/// player gets into its bounds, with the character root, will trigger the event attached to the script
/// </summary>
public class Collectable : MonoBehaviour
{
    #region Inspector Variables

    [SerializeField]
    uint m_collectableEventId;

    #endregion

    #region Private Variables

    GameObject m_collectorObject;

    #endregion

    #region Properties

    public ID collectableEventId
    {
        set
        {
            // Rejects ids that aren't collectable events and keeps the previous value.
            if (value.isa(BusEvent.CollectableEvent))
                m_collectableEventId = (uint)value;
            else
                Debug.LogErrorFormat("{0} is not a collectable event!", IDExtensions.ToString<BusEvent>(value));
        }
        get { return (ID)m_collectableEventId; }
    }

    public GameObject collectorObject
    {
        set { m_collectorObject = value; }
        get { return m_collectorObject; }
    }

    #endregion

    #region Private Methods

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            //se desactivan los colliders para que no de varios triggers
            GetComponentInChildren<Collider>().enabled = false;
            collectorObject = collider.gameObject;

            Messenger.Broadcast(m_collectableEventId, this);
        }
    }

    #endregion
}
