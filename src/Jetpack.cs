/*
 * Drives the jetpack's sounds. Start plays the enable sound and, once it ends, the loop. Pausing
 * stops the loop, and resuming restarts it when time runs again. Later re-enables restart the loop
 * directly.
 */
using System.Collections;
using BR;
using UnityEngine;

public class Jetpack : MonoBehaviour {

    bool m_IsFirstEnable = true;

	[SerializeField] AudioSource m_EnableAudioSource;
    [SerializeField] AudioSource m_LoopAudioSource;

	private void Start()
	{
		StartCoroutine(StartActiveFx());

		Messenger.AddListener((uint)BusEvent.GameStateEvents.GamePaused, OnGamePaused);
		Messenger.AddListener((uint)BusEvent.GameStateEvents.GameResumed, OnGameResumed);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GamePaused, OnGamePaused);
		Messenger.RemoveListener((uint)BusEvent.GameStateEvents.GameResumed, OnGameResumed);
	}

	private void OnGamePaused() {
		StopLoopSound();
	}

	private void OnGameResumed() {
		StartCoroutine(ResumeActiveFx());
	}

	private IEnumerator ResumeActiveFx() {
		// Waits while the game is still effectively frozen, so the loop doesn't restart under a
		// near-zero time scale.
		while (Time.timeScale < 0.1f) {
			yield return null;
		}
		PlayLoopSound();
	}

	private IEnumerator StartActiveFx()
	{
		PlayEnableSound();

		while (m_EnableAudioSource.isPlaying == true)
		{
			yield return null;
		}
		PlayLoopSound();
	}

	private void OnEnable()
	{
		// OnEnable runs before Start, so the first enable is left to StartActiveFx. Without this
		// flag the loop would start alongside the enable sound.
		if (m_IsFirstEnable == true)
		{
			m_IsFirstEnable = false;
		}
		else
		{
			PlayLoopSound();
		}
	}

	private void OnDisable()
	{
		StopLoopSound();
	}

	private void PlayEnableSound()
    {	
		m_EnableAudioSource.Play();
    }

    private void PlayLoopSound()
    {	
	    m_LoopAudioSource.Play();
    }

    private void StopLoopSound()
    {
        m_LoopAudioSource.Stop();
    }

	public void OnEnableObj()
	{
		PlayLoopSound();
	}

	public void OnDisableObj()
	{
		StopLoopSound();
	}
}
