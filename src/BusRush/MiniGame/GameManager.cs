/*
 * Runs the minigame scene. A single GameManager keeps the scene's UI panels in m_uis and switches
 * them as GameStateManager reports state changes. Awake registers the instance, initialises
 * language settings if needed, hides every panel and mutes the global music. Start enters MainMenu
 * and, when autoInit is set, starts play shortly after through StartGame. The panel methods rely
 * on a fixed m_uis order: 0 in-game HUD, 1 game over, 2 message window, 3 pause. Leaving goes
 * through an orientation popup and then loads the Home scene.
 */
using System;
using BR;
using Language;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BusRush.MiniGame
{
	public class GameManager : MonoBehaviour
	{
		public static bool autoInit = true;
		[SerializeField]
		CameraAnimator m_cameraAnimator;

		[SerializeField]
		GameObject[] m_uis;

		private static GameManager _instance;
		public static GameManager Instance
		{
			get { return _instance; }
		}

		void Awake()
		{
			// A second GameManager destroys its whole GameObject and returns before subscribing to
			// state changes.
			if (_instance == null)
			{
				_instance = this;
			}
			else
			{
				Destroy(this.gameObject);
				return;
			}

			if (!LanguageSettings.initialized)
			{
				LanguageSettings.InitLanguage();
			}
			GameStateManager.GameStateChanged += GameStateManager_GameStateChanged;
			HideAll();

			if (BR.SoundManager.Instance != null)
			{
				BR.SoundManager.Instance.MuteMusic();
			}
		}

		void OnDestroy()
		{
			GameStateManager.GameStateChanged -= GameStateManager_GameStateChanged;
			if (_instance == this)
			{
				_instance = null;
			}
		}

		void Start()
		{
			GameStateManager.instance.ChangeGameState(GameState.MainMenu);
			if(GameManager.autoInit)
				this.Invoke("StartGame", 0.01f);
		}

		void GameStateManager_GameStateChanged(GameState newState, GameState prevState, System.Action callback = null)
		{
			// The panel is chosen by prevState, the state being left. Leaving InGame shows panel
			// 0, leaving GameOver shows panel 1, and any other transition leaves the panels as
			// they are.
			switch (prevState)
			{
				case GameState.InGame:
					ShowInGame();
					break;
				case GameState.GameOver:
					ShowGameOver();
					break;
			}
		}

		public void ShowInGame()
		{
			for (int i = m_uis.Length - 1; i >= 0; i--)
			{
				m_uis[i].SetActive(i == 0);
			}
		}

		public void ShowGameOver()
		{
			for (int i = m_uis.Length - 1; i >= 0; i--)
			{
				m_uis[i].SetActive(i == 1);
			}
		}

		public void HideAll()
		{
			for (int i = m_uis.Length - 1; i >= 0; i--)
			{
				m_uis[i].SetActive(false);
			}
		}

		public void StartGame()
		{
			m_cameraAnimator.InitGamera();
			GameManager.autoInit = true;
			GameStateManager.instance.ChangeGameState(GameState.InGame);
			SoundManager.instance.PlayInGameMusic();
		}

		public void MainMenu()
		{
			HideAll();
			GUIManager.instance.ShowPopup(ConstGUI.changeOrientation, "device_rotation_target", UnityEngine.DeviceOrientation.Portrait, "change_rotation_complete", new System.Action(() =>
				{
					// Subscribed before LoadScene so the handler sees the Home scene load. The
					// handler removes itself, so it runs once.
					SceneManager.sceneLoaded += SceneManager_sceneLoaded;
					if (BR.SoundManager.Instance.musicEnabled)
					{
						BR.SoundManager.Instance.DesmutarMusic();
					}
					SceneManager.LoadScene("Home");
				}),
				"id_set_text", "guibackmenuorientation_description_lbl");
		}

		void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
		{
			UnityEngine.Time.timeScale = 1;
			GUIManager.instance.ReplaceUI(1);
			UnityEngine.Screen.orientation = UnityEngine.ScreenOrientation.Portrait;
			SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
		}

		public void ShowPause()
		{
			for (int i = m_uis.Length - 1; i >= 0; i--)
			{
				m_uis[i].SetActive(i == 3);
			}
		}

		public void ShowCounterDown(int time)
		{
			m_uis[0].GetComponent<UIIngame>().UpdateCountdown(time);
		}

		public void ReloadScene()
		{
			// LoadScene completes in a later frame, so HideAll still acts on this scene's panels.
			UnityEngine.SceneManagement.SceneManager.LoadScene("MiniGame");
			this.HideAll();
		}

		public void RestartGame()
		{
			ReloadScene();
		}

		public void ShowMessage(string message, System.Action callback, float offset = 0, bool enableCollider = true, string param = null)
		{
			m_uis[2].SetActive(true);
			m_uis[2].GetComponent<UIMessageWindow>().Show(message, callback, offset, enableCollider, param);
		}

		public void HideMessage()
		{
			m_uis[2].GetComponent<UIMessageWindow>().Close();
		}
	}
}
