/*
 * Pause screen for mission mode. On Start it mirrors the sound manager's music and effects flags
 * into two toggles, fills the title and objective text and animates the progress bar when a Level
 * is in the scene, then freezes the game. Resume opens the countdown screen, passing a timeScale
 * of 0 and a time of 1, and broadcasts GameResumed. Restart and Home both broadcast GameAborted.
 * Inside the ads service's OnLose callback they show the in-game loading screen, which destroys
 * this pause screen and the mission HUD before opening the game scene or Home.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BR.UI;

namespace BR.UI
{
	public class GUIPauseMissions : global::UI.GUIBase
	{
		[SerializeField]
		UnityEngine.UI.Toggle m_sfx;
		
		[SerializeField]
		UnityEngine.UI.Toggle m_music;
		
		[SerializeField]
		SliderController m_levelProgress;

		bool m_pressBtnRestart;

		Level level;

		[Header("Setting Texts")]
		[SerializeField]
		Language.Components.StringTMSettings m_titleString;
		[SerializeField]
		Language.Components.StringTMSettings m_descriptionString;
		
				
		protected override void Start()
		{
			base.Start();
			
			// When no SoundManager exists, each toggle keeps its inspector value.
			m_sfx.isOn = SoundManager.Instance != null ? SoundManager.Instance.sfxEnabled : m_sfx.isOn;
			m_music.isOn = SoundManager.Instance != null ? SoundManager.Instance.musicEnabled : m_music.isOn;
			
			level = FindObjectOfType<Level>();
			if (level != null)
			{
				StartUI(level);
				UpdateLevelProgressBar(level);
			}
			
			// Sets timeScale to 0 after the UI is filled; nothing in this class sets it back.
			Time.timeScale = 0f;
		}

		void UpdateLevelProgressBar(Level level)
        {
            StartCoroutine(WaitForActiveStars(level));
        }

        /// <summary>
        /// yield return null waits one rendered frame, so it still resumes while timeScale is 0.
        /// level.progress is read after that frame, not when the coroutine starts.
        /// </summary>
        IEnumerator WaitForActiveStars(Level level)
        {
            yield return null;

            m_levelProgress.LerpValueAnimated(level.progress);
        }
		
		public void Resume()
		{
			SoundManager.Instance.PlayButtonGeneric();

			// Hands over to the countdown screen instead of restoring timeScale here.
			global::UI.GUIManager.instance.ChangeUI(ConstGUI.counterDown, "timeScale", 0.0f, "time", 1.0f);
			
			AlbeTix.BxAds.instance.OnEnterIngame();

			Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameResumed);
		}

		public void Restart()
		{
			SoundManager.Instance.PlayButtonGeneric();
			
			Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameAborted);
			m_pressBtnRestart = true;
			// The loading screen opens only when the ads service invokes this callback. The "gui"
			// and "sceneName" extras choose the screen and scene to load next: the mission HUD and
			// the game scene for the current game mode.
			AlbeTix.BxAds.instance.OnLose(() => {
				global::UI.GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () => {
					global::UI.GUIManager.instance.DestroyGUI(ConstGUI.pauseMissions);
					global::UI.GUIManager.instance.DestroyGUI(ConstGUI.ingameMissions);
				}, new Dictionary<object, object>() { { "gui", ConstGUI.ingameMissions }, { "sceneName", GameManager.Instance.GetGameSceneName(Configuration.currentGameMode)} });
			});
			AlbeTix.BxAds.instance.OnEnterIngame();
		}
				
		public void Home()
		{
			// Level data is saved before any sound, broadcast or scene change.
			level.SaveData();
			
			SoundManager.Instance.PlayButtonGeneric();

			Messenger.Broadcast((uint)BusEvent.GameStateEvents.GameAborted);
			AlbeTix.BxAds.instance.OnLose(() => {
				global::UI.GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () => {
					global::UI.GUIManager.instance.DestroyGUI(ConstGUI.pauseMissions);
					global::UI.GUIManager.instance.DestroyGUI(ConstGUI.ingameMissions);
				}, new Dictionary<object, object>() { { "gui", ConstGUI.levelsMenu }, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
			});
		}
		
		public void OnToggleMusic(bool value)
		{
			SoundManager.Instance.PlayButtonGeneric();
			
			if (SoundManager.Instance != null) SoundManager.Instance.musicEnabled = value;
		}
		
		public void OnToggleSFX(bool value)
		{
			SoundManager.Instance.PlayButtonGeneric();
			
			if (SoundManager.Instance != null) SoundManager.Instance.sfxEnabled = value;
		}
				
		/// <summary>
		/// The back or cancel input acts exactly like the Resume button.
		/// </summary>
		public override void OnCancel()
		{
			Resume();
		}
						
		public override void OpenGUI()
		{
			base.OpenGUI();
			
			// Opening the pause screen tells the ads service that gameplay was left and switches
			// to menu music. Resume and Restart call OnEnterIngame.
			AlbeTix.BxAds.instance.OnExitIngame();
			SoundManager.Instance.PlayMainMenu();
		}
		
		public override void CloseGUI()
		{
			base.CloseGUI();
		}
		
		void StartUI(Level level)
        {
			m_titleString.SetAttribute(level.levelNumber);
			
			// Stays -1 when maxProgress is above 3, because no branch matches. Example:
			// maxProgress 1.5 fails "< 1", passes "< 2" and takes secondStarQuantity. Exactly 3
			// still takes thirdStarQuantity.
			int numStars = -1;
			
			if (level.maxProgress < 1f)
            {
                numStars = level.firstStarQuantity;
            }
            else if (level.maxProgress < 2f)
            {
                numStars = level.secondStarQuantity;
            }
            else if (level.maxProgress <= 3f)
            {
                numStars = level.thirdStarQuantity;
            }
			
			// The localisation id is "guipausemissions_" plus the objective description, with
			// numStars as its argument.
			m_descriptionString.SetIdString("guipausemissions_" + level.objectiveDescription, numStars);
        }
	}
}
