/*
 * Shows this camera effect object while the local player's character has a speed boost or a
 * jetpack, by switching its own GameObject on and off from message-bus events. Awake subscribes to
 * the events, then deactivates the object so it starts hidden. The subscriptions are removed only
 * in OnDestroy, so the handlers stay registered while the object is inactive. During a speed boost
 * it also starts a camera shake through the parent CameraShakeManager and keeps the returned
 * handle so the end event can stop that shake. The jetpack events only toggle visibility.
 */
using UnityEngine;

public class CameraSpeedEffect : MonoBehaviour {
	private CameraShakeManager m_shakeManager;
	private CameraShake m_speedShake;

	void Awake() {
		Messenger.AddListener((uint)BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackEquipped);
		Messenger.AddListener((uint)BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
		Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.SpeedBoostStart, OnCharacterSpeedBoostStart);
		Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.SpeedBoostEnd, OnCharacterSpeedBoostEnd);

		// Looked up while still active, as the lookup can miss from an inactive object.
		m_shakeManager = GetComponentInParent<CameraShakeManager>();
		gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {
	}

    void OnDestroy()
    {
		Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.JetpackEquipped, OnJetpackEquipped);
		Messenger.RemoveListener((uint)BusEvent.PowerUpEvents.JetpackOver, OnJetpackOver);
		Messenger.RemoveListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.SpeedBoostStart, OnCharacterSpeedBoostStart);
		Messenger.RemoveListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.SpeedBoostEnd, OnCharacterSpeedBoostEnd);

	}

	void OnCharacterSpeedBoostStart(BusRushCharacter c) {
		// Only the character held by GameRules.current reacts, so boosts on other characters are
		// ignored.
		if (GameRules.current.character == c) {
			gameObject.SetActive(true);

			// A repeated start event reuses the running shake instead of starting a second one.
			if (m_speedShake == null) {
				m_speedShake = m_shakeManager.Play(1);
			}
		}
	}

	void OnCharacterSpeedBoostEnd(BusRushCharacter c) {
		if (GameRules.current.character == c) {
			gameObject.SetActive(false);

			if (m_speedShake != null) {
				m_shakeManager.Stop(m_speedShake, true);
				// Clearing the handle lets the next boost start a fresh shake.
				m_speedShake = null;
			}
		}
	}

	void OnJetpackOver() {
		gameObject.SetActive(false);
	}

	void OnJetpackEquipped() {
		gameObject.SetActive(true);
	}
}
