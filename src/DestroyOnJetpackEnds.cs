/*
 * Destroys its game object on the jetpack-over event. The listener is added in Awake and removed
 * in OnDestroy.
 */
using UnityEngine;

public class DestroyOnJetpackEnds : MonoBehaviour
{
	private void Awake()
	{
		Messenger.AddListener((uint)BusEvent.PowerUpEvents.JetpackOver, OnJetpackEnds);
	}

	private void OnDestroy()
	{
		Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.JetpackOver, OnJetpackEnds);
	}

	private void OnJetpackEnds()
	{
		Destroy(gameObject);
	}
}
