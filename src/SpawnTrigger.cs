/*
 * Invokes an inspector-assigned trigger event whenever a collider tagged Player enters this
 * trigger. No event data is passed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SpawnTrigger : MonoBehaviour
{

    #region Methods

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player") && m_callback != null)
        {
            // Passes null as the event data. Listeners must not expect to receive any.
            m_callback.Invoke(null);
        }
    }


    #endregion

    #region PRIVATE FIELDS
    [SerializeField]
    private GameObject m_toSpawn;

    [SerializeField]
    private EventTrigger.TriggerEvent m_callback;

    #endregion

}
