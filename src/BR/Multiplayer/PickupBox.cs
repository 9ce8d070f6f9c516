/*
 * Pickup box on the track: when a player touches it, it broadcasts PickupGrabbed with that
 * player's client id, hides itself and plays its sound.
 */
using PrinoNex.UNet;
using UnityEngine;

namespace BR.Multiplayer
{
    public class PickupBox : MonoBehaviour
    {

        [SerializeField]
        private AudioSource m_audio;

        void Start()
        {
            m_audio = GetComponentInChildren<AudioSource>();
        }

        private void DebugBroadcast()
        {
            Messenger.Broadcast(MultiplayerEvents.PickupEvents.PickupGrabbed, UNetwork.current.localClientId);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                Messenger.Broadcast(MultiplayerEvents.PickupEvents.PickupGrabbed, other.GetComponentInParent<MultiplayerBusRushCharacterSynchronizer>().clientId);
                this.gameObject.SetActive(false);
                // The audio object is unparented first, so it keeps playing while the box is
                // inactive; it is destroyed two seconds later.
                m_audio.transform.parent = null;
                m_audio.Play();
                Destroy(m_audio.gameObject, 2);
            }
        }
    }

}
