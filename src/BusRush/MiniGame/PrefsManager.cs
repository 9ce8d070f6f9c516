/*
 * Keeps the chosen control scheme and the snake tutorial flag in FilePlayerPrefs, through one
 * instance that loads the control on Awake. Sound state is read from the global BR.SoundManager.
 */
using UnityEngine;
using BR;

namespace BusRush.MiniGame
{
	public class PrefsManager : MonoBehaviour
	{
		static PrefsManager _instance;
		public static PrefsManager Instance { get { return _instance; } }

		/// <summary>
		/// The control saved by SetControl, 4 until one is saved; HUDController uses it as an index
		/// into its HUDs array.
		/// </summary>
		private int controlType = 4;

		void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
				controlType = FilePlayerPrefs.GetInt ("control_selected", controlType);
			}
			else 
			{
				// Only this component is removed, not its GameObject.
				Destroy(this);
			}
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		public void SetControl(int value)
		{
			FilePlayerPrefs.SetInt ("control_selected", value);
			this.controlType = value;
		}

		public int GetControl()
		{
			return this.controlType;
		}

		public bool GetSound()
		{
			BR.SoundManager sound = BR.SoundManager.Instance;
			return sound != null ? sound.sfxEnabled : false;
		}

		public bool IsModeTutorial()
		{
			// Any stored value other than 0 counts as completed; a missing key reads as 0, so the
			// tutorial runs.
			return FilePlayerPrefs.GetInt ("minigame_snake_tutorial_completed", 0) == 0;
		}

		public void SetTutorialCompleted()
		{
			FilePlayerPrefs.SetInt ("minigame_snake_tutorial_completed", 1);
			FilePlayerPrefs.Save ();
		}
	}
}
