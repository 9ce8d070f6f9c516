/*
 * When the player first enters this trigger, it broadcasts a request to restore the previous
 * spawner, passing the folder string. Then it removes its own component.
 */
using UnityEngine;
using BusRush;

public class SpawnScriptRestorer : MonoBehaviour
{
    #region variables

    public string m_newSpawnListFolder = string.Empty;
    private bool m_sent;

    #endregion

    #region private methods

    private void OnTriggerEnter(Collider other)
    {
        if (!m_sent && other.CompareTag("Player"))
        {
            // Set before broadcasting so that further contacts before the deferred Destroy do
            // nothing.
            m_sent = true;
            Messenger.Broadcast<string>((uint)BusEvent.SpawnerEvents.RestorePreviousSpawner, m_newSpawnListFolder);
            Destroy(this);
        }
    }
    #endregion

}
