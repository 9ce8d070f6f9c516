/*
 * Runs the multiplayer game-over screen. Start counts the finished match, hides the prize panels,
 * clears name labels and flags, starts a coroutine that fills them as players reach GameOver, and
 * spawns the podium far above the origin. Opening the GUI awards the local player's prize by
 * finishing position and picks which prize animation plays, and closing it destroys the podium.
 * Exit and Play both close the session and leave for the Home scene through the ad call's OnLose
 * callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using BR.Multiplayer;
using UnityEngine.UI;
using Bus.DAO;
using System.Collections;
using UI;

namespace BR.UI.Multiplayer
{
	public class GUIMultiplayerGameOver : GUIBase
	{
		[SerializeField]
		FlagDataBase m_flagDataBase;

		[SerializeField]
		GameObject m_podiumPrefab;

		[SerializeField]
		RandomPickupsGameOver m_randomPickupsGameOver;

		[SerializeField]
		Text[] m_playerNames;
		
		[SerializeField]
		Image[] m_flagIcon;

		[SerializeField]
		Animation m_animationShowAll;

		[SerializeField]
		Animation m_animationShowCoinsPrize;

		[SerializeField]
		Text m_coinsQuantityText;

		[SerializeField]
		Animation m_animationShowPickupBoxPrize;

		[SerializeField]
		Text m_pickupsBoxQuantityText;


		GameObject m_podiumInstance;


		protected override void Awake ()
		{
			base.Awake ();
			AddListener ();
		}

		protected override void Start ()
		{
			base.Start ();
			// Incremented once for each game-over screen that starts.
			Configuration.multiplayerEndCount++;

			m_animationShowPickupBoxPrize.gameObject.SetActive (false);
			m_animationShowCoinsPrize.gameObject.SetActive (false);
			
			var gameRules = MultiplayerGameRules.current;
			var playerInfos = MultiplayerSessionManager.currentSession.playerList;

			foreach (Text playerName in m_playerNames) {
				playerName.text = string.Empty;
			}
			foreach (Image flag in m_flagIcon) {
				flag.gameObject.SetActive (false);
			}
			StartCoroutine (WaitForOtherCharacters());

			m_podiumInstance = Instantiate (m_podiumPrefab, Vector3.up * 1000, Quaternion.identity);
		}

		IEnumerator WaitForOtherCharacters()
		{
			var allPlayerInfo = new List<NetworkPlayerInfo> (MultiplayerSessionManager.currentSession.playerList);
			var playersToInitialize = allPlayerInfo.Count;
			do
			{
				// Backwards so RemoveAt does not skip entries. Each frame it places players who
				// have just reached GameOver, until all are shown.
				for (var i = allPlayerInfo.Count - 1; i >= 0; i--)
				{
					// if a player is ready, remove it
					if (allPlayerInfo [i].status == NetworkPlayerStatus.GameOver) {
						m_playerNames [allPlayerInfo [i].playerPosition].text = allPlayerInfo [i].playerName;
						Image flag = m_flagIcon [allPlayerInfo [i].playerPosition];
						flag.gameObject.SetActive (true);
						flag.sprite = m_flagDataBase.GetFlagSprite (allPlayerInfo [i].country);
						allPlayerInfo.RemoveAt (i);
						playersToInitialize--;				
					}
				}
				yield return null;
			}while (playersToInitialize > 0);
		}


		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			RemoveListener ();
		}

		void AddListener ()
		{
		}

		void RemoveListener ()
		{
		}

		public void InitGivePrizes()
		{
			var gameRules = MultiplayerGameRules.current;
			// The prize table is indexed by the local client's zero-based position.
			var networkPlayerInfo = MultiplayerSessionManager.currentSession.GetPlayerInfo (gameRules.network.localClientId);
			int position = networkPlayerInfo.playerPosition;
			RandomPickupsGameOver.Prize prize = m_randomPickupsGameOver.GetPrize(position);
			GivePrizes(prize);
			// A prize with only boxes shows the box panel and one with only coins shows the coin
			// panel. Both, or neither, shows both panels with the combined animation.
			if(prize.coinsQuantity == 0 && prize.pickupsBoxQuantity != 0)
			{
				m_animationShowPickupBoxPrize.gameObject.SetActive (true);
				m_animationShowPickupBoxPrize.Play ();
			}
			else if(prize.coinsQuantity != 0 && prize.pickupsBoxQuantity == 0)
			{
				m_animationShowCoinsPrize.gameObject.SetActive (true);
				m_animationShowCoinsPrize.Play ();
			}
			else
			{
				m_animationShowPickupBoxPrize.gameObject.SetActive (true);
				m_animationShowCoinsPrize.gameObject.SetActive (true);
				m_animationShowAll.Play();
			}
			// Amounts are floats and the cast truncates, so 2.7 would show as 2.
			m_pickupsBoxQuantityText.text = ((int)prize.pickupsBoxQuantity).ToString();
			m_coinsQuantityText.text = ((int)prize.coinsQuantity).ToString();
		}

		void GivePrizes(RandomPickupsGameOver.Prize prizes)
		{
			// Zero amounts are skipped so that no inventory call is made for them.
			if(prizes.coinsQuantity != 0)
			{
				BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.virtualCoin, prizes.coinsQuantity);
			}
			if(prizes.pickupsBoxQuantity != 0)
			{
				BR.Store.BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).Give(prizes.pickupsBoxQuantity);
			}
		}
		void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{

		}

		public override void OnCancel ()
		{
			// Back is treated as Play, and only while input is active.
			if (inputActive)
			{
				Play ();
			}
		}

		public override void OpenGUI ()
		{
			base.OpenGUI ();
			InitGivePrizes();
		}

		public override void CloseGUI ()
		{
			base.CloseGUI ();
			// Guarded because the podium is created only in Start.
			if (m_podiumInstance != null) {
				Destroy (m_podiumInstance);
			}
		}

		public void ShareScreen()
		{
			SoundManager.Instance.PlayButtonGeneric ();
            // The popup is shown from the gradient callback, and ContinueGradient then resumes the
            // gradient.
            GUIGradient.ShowGradient(.25f, 0f, .25f, false, true, null, () =>
            {
                GUIManager.instance.ShowPopup(40, "index", 1);
                GUIGradient.ContinueGradient();
            });
		}

		public void Exit()
		{
			// Unlike Play, the sound and session close happen before the ad call, and the "gui"
			// extra sent to GUI 34 is 1 rather than 7.
			if (inputActive) {
				SoundManager.Instance.PlayButtonGeneric ();
				MultiplayerSessionManager.CloseCurrentSession ();
				AlbeTix.BxAds.instance.OnExitIngame();
				AlbeTix.BxAds.instance.OnLose(()=>
				{
					GUIManager.instance.ShowGUIIndependent(34, () => {
					GUIManager.instance.DestroyGUI(18);
				}, new Dictionary<object, object> { { "gui", 1 }, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
				});		
			}
		}

		public void Play()
		{
			if (inputActive) {
				AlbeTix.BxAds.instance.OnExitIngame();
				// The sound, the session close and the switch to GUI 34 all wait for the OnLose
				// callback.
				AlbeTix.BxAds.instance.OnLose(()=>
				{
					SoundManager.Instance.PlayButtonGeneric ();
					MultiplayerSessionManager.CloseCurrentSession ();
					GUIManager.instance.ShowGUIIndependent(34, () => {
					GUIManager.instance.DestroyGUI(18);
				}, new Dictionary<object, object> { { "gui", 7 }, { "sceneName", "Home" }, { "isReplaceBeforeChangeScene", true } });
				});

			}
		}
	}
}
