/*
 * Store card whose preview is a Transform reparented under an icon pivot. Its buy handler replaces
 * the base one: it defaults to virtual coin, switches to the secondary currency when any is held,
 * and on success plays the buy sound, selects the item and scrolls to the card.
 */
namespace BR.UI
{
    using UnityEngine;

    public class ButtonStoreCustomGO : ButtonStoreCustomBase<Transform>
    {
        [SerializeField]
        private Transform m_iconPivot;

        public override void Setting(string id, Transform obj)
        {
            base.Setting(id, obj);
            // With worldPositionStays false the object keeps its local position, rotation and
            // scale, so it sits relative to the pivot.
            obj.SetParent(m_iconPivot, false);
        }

        protected override void ButtonBuyOnClick()
        {
            if (_interface.inputActive)
            {
                var currency = Store.CurrencyType.virtualCoin;
                if (Store.BusInventory.Instance.GetCurrencyStock(currencySecondary) > 0)
                {
                    currency = currencySecondary;
                }
                BR.Store.BusInventory.Instance.BuyProductNoIAP(id, currency, (xlibTransaction, success) =>
                {
                    if (success)
                    {
                        SoundManager.Instance.PlayBuyComplete();
                        ButtonSelectOnClick();
                        scrollSnap.GoToScreen(transform.GetSiblingIndex());
                    }
                    else
                    {
                        // Every failure shows the same no-coins popup, whichever currency was
                        // tried.
                        global::UI.GUIManager.instance.ShowPopup(ConstGUI.noCoins, "index", ConstGUI.NoCoins.noAvailableCoins);
                    }
                });
            }
        }
    }

}
