/*
 * Button and key handlers for an in-game debug menu. They add currency, complete the current
 * level's objective, unlock levels and bus stations through FilePlayerPrefs, cycle the language,
 * trigger a push and a test subscription purchase, and spawn a collectable. Start looks up the
 * parent DebugManager, which the panels and the mission coroutine rely on, so the handlers that
 * use it expect Start to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BxFramework.Engines.Events;
using BxFramework.Engines.Pool;
using BxFramework.Engines.Pool.PoolData;
using BR;
using BR.Store;
using UI;
using Language;
using BxFramework.Engines.Events.Defaults;
using BxFramework.Engines.WindowManager;
using BxFramework.Helpers;
using BxFramework.Revamp.Runtime.Helpers;
using OpenBusinessRules.SpecialItems.Runtime;
using UI.PopupMessage;
using UI.SpecialItems;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

using UIType = UI.UIManager.UIType;
using EUIType = UI.GUIManager.UIType;
using BxFramework.Common;
using BxFramework.Language;

namespace RaltaBex.BR2
{
    public class UIDebugExtension : MonoBehaviour
    {
        

        [SerializeField] private GameObject m_playerPrefsPanel;

        [SerializeField] private GameObject m_DateTimePanel;
        [SerializeField] private GameObject m_Collectable;

        private DebugManager m_DebugManager;

        [SerializeField] private Text m_LanguageButtonText;


        #region Unity Delegates

        private void Start()
        {
            // A DebugManager must exist among the ancestors. The panels are moved under its
            // transform, keeping local layout because of the false argument, and they start
            // hidden.
            this.m_DebugManager = base.GetComponentInParent<DebugManager>();
            this.m_playerPrefsPanel.transform.SetParent(this.m_DebugManager.transform, false);
            this.m_playerPrefsPanel.SetActive(false);

            this.m_DateTimePanel.transform.SetParent(this.m_DebugManager.transform, false);
            this.m_DateTimePanel.SetActive(false);
        }

        #endregion

        #region Buttons
        public void ChashTest()
        {
             // Throws an unhandled exception each time the button is pressed.
             throw new Exception("Crash " + "is Test");
        }
        public void AddCoins()
        {
            // Fixed grants: 375000 virtual coins and 5000 premium coins per press.
            BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, 375000);
            BusInventory.Instance.AddCurrencyStock(CurrencyType.premiumCoin, 5000);
        }

        public void CompleteMissions()
        {
            StartCoroutine(WaitCloseUIMissionCoroutine());
        }

        private IEnumerator WaitCloseUIMissionCoroutine()
        {
            Level level = FindObjectOfType<Level>();
            if (level != null)
            {
                var objectiveCounter = level.gameObject.GetComponentInChildren<ObjectiveCounter>();
                var nameMissions = objectiveCounter.name;


                // Setting the counter to the third-star quantity meets the level's top objective.
                // The loop then only waits while the debug menu is visible, without doing anything
                // afterwards.
                objectiveCounter.SetQuantity(level.thirdStarQuantity);

                while (this.m_DebugManager.isVisibleMenu)
                {
                    yield return null;
                }
            }
        }

        public void ForcePush()
        {
            // Push logic runs only while the gameplay GUI is current.
            if (UI.GUIManager.instance.currentGUIId == (int)EUIType.Gameplay)
                PushManager.Instance.PushLogic();
        }



        public void UnlockLevels()
        {

            // Counts come from the number of assets loaded under these Resources folders, so keys
            // exist only for as many items as are shipped there.
            int qLevels = Resources.LoadAll<Level>("Levels/City1").Length;
            int qBs = Resources.LoadAll<BusStation>("BusStations/City1").Length;
            Debug.LogFormat("Levels {0} Bus Stations {1}", qLevels, qBs);

            for (int i = 1; i <= qLevels; i++)
            {



                // Keys use a three-digit zero-padded number; i = 7 gives
                // "LevelData_A007_Unlocked".
                var key1 = string.Format("LevelData_A{0}_Unlocked", i.ToString("000"));


                var key2 = string.Format("LevelData_A{0}_Progress", i.ToString("000"));

                FilePlayerPrefs.SetInt(key1, 1);

            }

            for (int i = 1; i <= qBs; i++)
            {
                var key1 = string.Format("BusStationData_BS{0}_Unlocked", i.ToString("000"));
                var key2 = string.Format("BusStationData_BS{0}_Activated", i.ToString("000"));

                // Bus stations are both unlocked and activated, whereas levels above only get
                // their unlocked flag.
                FilePlayerPrefs.SetInt(key1, 1);
                FilePlayerPrefs.SetInt(key2, 1);
            }

        }

        public void ChangeLanguageButtonOnClick()
        {
            var languages = LanguageSettings.GetLanguagesSupported();
            var currentLanguage = LanguageSettings.currentLanguage;

            var index = 0;

            // If the current language is not in the list, index ends at Length and wraps to 0
            // below.
            for (index = 0; index < languages.Length; index++)
            {
                if (currentLanguage == languages[index]) break;
            }
            // Cycles forward: with languages [A, B, C] and current C, index 2 becomes 3, which
            // wraps to 0.
            index = index + 1 >= languages.Length ? 0 : index + 1;

            LanguageSettings.SetLanguage(languages[index]);
            this.m_LanguageButtonText.text = "LangChan " + LanguageSettings.currentLanguage.ToString();
        }

        public void ShowPlayerPlayerPrefsPanel()
        {
            this.m_playerPrefsPanel.SetActive(true);
        }

        #endregion

        #region Instatiate
        void Update()
        {
            // Pressing Y spawns the assigned collectable one unit in front of the character.
            if (m_Collectable != null)
                if (Input.GetKeyUp(KeyCode.Y))
                {

                    InstantiateGO(m_Collectable, 1f);
                }
        }

        public void InstantiateGO(GameObject gameObject, float distance)
        {
            if (gameObject == null) return;
            // Spawning needs an active OfflineGameRules; the object is placed distance units along
            // the character's forward with no rotation.
            if (OfflineGameRules.current == null) return;
            Instantiate(
                gameObject, 
                          OfflineGameRules.current.character.transform.position 
                          + OfflineGameRules.current.character.transform.forward * distance, Quaternion.identity);

        }


        public void BuySubcriptionBtn()
        {
            // Requests the subscription product "subscrip1"; the callback only logs the success
            // flag.
            BusInventory.Instance.BuySubcriptionIap("subscrip1", success =>
            {
                Debug.LogFormat("------------------ BuySubcriptionBtn {0}", success);
            });
        }
        #endregion

      
        public void ShowDateTimePanel()
        {
            // Only shows the panel; Start hid it and moved it under the DebugManager.
            this.m_DateTimePanel.SetActive(true);

        }
    }
}
