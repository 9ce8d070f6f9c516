/*
 * Freezes time while enabled and restores the earlier timeScale when disabled; the value -1 marks
 * that nothing is saved.
 */
using UnityEngine;

namespace BusRush.MiniGame
{
	public class TutorialPause : MonoBehaviour
	{
		public float timeScale = -1;

		void OnEnable() {
			// Stored only when nothing is saved, so enabling again cannot overwrite it with 0.
			if(this.timeScale == -1) {
				this.timeScale = Time.timeScale;
			}
			Time.timeScale = 0;
		}

		void OnDisable() {
			Time.timeScale = this.timeScale;
			this.timeScale = -1;
		}

		public void BtnHideOnClick() {
			GameStateManager.instance.ChangeGameState (GameState.InGame);
		}
	}
}
