/*
 * Main in-app purchase store screen. Start subscribes to purchase broadcasts and hides the
 * remove-ads panel if that product is owned or a remote config switch is off. It shows the
 * rewarded-ad button only when config, ad availability and the hideRewarded extra all allow it. It
 * may also push a starter pack popup, strip named children from the scroll content, and scroll to
 * a requested child. Any IAP purchase hides the remove-ads panel. A rewarded ad either grants
 * coins with a popup or explains the cancel, and both outcomes refresh the ad button. With
 * closeByFocus set, regaining focus goes back shortly after.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using BR.Store;
using AlbeTix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace BR.UI {
    public class GUIIAPStore : GUIBase {
        [SerializeField]
        GameObject m_rewardAdButton;
        [SerializeField]
        GameObject m_removeAdsPanel;

        public bool closeByFocus { get; set; }

        protected override void Start() {
            base.Start();

            AddListeners();
            // The panel stays only when remove-ads is not bought and the config switch is nonzero.
            if(BusInventory.Instance.FindProductIAP("removeads").IsBought() || BxRemoteConfig.instance.GetIntProperty("any_purchase_removes_ads_enabled", 0) == 0) {
                DisableRemoveAdsPanel();
            }

            m_rewardAdButton.SetActive(
                BxRemoteConfig.instance.GetIntProperty("rewarded_ad_store_available", 1) == 1 &&
                BxAds.instance.IsRewardedAdAvailableToShow() &&
                !GetBoolExtra("hideRewarded", false));

            #region remove childs extras
            string childs = GetStringExtra("removeChilds", string.Empty);
            List<int> showPopups = new List<int>();
            // The push candidate index 0 is added only when the starter pack offer has neither
            // finished nor been initialized, its stock is zero, and no children are being removed.
            if(!Singleton<OfferManager>.Instance.OfferFinished("starterpack1") && !Singleton<OfferManager>.Instance.IsInitialized("starterpack1") && BusInventory.Instance.FindProduct("starterpack1").stock == 0f && string.IsNullOrEmpty(childs))
                showPopups.Add(0);
            
            if (showPopups.Count > 0) {
                // With a single candidate, the random pick always yields index 0.
                GUIManager.instance.ShowPopup(ConstGUI.push, "index", showPopups[UnityEngine.Random.Range(0, showPopups.Count)]);
            }
            
            // The "removeChilds" extra is a semicolon-separated list of names looked up under the
            // scroll content. Names that are not found are skipped.
            string[] childArray = childs.Split(';');
            if(!string.IsNullOrEmpty(childs)) {
                ScrollRect scroll = GetComponentInChildren<ScrollRect>();
                for(int i = childArray.Length - 1; i >= 0; i--) {
                    Transform foundTransform = scroll.content.Find(childArray[i]);
                    if (foundTransform != null) {
                        Destroy(foundTransform.gameObject);
                    }
                }
            }
            #endregion

            #region primer enfoque por extras
            childs = GetStringExtra("focusChild", string.Empty);
            FocusChild(childs);
            #endregion
        }

        /// <summary>
        /// Enfoca el hijo que tenga en su nombre algo como parámetro
        /// </summary>
        public void FocusChild(string name) {
            // An empty name does nothing. Otherwise the content animates over one second toward
            // the first matching child.
            if (!string.IsNullOrEmpty(name)) {
                ScrollRect scroll = GetComponentInChildren<ScrollRect>();
                Transform foundTransform = scroll.content.Find(name);
                if (foundTransform != null) {
                    StartCoroutine(ScrollToChildPosition(foundTransform, 1.0f));
                }
            }
        }

        public override void Focus() {
            base.Focus();
            if(closeByFocus) {
                // The back navigation is run 0.1 seconds after focus through a coroutine, not
                // inside this call.
                StartCoroutine(WaitSecond(() => {
                    GUIManager.instance.BackUI(null, false);
                }));
            }
        }

        IEnumerator WaitSecond(System.Action callback) {
            yield return new WaitForSeconds(0.1f);
            if(callback != null) {
                callback();
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            RemoveListeners();
        }

        private void AddListeners() {
            Messenger.AddListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductPurchased, ProductPurchased);
        }

        private void RemoveListeners() {
            Messenger.RemoveListener<AlbeTix.Store.Product>((uint)BusEvent.InventoryEvents.ProductPurchased, ProductPurchased);
        }

        private void ProductPurchased(AlbeTix.Store.Product product) {
            if (product is BusIAPProduct) {
                DisableRemoveAdsPanel();
            }
        }

        private void DisableRemoveAdsPanel() {
            m_removeAdsPanel.SetActive(false);
        }

        public void ButtonRewardOnClick() {

            SoundManager.Instance.PlayButtonGeneric();
            // Input is switched off while the rewarded ad runs.
            inputActive = false;
            BxAds.instance.ShowRewardedAd((resolution) => 
            {
                CallBackReward(resolution);
            });
        }

        public void CallBackReward(bool result)
        {
            if (result)
            {
                // Grants the configured coin amount, broadcasts the reward with this screen as
                // sender, and opens popup 11 at index 2.
                BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, Configuration.numberCoins);
                Messenger.Broadcast<string, GUIBase>((uint)BusEvent.AdsEvents.RewardedAd, "Received", this);
                GUIManager.instance.ShowPopup(11, "index", 2);
            }
            else
            {
                // Popup 32 is opened first, so PutExtra targets it as the current GUI with the
                // cancel title and description.
                GUIManager.instance.ShowPopup(32, "index", 1);
                GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "title", Language.LanguageSettings.GetString("cancelwatchads_title_lbl"), "description", Language.LanguageSettings.GetString("cancelwatchads_description_lbl"));
            }
            // Unlike Start, this refresh does not consult the hideRewarded extra.
            m_rewardAdButton.SetActive(BxRemoteConfig.instance.GetIntProperty("rewarded_ad_store_available", 1) == 1 && BxAds.instance.IsRewardedAdAvailableToShow());
        }

        public override void OnCancel() {
            SoundManager.Instance.PlayButtonGeneric();
                GUIManager.instance.BackUI(null, false);
        }

        IEnumerator ScrollToChildPosition(Transform child, float time) {
            // Waits one frame before reading the content and child positions.
            yield return null;

            ScrollRect scroll = GetComponentInChildren<ScrollRect>();
            float percent = 0;
            float elapsed = 0;
            float startY = scroll.content.localPosition.y;
            float currentY = startY;
            
            // The target y is the child's negated local y shifted by a fixed 125 units.
            float yPos = -child.localPosition.y - 125.0f;
            while (percent <= 1.0f) {
                scroll.content.localPosition = Vector3.up * currentY;
                yield return null;

                elapsed += Time.deltaTime;
                percent = elapsed / time;
                // LerpUnclamped lets an eased value above 1 carry the content past the target.
                // Each step's position is applied on the next pass, and the loop exits once
                // percent passes 1, so the last applied value comes from a percent at or below 1.
                currentY = Mathf.LerpUnclamped(startY, yPos, Easing.Back.Out(percent));

            }
        }
    }
}
