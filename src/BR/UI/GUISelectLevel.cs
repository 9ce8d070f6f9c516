/*
 * Level detail screen. Start loads the Level for the last selected mission id, fills the title and
 * objective text and, one frame later, sets the star display from maxProgress. Continue either
 * opens the sets popup first, handing it LoadGame as a callback, or calls LoadGame directly.
 * LoadGame switches to mission mode and shows the loading screen, which destroys the level list
 * and this screen before loading the game scene. Cancel and the close button go back to the
 * previous UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BR.UI
{
	public class GUISelectLevel : global::UI.GUIBase
	{
		[SerializeField]
		ProgressController m_progressController;
		
		Level level;
		
		[Header("Setting Texts")]
		[SerializeField]
		Language.Components.StringTMSettings m_titleString;
		[SerializeField]
		Language.Components.StringTMSettings m_descriptionString;
		
		public override void OnCancel()
		{
			base.OnCancel();
			CloseButtonOnClick();
		}
		
		protected override void Start()
		{
			base.Start();
			// Backslashes in the stored id are turned into forward slashes before it is passed to
			// Level.Load.
			level = Level.Load(Configuration.lastSelectedMissionLevelId.Replace("\\", "/"));
			
			StartStars(level);
			StartUI(level);
		}
		
		public void ContinueButtonOnClick()
		{
			SoundManager.Instance.PlayButtonGeneric();

			// When a try set is offered, the game does not start yet.
			bool isTrySetAvailable = Singleton<SetManager>.Instance.IsTrySetAvailable(global::UI.GUIManager.instance.currentGUIId, level.levelNumber);
			
			if ( isTrySetAvailable )
			{
				System.Action _callback = LoadGame;
				global::UI.GUIManager.instance.ShowPopup(ConstGUI.sets, "index", 4);
				// The callback is attached to whatever GUIManager reports as current after
				// ShowPopup, so these two lines must stay in this order.
				global::UI.GUISubGUIBase.PutExtra(global::UI.GUIManager.instance.currentGUI, "callback", _callback);
			}
			else
			{
				LoadGame();
			}
		}
		
		void LoadGame()
		{
			// The mode must be set first because GetGameSceneName reads it when the extras below
			// are built.
			Configuration.currentGameMode = GameMode.Mission;
			global::UI.GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, () => {
				global::UI.GUIManager.instance.DestroyGUI(ConstGUI.levelsMenu);
				global::UI.GUIManager.instance.DestroyGUI(ConstGUI.selectLevel);
			}, new Dictionary<object, object>() { { "gui", ConstGUI.ingameMissions }, { "sceneName", GameManager.Instance.GetGameSceneName(Configuration.currentGameMode)} });
		
			AlbeTix.BxAds.instance.OnEnterIngame();
		}
		
		public void CloseButtonOnClick()
		{
			SoundManager.Instance.PlayButtonGeneric();
			
			global::UI.GUIManager.instance.BackUI(null, false);
		}
		
		void StartStars(Level level)
        {
            StartCoroutine(WaitForActiveStars(level.maxProgress));
        }

        IEnumerator WaitForActiveStars(float progress)
        {
            // Delays the star display by one frame.
            yield return null;

            m_progressController.SetPoints(progress);
        }
		
		void StartUI(Level level)
        {
			m_titleString.SetAttribute(level.levelNumber);
			
			int numStars = -1;
			
			// Same thresholds as the pause screen: below 1 takes the first quantity, below 2 the
			// second, up to and including 3 the third. Above 3, numStars stays -1.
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
			
			m_descriptionString.SetIdString("global_" + level.objectiveDescription, numStars);
        }
	}
}
