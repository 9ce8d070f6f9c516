/*
 * Popup for a shortage of pickups. Start labels its button "open" when at least one PickupBox
 * consumable is in stock, and "buy" when none is. OnClick steps back out of this popup and, from
 * the BackUI callback, shows the buy-pickup-box popup. That popup's close callback equips random
 * pickups on the multiplayer home screen. Cancel plays the button sound and steps back.
 */
using BR.Multiplayer;
using BR.Store;
using BR.UI.Multiplayer;
using Language.Components;
using System;
using System.Linq;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIErrorPickupInsufficient : GUIBase
    {
        [SerializeField]
        private StringTMSettings m_buttonText;

        protected override void Start()
        {
            base.Start();
            if (BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock > 0)
            {
                m_buttonText.SetIdString("global_open_btn");
            }
            else
            {
                m_buttonText.SetIdString("global_buy_btn");
            }
        }

        bool HasMinMultiplayerConsumable()
        {
            return BusInventory.Instance.GetMultiplayerConsumableProducts().Sum(x => x.stock) >= 3f;
        }

        public void OnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(()=> 
            {
                // The array pairs the key "OnCloseCallback" with the Action to run when the buy
                // popup closes.
                GUIManager.instance.ShowPopup(ConstGUI.buyPickupBox, new object[]
                {
                    "OnCloseCallback",
                    new Action(()=> {
                        // This needs a GUIMultiplayerHome in the scene when the callback runs,
                        // because FindObjectOfType returns null when none is found.
                        UnityEngine.Object.FindObjectOfType<GUIMultiplayerHome>().EquipRandomPickups();
                    })
                });
            });
        }

        //Back button pressed
        public override void OnCancel()
        {
            base.OnCancel();
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI();
        }
    }
}
