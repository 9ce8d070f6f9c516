/*
 * Manages the in-game HUD. On enable it shows only the control-scheme HUD matching PrefsManager's
 * saved index. It pauses the game from the pause button or the Cancel input while in game and
 * outside the tutorial.
 */
using UnityEngine;

namespace BusRush.MiniGame.UI
{
	public class HUDController : MonoBehaviour
	{
		[SerializeField]
		private GameObject buttonPause;

		private bool _backEnabled;

		private bool _pauseEnabled = true;
		public bool pauseEnabled
		{
			get 
			{
				return this._pauseEnabled;
			}
			set
			{
				this._pauseEnabled = value;
				if (!value)
				{
					this.buttonPause.SetActive(false);
				}
				else
				{
					this.buttonPause.SetActive(true);
				}
			}
		}

		[SerializeField]
		private GameObject[] HUDs;

		private Game _game;

		private Game game
		{
			get
			{
				if (this._game == null)
				{
					this._game = FindObjectOfType<Game>();
				}
				return this._game;
			}
		}
		void OnEnable() {
			int indexControl = PrefsManager.Instance.GetControl ();
			// Only the HUD at the saved index is activated; with the default 4 and fewer than five
			// entries, every HUD is hidden.
			for (int i = 0; i < this.HUDs.Length; i++)
			{
				GameObject h = this.HUDs [i];
				if (h != null)
				{
					h.SetActive (i == indexControl);
				}
			}
		}

		public void BtnPauseOnClick()
		{
			if (this.pauseEnabled && !this.game.tutorialMode)
			{
				// The click sound plays even when the state is not InGame and no pause follows.
				SoundManager.instance.PlayUI (2);

				if (GameStateManager.instance.state == GameState.InGame)
				{
					GameStateManager.instance.ChangeGameState(GameState.Paused);
				}
			}
		}

		void Update()
		{
			if (Input.GetButtonDown ("Cancel") && GameStateManager.instance.state == GameState.InGame && !this.game.tutorialMode) 
			{
				GameStateManager.instance.ChangeGameState(GameState.Paused);
			}
		}
	}
}
