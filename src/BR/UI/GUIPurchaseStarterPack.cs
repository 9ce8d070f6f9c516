/*
 * Implements the starter-pack popup. Start reads the product and an optional close callback from
 * the popup extras, then writes the product's pantCoin amount into the description as attribute 1.
 * The choose button sends the player to the IAP store. If the store is not already open, this
 * popup is replaced by it. If it is open, the store is flagged closeByFocus and the UI steps back.
 */
using BR.Store;
using UI;
using UnityEngine;
using System;

namespace BR.UI
{
    public class GUIPurchaseStarterPack : GUIBase
    {
        public BusStarterPackProduct starterpackProduct;

        [SerializeField] private Language.Components.StringTMSettings m_descriptionText;

        private Action m_callbackOnClose;

        protected override void Start()
        {
            base.Start();
           
            starterpackProduct = this.GetObjectExtra("product", (BusStarterPackProduct)null);
            m_callbackOnClose = this.GetObjectExtra<Action>("callbackOnClose", null);

            // The cast to int truncates a fractional pantCoin value before it is shown.
            m_descriptionText.SetAttribute(new object[] { 1, (int)starterpackProduct.GetCurrency(CurrencyType.pantCoin).value});
            starterpackProduct = null;
        }

        public void ChooseButtonOnClick()
        {
            // Contains decides between two paths: opening a fresh store, or returning to the store
            // already on the stack.
            if (!GUIManager.instance.Contains(ConstGUI.inapStore))
            {
                GUIManager.instance.ReplaceUI(ConstGUI.inapStore, new object[]{"index", 0});
            }
            else
            {
                GUIIAPStore temp = FindObjectOfType<GUIIAPStore>();
                temp.closeByFocus = true;
                GUIManager.instance.BackUI();
            }
        }

        public override void OnCancel()
        {
            GUIManager.instance.BackUI(m_callbackOnClose, false);
        }
    }
}
