/*
 * Pause panel for the mini-game: its toggles start from the current SoundManager flags and write
 * changes back. Menu music is requested when the panel is enabled and again after a music toggle
 * so the new setting applies. Click sounds go through BR.SoundManager.Instance, separately from
 * the settings singleton.
 */
using BusRush;
using UnityEngine;
using UnityEngine.UI;
using BR;
using Language.Components;

namespace BusRush.MiniGame
{
	public class UIPause : MonoBehaviour
	{
		[SerializeField] private Toggle m_sfx = default;
		[SerializeField] private Toggle m_music = default;

		private void Start()
		{
			if (SoundManager.instance != null)
			{
				// Assigning isOn may fire the toggles' change events and with them the handlers
				// below.
				this.m_sfx.isOn = SoundManager.instance.sfxEnabled;
				this.m_music.isOn = SoundManager.instance.musicEnabled;
			}
		}

		void OnEnable()
		{
			if (gameObject.activeInHierarchy && SoundManager.instance)
			{
				SoundManager.instance.PlayMenuMusic();
			}
		}

		public void OnToggleMusic(bool value)
		{
			PlaySfxButtonGeneric();

			if (SoundManager.instance != null)
			{
				SoundManager.instance.musicEnabled = value;
				SoundManager.instance.PlayMenuMusic();
			}
		}

		public void OnToggleSFX(bool value)
		{
			PlaySfxButtonGeneric();

			if (SoundManager.instance != null)
			{
				SoundManager.instance.sfxEnabled = value;
			}
		}

		public void PlaySfxButtonGeneric()
		{
			if (BR.SoundManager.Instance != null)
			{
				BR.SoundManager.Instance.PlayButtonGeneric();
			}
		}
	}
}
