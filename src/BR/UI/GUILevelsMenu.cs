/*
 * Drives the level-select map. It reads the saved "GUILevelUnlock" value to find the current
 * level, places an animated indicator over that level and centers the scroll list on it. The saved
 * value holds a level id, an empty string before the first visit, or "levelsCompletes;" plus a
 * sibling index once no later entry exists. When a level is finished, SetButtonLevelFinished saves
 * the new state at once and queues an animation. That animation waits for this screen to regain
 * focus and any in-game loading to end, then shows at most one pop-up before playing. The
 * m_animatedGUI flag, cleared in Focus, is the gate these coroutines poll.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UI;
using AlbeTix;

using System.Collections;

namespace BR.UI
{
	public class GUILevelsMenu : GUIBase
	{
		[SerializeField] private ScrollMoveToItem m_scrollMoveToItem;
		[SerializeField] private CurrentLevelIndicator m_currentLevelIndicator;
		/// <summary>
		/// Children are the map entries in order, level buttons and bus-station buttons mixed. A
		/// child's sibling index is used both to scroll and to find the entry that follows a
		/// finished one.
		/// </summary>
		[SerializeField] private Transform m_contentButtons;

		/// <summary>
		/// Starts true, so queued animations wait until Focus first runs. It is set true again
		/// before a forced click that opens another screen, and the coroutine then polls until
		/// Focus clears it.
		/// </summary>
		private bool m_animatedGUI = true;
		/// <summary>
		/// Indicator instance created under m_contentButtons in Awake; the Indicator region moves,
		/// hides and animates it.
		/// </summary>
		private Animation m_animIndicatorInstance;

		protected override void Awake()
		{
			base.Awake();

			// Must run before any positioning, since every indicator method uses this instance.
			m_animIndicatorInstance = m_currentLevelIndicator.GetInstanceCurrentIndicator(m_contentButtons);

			// If every level was finished earlier, a level added since then may now be locked. The
			// loop runs from the last child down and overwrites as it goes, so it ends holding the
			// locked level with the lowest index. That level is unlocked and saved as current. For
			// example, with locked levels at 7 and 9, it picks 9 first, then replaces it with 7.
			string unlockedID = FilePlayerPrefs.GetString("GUILevelUnlock", string.Empty);
			if (unlockedID.Contains("levelsCompletes;"))
			{
				int busStationIndex = int.Parse(unlockedID.Split(';')[1]);
				ButtonLevelSL buttonLevel = null;
				for (int i = m_contentButtons.childCount - 1; i >= 0; i--)
				{
					Transform child = m_contentButtons.GetChild(i);
					ButtonLevelSL button = child.GetComponent<ButtonLevelSL>();
					if (button != null && !button.level.unlocked)
					{
						buttonLevel = button;
					}
				}

				if (buttonLevel != null)
				{
					buttonLevel.level.Unlock();
					unlockedID = buttonLevel.level.levelId;
					FilePlayerPrefs.SetString("GUILevelUnlock", unlockedID);
				}
			}

			// Empty means a first visit. The first child becomes current and its id is saved right
			// away, so a later Awake takes the else branch. Input stays off until the tour has
			// played and the level has been clicked for the player.
			if (unlockedID.Equals(string.Empty))
			{
				inputActive = false;
				
				Transform currentLevel = m_contentButtons.GetChild(0);
				PositionIndicatorOnLevelUnlock(currentLevel);
				ButtonLevelSL button = currentLevel.GetComponent<ButtonLevelSL>();
				
				FilePlayerPrefs.SetString("GUILevelUnlock", button.level.levelId);

				button.LevelUnlockUpdateGraphicButton();
				
				StartCoroutine(FirstEntryCoroutine(() =>
				{
					inputActive = true;
					
					// Unlocking and the forced click happen only after the tour and the indicator
					// animation have ended.
					button.Unlock();
					button.OnForceClick();
				}));
			}
			else
			{
				// This is null when the saved value is still the completion marker or matches no
				// button; PositionIndicatorOnLevelUnlock then hides the indicator.
				ButtonLevelSL buttonLevel = GetCurrentLevelUnlock();

				if (buttonLevel != null)
				{
					if (!buttonLevel.level.unlocked)
						buttonLevel.level.Unlock();

					// Para caso player jogue somente até o primeiro level de um bus desbloqueado e o jogo seja fechado e aberto
					// algumas vezes,o jogo fica travado até desbloquear o PatternTown, de maneira de resolver esse edgecase
					// foi colocado o for abaixo, que checa se os Buses anteriores ao level atual, caso estejam travados desbloqueia o mesmo.
					for (int i = buttonLevel.GetSiblingIndex() - 1; i >= 0; i--)
					{
						var components = m_contentButtons.GetChild(i).GetComponent<ButtonBusStationSL>();
						if (components != null && !components.isUnlocked)
						{
							components.Unlock();
							components.Activate();
							components.Init();
						}
					}
				}

				PositionIndicatorOnLevelUnlock();
			}
		}

		/// <summary>
		/// Hides the indicator while the map tour plays. The tour runs when remote config
		/// "level_animate_list" is 1, the default; otherwise there is a 0.5 s pause. It then shows
		/// the indicator, plays its activation animation, waits another 0.5 s and calls callback.
		/// </summary>
		private IEnumerator FirstEntryCoroutine(System.Action callback)
		{
			m_animIndicatorInstance.gameObject.SetActive(false);

			////Nova animação do level map
            if (BxRemoteConfig.instance.GetIntProperty("level_animate_list", 1) == 1)
            {
                yield return m_scrollMoveToItem.PlayTourLevels();
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
            }


			m_animIndicatorInstance.gameObject.SetActive(true);

			yield return PlayAnimActiveIndicator();
			
			yield return new WaitForSeconds(0.5f);

			callback();
		}

		protected override void Start()
		{
			base.Start();
			SoundManager.Instance.PlayMainMenu();

			// With no current level (the completion marker or an unknown id), the list is centered
			// on the last child, the end of the map.
			Transform currentLevelUnlock = GetTransformCurrentLevelUnlock();
			if (currentLevelUnlock != null)
			{
				m_scrollMoveToItem.CenterInChild(currentLevelUnlock.GetSiblingIndex());
			}
			else
			{
				m_scrollMoveToItem.CenterInChild(m_contentButtons.childCount - 1);
			}
		}

		/// <summary>
		/// Progress is saved before anything animates, so it is kept even if the screen closes
		/// mid-sequence. The entry after buttonFinished decides the case. A level becomes current.
		/// A bus station followed by a level is unlocked now, and both are animated. A bus station
		/// that is the last child stores the completion marker with the station's index. No entry
		/// at all stores the marker with the finished button's index.
		/// </summary>
		public void SetButtonLevelFinished(ButtonLevelSL buttonFinished)
		{
			IButtonSelectLevel nextButton = null;

			// The last child has no next entry, so nextButton stays null and the final branch
			// runs.
			if (buttonFinished.transform.GetSiblingIndex() + 1 != m_contentButtons.childCount)
				nextButton = m_contentButtons.GetChild(buttonFinished.transform.GetSiblingIndex() + 1).GetComponent<IButtonSelectLevel>();

			// Level finalizado -> Level Disponível
			if (nextButton is ButtonLevelSL)
			{
				ButtonLevelSL nextButtonLevel = (ButtonLevelSL)nextButton;

				FilePlayerPrefs.SetString("GUILevelUnlock", nextButtonLevel.level.levelId);

				PushAnimateSequence(() =>
				{
					StartCoroutine(AnimateSequence(buttonFinished, null, nextButtonLevel));
				});
			}
			// Level finalizado -> Bus Disponivel
			else if (nextButton is ButtonBusStationSL)
			{
				ButtonBusStationSL nextButtonBusStation = (ButtonBusStationSL)nextButton;
				int index = nextButtonBusStation.transform.GetSiblingIndex() + 1;
				ButtonLevelSL nextButtonLevel = null;

				// Reads the entry after the station; when the station is the last child nothing is
				// read and nextButtonLevel stays null.
				if (index < m_contentButtons.childCount)
				{
					nextButtonLevel = m_contentButtons.GetChild(index).GetComponent<ButtonLevelSL>();
					FilePlayerPrefs.SetString("GUILevelUnlock", nextButtonLevel.level.levelId);
				}

				if (nextButtonBusStation != null && nextButtonLevel == null)
				{
					PushAnimateSequence(() =>
					{
						StartCoroutine(AnimateSequence(buttonFinished, nextButtonBusStation));
					});

					FilePlayerPrefs.SetString("GUILevelUnlock", "levelsCompletes;" + nextButtonBusStation.transform.GetSiblingIndex());
				}
				else
				{
					nextButtonBusStation.Unlock();

					PushAnimateSequence(() =>
					{
						StartCoroutine(AnimateSequence(buttonFinished, nextButtonBusStation, nextButtonLevel));
					});
				}
			}
			// Todos os levels liberados
			else
			{
				FilePlayerPrefs.SetString("GUILevelUnlock", "levelsCompletes;"+ buttonFinished.transform.GetSiblingIndex());
				
				PushAnimateSequence(() =>
				{
					StartCoroutine(AnimateSequence(buttonFinished, null, nextButton));
				});
			}
		}

		private void PushAnimateSequence(System.Action callback = null)
		{
			StartCoroutine(PushPopUps(callback));
		}

		/// <summary>
		/// Waits until this screen has focus and no in-game loading screen exists. It then shows at
		/// most one pop-up, in this priority: daily gift, push, Facebook. The callback is handed to
		/// that pop-up so the level animation runs after it. With no pop-up available, the callback
		/// runs at once.
		/// </summary>
		private IEnumerator PushPopUps(System.Action callback)
		{
			while (m_animatedGUI || GUILoadingIngame.m_LoadingActive) yield return null;
			
			if (GUIDailyGift.isDailyGiftAvailable())
			{
				GUIManager.instance.ShowPopup(ConstGUI.dailyGift, "callback", callback);
			}
			else if (PushManager.Instance.IsTimeToPush())
			{
				if (callback != null)
				{
					PushManager.Instance.ShowPush(() =>
		            {
		                callback();
		            });
				}
				else
				{
					PushManager.Instance.ShowPush();
				}
			}
			else if (BR.Facebook.BusFacebookManager.IsFacebookPopUpAvailable(6))
			{
				GUIManager.instance.ShowPopup(ConstGUI.facebook, "index", 0);
				// The Facebook pop-up gets the callback as an extra on the screen that ShowPopup
				// has just made current.
				GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "callback", callback);
			}
			else
			{
				callback();
			}
		}

		/// <summary>
		/// State is unlocked first; the steps below only animate it. The indicator fades out, the
		/// finished button plays its completion, and the list scrolls to the station or the next
		/// level. For a station, it is force-clicked and the coroutine pauses until Focus runs
		/// again. It pauses once more for a set-part prize, but only when the ticket is claimed and
		/// a prize exists.
		/// </summary>
		private IEnumerator AnimateSequence(IButtonSelectLevel buttonLevelFinished, IButtonSelectLevel buttonBusStation, IButtonSelectLevel buttonLevelUnlock)
		{
			while (m_animatedGUI || GUILoadingIngame.m_LoadingActive) yield return null;
			
			// Input is re-enabled only when there is no level to unlock; otherwise the forced
			// click on the unlocked level leaves this screen.
			inputActive = false;
			if (buttonLevelUnlock != null)
			{
				buttonLevelUnlock.Unlock();
			}

			if (buttonBusStation != null)
			{
				buttonBusStation.Unlock();
			}

			yield return PlayAnimDisableIndicator();
			yield return buttonLevelFinished.AnimateComplete();

			if (buttonLevelUnlock != null)
			{
				if (buttonBusStation != null)
				{
					ButtonBusStationSL busStationButton = (ButtonBusStationSL)buttonBusStation;

					yield return m_scrollMoveToItem.LerpToIndex(buttonLevelFinished.GetSiblingIndex(), busStationButton.GetSiblingIndex());
					yield return busStationButton.AnimateUnlock();

					// Set before the click, so the loop below ends only when Focus runs again
					// after the opened screen closes.
					m_animatedGUI = true;
					// Stops the station click from showing the set-part prize itself; the prize is
					// shown below, and only after the ticket check.
					busStationButton.isAutomaticShowSetPartPrize = false;
					busStationButton.OnForceClick();

					while (m_animatedGUI)
						yield return null;
					
					if (busStationButton.IsTicketClaimed() && busStationButton.ConstainSetPartPrize())
					{
						m_animatedGUI = true;
						busStationButton.ShowSetPartPrize();

						while (m_animatedGUI)
							yield return null;
					}
					
					inputActive = false;

					if (buttonLevelUnlock != null)
					{
						yield return m_scrollMoveToItem.LerpToIndex(busStationButton.GetSiblingIndex(), buttonLevelUnlock.GetSiblingIndex());
						yield return buttonLevelUnlock.AnimateUnlock();
					}
				}
				// Animate só pro proximo level
				else if (buttonLevelUnlock != null)
				{
					yield return m_scrollMoveToItem.LerpToIndex(buttonLevelFinished.GetSiblingIndex(), buttonLevelUnlock.GetSiblingIndex());
					yield return buttonLevelUnlock.AnimateUnlock();
				}

				// Exibindo animação de entrada no proximo level
				if (buttonLevelUnlock != null)
				{
					// Places the indicator using the saved id, which SetButtonLevelFinished
					// already set to this level; the forced click then enters it.
					PositionIndicatorOnLevelUnlock();
					yield return PlayAnimActiveIndicator();

					buttonLevelUnlock.OnForceClick();
				}
			}
			else
			{
				inputActive = true;
			}
		}

		/// <summary>
		/// Used when the entry after the finished level is a bus station at the end of the map. It
		/// plays the same opening steps, opens the station and waits for Focus to clear
		/// m_animatedGUI. Unlike the three-argument version, it polls only that flag and not the
		/// loading screen.
		/// </summary>
		private IEnumerator AnimateSequence(IButtonSelectLevel buttonLevelFinished, IButtonSelectLevel buttonBusStation)
		{
			while (m_animatedGUI) yield return null;

			inputActive = false;
			buttonBusStation.Unlock();

			yield return PlayAnimDisableIndicator();
			yield return buttonLevelFinished.AnimateComplete();

			yield return m_scrollMoveToItem.LerpToIndex(buttonLevelFinished.GetSiblingIndex(), buttonBusStation.GetSiblingIndex());
			yield return buttonBusStation.AnimateUnlock();

			m_animatedGUI = true;
			buttonBusStation.OnForceClick();

			while (m_animatedGUI) yield return null;
		}

		#region Indicator

		/// <summary>
		/// Maps the saved value to a button. Empty gives the first child. The completion marker
		/// gives null. Otherwise it returns the first level button whose level id matches, or null.
		/// </summary>
		private ButtonLevelSL GetCurrentLevelUnlock()
		{
			string levelUnlockId = FilePlayerPrefs.GetString("GUILevelUnlock", string.Empty);

			//Se for string vazia retorna o primeiro level
			if (levelUnlockId.Equals(string.Empty))
				return m_contentButtons.GetChild(0).GetComponent<ButtonLevelSL>();
			
			if(levelUnlockId.Contains("levelsCompletes"))
				return null;
			
			foreach (Transform child in m_contentButtons)
			{
				ButtonLevelSL button = child.GetComponent<ButtonLevelSL>();
				if (button != null && button.level.levelId == levelUnlockId)
				{
					return button;
				}
			}
			
			return null;
		}

		

		private Transform GetTransformCurrentLevelUnlock()
		{
			ButtonLevelSL buttonLevel = GetCurrentLevelUnlock();
			return buttonLevel != null ? buttonLevel.transform : null;
		}

		private void PositionIndicatorOnLevelUnlock()
		{
			PositionIndicatorOnLevelUnlock(GetTransformCurrentLevelUnlock());
		}

		/// <summary>
		/// Posiciona o indicador de level na posição do level especificado
		/// </summary>
		/// <param name="currentLevel"></param>
		private void PositionIndicatorOnLevelUnlock(Transform currentLevel)
		{
			//Se não existir currentLevel esconde o indicator
			if (currentLevel == null)
			{
				m_animIndicatorInstance.gameObject.SetActive(false);
			}
			else
			{
				// Moves the indicator in world space onto the level, then returns it to the idle
				// clip.
				m_animIndicatorInstance.transform.position = currentLevel.transform.position;
				PlayAnimIdleIndicator();
			}
		}

		private void PlayAnimIdleIndicator()
		{
			m_animIndicatorInstance.CrossFade("AnimIdleLevelIndicator");
		}

		private Coroutine PlayAnimActiveIndicator()
		{
			return PlayAnimActiveIndicator(null);
		}

		/// <summary>
		/// Plays the activation clip once and cross-fades to idle when it ends, then runs callback.
		/// The returned Coroutine lets callers yield until this is done.
		/// </summary>
		private Coroutine PlayAnimActiveIndicator(System.Action callback)
		{
			return StartCoroutine(m_animIndicatorInstance.Play("AnimActiveLevelIndicator", false, () =>
			{
				PlayAnimIdleIndicator();

				if (callback != null)
					callback();
			}));
		}

        private Coroutine PlayAnimDisableIndicator()
        {
			return StartCoroutine(m_animIndicatorInstance.Play("AnimDisableLevelIndicator", false));
        }

        #endregion

		/// <summary>
		/// Clearing m_animatedGUI is what releases the coroutines waiting in PushPopUps and
		/// AnimateSequence.
		/// </summary>
		public override void Focus()
		{
			base.Focus();
			m_animatedGUI = false;
		}
		public override void OnCancel()
		{
			SoundManager.Instance.PlayButtonGeneric();
			GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true);
			// The "Home" scene is loaded only when leaving from the "Missions" scene. This happens
			// after the main menu replaces this screen and before the gradient continues.
			GUIManager.instance.ReplaceUI(ConstGUI.mainMenu, () =>
			{
				if (SceneManager.GetActiveScene().name == "Missions")
				{
					SceneManager.LoadScene("Home");
				}
				GUIGradient.ContinueGradient();
			});
		}
		public override void OpenGUI()
		{
			base.OpenGUI();
		}
	}
}
