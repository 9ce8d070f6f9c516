/*
 * Implements a purchase-success popup. Cancelling plays the button sound and goes back, running
 * any callbackOnClose extra read at Start.
 */
using UI;
using UnityEngine;
using System;

namespace BR.UI
{
    public class GUIPurchaseSuccess : GUIBase
    {
        Action m_callbackOnClose;
        protected override void Start()
        {
            m_callbackOnClose = this.GetObjectExtra<Action>("callbackOnClose", null);
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI(m_callbackOnClose, false);
        }
    }
}
