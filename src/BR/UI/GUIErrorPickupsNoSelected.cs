/*
 * Popup for having no pickups selected. The equip button finds the multiplayer home screen, equips
 * random pickups, and then closes through the same path as cancel. Cancel plays the button sound
 * and closes through the parent GUIErrorMultiplayers that Start cached.
 */
using BR.Multiplayer;
using BR.UI.Multiplayer;
using Language.Components;
using System;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIErrorPickupsNoSelected : GUIBase
    {
        private GUIErrorMultiplayers m_gui;

        protected override void Start()
        {
            base.Start();

            m_gui = GetComponentInParent<GUIErrorMultiplayers>();
        }

        public void EquipButtonOnClick()
        {
            Multiplayer.GUIMultiplayerHome home = UnityEngine.Object.FindObjectOfType<Multiplayer.GUIMultiplayerHome>();

            home.EquipRandomPickups();
            OnCancel();
        }

        //Back button pressed
        public override void OnCancel()
        {
            base.OnCancel();
            SoundManager.Instance.PlayButtonGeneric();
            // m_gui comes from the parent hierarchy in Start, so this popup must sit under a
            // GUIErrorMultiplayers.
            m_gui.CloseButtonOnClick();
        }
    }
}
