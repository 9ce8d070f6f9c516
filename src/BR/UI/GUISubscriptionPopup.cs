/*
 * Subscription offer popup. A static check uses a remote condition string and the player's
 * progress to decide whether the offer may be shown. The popup keeps its price text in step with
 * store price events and chooses between free-trial and subscribe visuals. On purchase it closes
 * itself before opening a transaction result popup. The listener added in Start is removed in
 * OnDestroy, and the close callback received as an extra is passed on to the result popup.
 */
using System;
using BR.Store;
using AlbeTix.UnityServicesIAP;
using Firebase.Analytics;
using Language;
using UI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUISubscriptionPopup : GUIBase
    {
        [SerializeField] string m_ProductId;
        [SerializeField] Text m_PriceText;
        [SerializeField] GameObject m_SubscribenGo;
        [SerializeField] GameObject[] m_FreeTrialGo;

        private Action m_callbackOnClose;

        /// <summary>
        /// Returns false for an existing subscriber. "subscripion1_condition" is split on ';' and
        /// needs at least three fields: an enable flag parsed by Convert.ToBoolean, a level number
        /// and an endless-run count. With "true;5;3", the offer opens once the level file numbered
        /// 4 has progress or after 3 endless runs.
        /// </summary>
        public static bool IsSubscriptionAvailable()
        {
            bool isAvailable = false;
            var subsUnityIap = BusInventory.Instance.FindProductIAP("subscrip1");
            if (subsUnityIap.isSubscribed)
            {
                return false;
            }

            string[] condition = Singleton<FirebaseRemoteConfigManager>.Instance.GetValueString("subscripion1_condition").Split(';');
            if (!Convert.ToBoolean(condition[0]))
            {
                return false;
            }
            if (!isAvailable)
            {
                int levelReq = Convert.ToInt32(condition[1]);
                Level levelData = Level.Load("City1/Level" + (levelReq - 1));
                if (levelData.maxProgress >= 1)
                {
                    isAvailable = true;
                }
            }

            if (!isAvailable)
            {
                int endlessReq = Convert.ToInt32(condition[2]);
                if (Configuration.playEndlessCount >= endlessReq)
                {
                    isAvailable = true;
                }
            }

            return isAvailable;
        }

        protected override void Start()
        {
            base.Start();
            m_callbackOnClose = GetObjectExtra<Action>("callbackOnClose");
            Messenger.AddListener<UnityIAPProduct>((uint)BusEvent.InventoryEvents.IapPriceProductUpdated, PriceUpdatedCallback);

            var product = BusInventory.Instance.FindProductIAP(m_ProductId);
            // Applies the price that is already known, since an update event may have fired before
            // this popup subscribed.
            PriceUpdatedCallback(product);
            
            // A stock of zero or less shows the free-trial objects; any other stock shows the
            // subscribe object instead.
            if (product.stock <= 0)
            {
                foreach (var g in m_FreeTrialGo)
                {
                    g.SetActive(true);
                }

                m_SubscribenGo.SetActive(false);
            }
            else
            {
                foreach (var g in m_FreeTrialGo)
                {
                    g.SetActive(false);
                }

                m_SubscribenGo.SetActive(true);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Messenger.RemoveListener<UnityIAPProduct>((uint)BusEvent.InventoryEvents.IapPriceProductUpdated, PriceUpdatedCallback);
        }

        public override void Focus()
        {
            base.Focus();
            // This is logged once, and only for pushed openings. The flag lives in Unity's
            // PlayerPrefs, not the FilePlayerPrefs used elsewhere.
            if (GetBoolExtra("is_pushed") && PlayerPrefs.GetInt("subscription_popup_showed") == 0)
            {
                AnalyticsEventSender.Instance.LogEvent("subscription_popup_showed");
                PlayerPrefs.SetInt("subscription_popup_showed", 1);
            }

            GetComponent<Animation>().Play("GUI_Subscription1Popup");
        }

        protected virtual void PriceUpdatedCallback(UnityIAPProduct product)
        {
            // Every popup instance hears every product's update, so only its own product id is
            // applied.
            if (product.id.Equals(m_ProductId))
            {
                if (product.price.Equals(0))
                {
                    m_PriceText.text = "-";
                }
                else
                {
                    m_PriceText.text = product.currencyCode + " " + LanguageUtils.ConvertNumberToCurrency(product.price, Language.LanguageSettings.currentLanguage);
                }
            }
        }

        public void PrivacyPolicyButtonOnClick()
        {
            Application.OpenURL(PrivacyPolicyUtil.GetGameUrl());
        }

        public override void OnCancel()
        {
            base.OnCancel();

            GUIManager.instance.BackUI();
        }

        public void BuySubcriptionBtn()
        {
            BusInventory.Instance.BuySubcriptionIap(m_ProductId, (success) =>
            {
                // The result popup opens inside BackUI's callback, after this popup has closed. At
                // that point currentGUI refers to the new popup, which receives the close
                // callback.
                GUIManager.instance.BackUI(() =>
                {
                    if (success)
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 1);
                        var product = BusInventory.Instance.FindProductIAP(m_ProductId);
                        // The purchase event's currency and value come from the store metadata,
                        // with the localized price cast to double.
                        AnalyticsEventSender.Instance.LogEvent(FirebaseAnalytics.EventEcommercePurchase, new System.Collections.Generic.Dictionary<string, object> { { FirebaseAnalytics.ParameterCurrency, product.metaData.isoCurrencyCode }, { FirebaseAnalytics.ParameterValue, (double)product.metaData.localizedPrice } });
                    }
                    else
                    {
                        GUIManager.instance.ShowPopup(ConstGUI.transactionInfo, "index", 0);
                    }

                    GUIManager.instance.currentGUI.PutExtra("callbackOnClose", m_callbackOnClose);

                });
            });
        }

    }
} 
