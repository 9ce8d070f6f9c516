/*
 * When the player first enters this trigger, it broadcasts a request to switch to a random
 * spawner. The request carries the configured folder and replace options. Then the component
 * removes itself.
 */
using UnityEngine;
using BusRush;

public class SpawnScriptChanger : MonoBehaviour
{
    #region variables

    public string m_newSpawnListFolder = string.Empty;
    public SpawnScriptReplaceOptions options;

    #endregion

    private bool m_sent;

    #region private methods

    private void OnTriggerEnter(Collider other)
    {
        if (!m_sent && other.CompareTag("Player"))
        {
            // Destroy takes effect only at the end of the frame. The flag stops a second trigger
            // contact in the same frame from broadcasting again.
            m_sent = true;
            Messenger.Broadcast<string, SpawnScriptReplaceOptions>((uint)BusEvent.SpawnerEvents.SetRandomSpawner, m_newSpawnListFolder, options);
            // Destroys only this component; the GameObject and its collider stay.
            Destroy(this);
        }
    }
    #endregion

}
