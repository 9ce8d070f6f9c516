/*
 * Decides whether the free premium pack applies and, on the first call that finds the player
 * eligible, grants it. The grant is premium coins scaled by the remote "iaps_products_multiplier",
 * the "premiumCoinMultiplier" enhancement, and a saved flag that blocks a second grant. The player
 * is eligible after finishing a level, playing enough endless runs or playing enough multiplayer
 * games, and a remote flag gates the whole offer. The popup itself logs a one-time analytics
 * event, shows the same scaled coin amount and plays its idle animation.
 */
using System;
using BR.Store;
using Firebase.Analytics;
using AlbeTix;
using AlbeTix.UnityServicesIAP;
using Language.Components;
using UI;
using UnityEngine;

namespace BR.UI 
{
    public class GUIFreePremiumPack : GUIBase
    {
        /// <summary>
        /// Base premium coins before scaling. With a multiplier of 1.5, Convert.ToInt32(37.5)
        /// rounds half to even and gives 38.
        /// </summary>
        static int premiumCoinToGive = 25;
        /// <summary>
        /// This is a level number, not an index: the check loads the level file numbered one lower,
        /// so 3 reads "City1/Level2".
        /// </summary>
        static int levelToActive = 3;
        static int endlessNumberToActive = 4;
        static int multiplayerNumberToActive = 3;
        [SerializeField] StringTMSettings m_GemsText;

        /// <summary>
        /// This is not a pure query. When it returns true for a newly eligible player, it also
        /// grants and saves the reward. A product that is already available returns true before any
        /// remote or saved flag is read.
        /// </summary>
        public static bool CheckIsActiveFreePremiumPack()
        {
			UnityIAPProduct productIAP = BusInventory.Instance.FindProductIAP<UnityIAPProduct>("premiumCoinMultiplier");

            if (productIAP.isAvailable)
            {
                return true;
            }
            bool active = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("free_premium_pack_is_activated");
            
			// If the remote flag is off and nothing was granted before, the offer is off.
			if (!FilePlayerPrefs.GetBool("is_give_free_premium_booster", false) && !active)
                return false;

            if (FilePlayerPrefs.GetBool("is_give_free_premium_booster", false))
                return false;

			// The three thresholds are tried in order and any one is enough. For example, an
			// unfinished level with 4 endless runs still qualifies.
			if (!productIAP.isAvailable)
            {
                bool isAvailable = false;
                int levelReq = levelToActive;
                if (!isAvailable)
                {
                    Level levelData = Level.Load("City1/Level" + (levelReq - 1));
                    if (levelData.maxProgress >= 1)
                    {
                        isAvailable = true;
                    }
                }

                int endlessReq = endlessNumberToActive;
                if (!isAvailable)
                {
                    if (Configuration.playEndlessCount >= endlessReq)
                    {
                        isAvailable = true;
                    }
                }

                int multiplayerReq = multiplayerNumberToActive;
                if (!isAvailable)
                {
                    if (Configuration.playMultiplayerCount >= multiplayerReq)
                    {
                        isAvailable = true;
                    }
                }

                if (isAvailable)
                {
                    int givePremiumCoins = Convert.ToInt32(premiumCoinToGive * (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("iaps_products_multiplier"));
					BusInventory.Instance.GiveCurrency(CurrencyType.premiumCoin, givePremiumCoins);
					BusInventory.Instance.GiveEnhancePremiumIAP("premiumCoinMultiplier");
					// Once this flag is saved, later calls return false at the earlier flag check,
					// so the coins go out only once.
					FilePlayerPrefs.SetBool("is_give_free_premium_booster", true);
					BusInventory.Instance.Save();
					FilePlayerPrefs.Save();
                    return true;
                }
            }
            return false;
        }

        protected override void Start()
        {
            base.Start();
            // Later openings find the saved flag, so "Gift_shown" is logged only the first time.
            if (!FilePlayerPrefs.GetBool("is_sent_free_premium_pack", false))
            {
                AnalyticsEventSender.Instance.LogEvent("Gift_shown");
                FilePlayerPrefs.SetBool("is_sent_free_premium_pack", true);
            }
            int multiplier = Convert.ToInt32(premiumCoinToGive * (float)Singleton<FirebaseRemoteConfigManager>.Instance.GetValueDouble("iaps_products_multiplier"));
            m_GemsText.SetAttribute(multiplier);
        }

        public override void Focus()
        {
            base.Focus();
            GetComponent<Animation>().Play("GUI_FreePremiumPackIdle");
            
        }

        public override void OnCancel()
        {
            base.OnCancel();
            GUIManager.instance.BackUI();
        }
    } 
} 
