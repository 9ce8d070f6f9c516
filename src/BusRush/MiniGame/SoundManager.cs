/*
 * Plays minigame music and sound effects through two AudioSources, reached through a lazily found
 * singleton. The sfx and music flags mirror the global BR.SoundManager: Awake copies its settings
 * in, the setters write changes back, and turning music off stops the music source. Music plays
 * only while enabled, using a random clip from the in-game or menu set. Effects go through
 * PlayRandomClip, which, like PlayUI, is gated by PrefsManager.GetSound, the global manager's sfx
 * flag rather than this class's own.
 */
using UnityEngine;
using BR;

namespace BusRush.MiniGame
{
	public class SoundManager : MonoBehaviour
	{
		#region  singleton
		static SoundManager _instance = null;

		public static SoundManager instance
		{
			get
			{
				if (_instance == null)
				{
					// Searched only while the cached reference is null; OnDestroy clears it so a
					// later instance is found.
					_instance = FindObjectOfType<SoundManager>();
				}
				return _instance;
			}
		}
		#endregion

		#region enabled
		// Som dos efeitos sonoros
		private bool _sfxEnabled;

		public bool sfxEnabled
		{
			get
			{
				return _sfxEnabled;
			}
			set
			{
				if (BR.SoundManager.Instance != null)
				{
					BR.SoundManager.Instance.sfxEnabled = value;
				}
				_sfxEnabled = value;
			}
		}
		// Som da musica
		private bool _musicEnabled;

		public bool musicEnabled
		{
			get
			{
				return _musicEnabled;
			}
			set
			{
				if (BR.SoundManager.Instance != null)
				{
					BR.SoundManager.Instance.musicEnabled = value;
				}
				if (!value)
				{
					StopMusic();
				}

				_musicEnabled = value;
			}
		}

		#endregion
		#region audios
		[SerializeField]
		private AudioClip[] _inGameMusic;

		[SerializeField]
		private AudioClip[] _menuMusic;

		[SerializeField]
		private AudioClip[] _fallingClips;

		[SerializeField]
		private AudioClip[] _spawningClips;

		[SerializeField]
		private AudioClip[] _hitClips;

		[SerializeField]
		private AudioClip[] _bombClips;

		[SerializeField]
		private AudioClip[] _lightningClips;

		[SerializeField]
		private AudioClip[] _iceClips;

		[SerializeField]
		private AudioClip[] _turningClips;

		[SerializeField]
		private AudioClip[] _UISounds;
		#endregion

		#region sources
		[SerializeField]
		private AudioSource musicSource;

		[SerializeField]
		private AudioSource sfxSource;
		#endregion
		#region  main
		void Awake()
		{
			// Without a global manager both flags keep their default false, so PlayMusic never
			// starts the music.
			if (BR.SoundManager.Instance != null)
			{
				this.sfxEnabled = BR.SoundManager.Instance.sfxEnabled;
			}

			if (BR.SoundManager.Instance != null)
			{
				this.musicEnabled = BR.SoundManager.Instance.musicEnabled;
			}
		}

		void Start()
		{
			if (BR.SoundManager.Instance != null)
			{
				BR.SoundManager.Instance.StopMainMenu();
			}
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}
		#endregion
		#region music
		public void PlayMusic()
		{
			if (!musicSource.isPlaying && this.musicEnabled)
			{
				musicSource.Play();
			}
		}

		public void StopMusic()
		{
			if (musicSource.isPlaying)
			{
				musicSource.Stop();
			}
		}

		public void PlayInGameMusic()
		{
			if (_inGameMusic.Length > 0)
			{
				musicSource.clip = _inGameMusic[Random.Range(0, _inGameMusic.Length)];
				PlayMusic();
			}
		}

		public void PlayMenuMusic()
		{
			// The global manager's main-menu music is stopped first, even when _menuMusic is
			// empty.
			if (BR.SoundManager.Instance != null)
			{
				BR.SoundManager.Instance.StopMainMenu();
			}

			if (_menuMusic.Length > 0)
			{
				musicSource.clip = _menuMusic[Random.Range(0, _menuMusic.Length)];
				PlayMusic();
			}
		}
		#endregion

		#region SFX
		/// <summary>
		/// A max below 0 means the whole array. Range's integer upper bound is exclusive, so
		/// PlayLightning's (0, 2) picks clip 0 or 1 only.
		/// </summary>
		private void PlayRandomClip(AudioClip[] _availableClips, int start = 0, int max = -1)
		{
			if (_availableClips.Length > 0 && PrefsManager.Instance.GetSound())
			{
				sfxSource.PlayOneShot(_availableClips[Random.Range(start, max < 0 ? _availableClips.Length : max)]);
			}
		}

		public void PlayHit()
		{
			this.PlayRandomClip(_hitClips);
		}

		public void PlayFall()
		{
			this.PlayRandomClip(_fallingClips);
		}

		public void PlaySpawning()
		{
			this.PlayRandomClip(_spawningClips);
		}

		public void PlayExplosion() 
		{
			this.PlayRandomClip(_bombClips);
		}

		public void PlayLightning()
		{
			this.PlayRandomClip(_lightningClips, 0, 2);
		}

		public void PlayIce() 
		{ 
			this.PlayRandomClip(_iceClips);
		}

		public void PlayTurning()
		{
			this.PlayRandomClip(_turningClips);
		}

		public void PlayUI(int index)
		{
			if (PrefsManager.Instance.GetSound() && _UISounds.Length > 0)
			{
				// timeScale is forced to 1 for the PlayOneShot call and then restored, so a paused
				// game at timeScale 0 stays paused afterwards. index must be below
				// _UISounds.Length; only emptiness is checked.
				float timeScale = Time.timeScale;
				Time.timeScale = 1.0f;
				sfxSource.PlayOneShot(_UISounds[index]);
				Time.timeScale = timeScale;
			}
		}

		public void PlayUI(int index, float volume)
		{
			if (PrefsManager.Instance.GetSound() && _UISounds.Length > 0)
			{
				float timeScale = Time.timeScale;
				Time.timeScale = 1.0f;
				sfxSource.PlayOneShot(_UISounds[index], volume);
				Time.timeScale = timeScale;
			}
		}
		#endregion
	}
}
