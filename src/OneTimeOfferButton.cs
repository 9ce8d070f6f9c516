/*
 * Implements a store button for the one-time offer pack. It appears only while
 * GUI_OneTimeOfferPack reports the offer as active and the pack's stock is zero. Every frame it
 * shows the time left until the offer's end date. A click opens the push popup with a close
 * callback that reruns the visibility check.
 */
using System;
using AlbeTix.Store;
using AlbeTix.UnityServicesIAP;
using BR;
using BR.Store;
using BR.UI;
using UI;

public class OneTimeOfferButton : AIAPButton
{
    private DateTime m_DateToFinishOffer;
    protected override void Start()
    {
        base.Start();
        if (GUI_OneTimeOfferPack.CheckIsActiveOneTimeOfferPack())
        {
            m_DateToFinishOffer = GUI_OneTimeOfferPack.GetDateToFinish();
            CheckButtonState();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Remaining time is recomputed from DateTime.Now each frame rather than counted down.
        UpdateCustomTimer(m_DateToFinishOffer - DateTime.Now);
    }

    public override void ButtonOnClick()
    {
        SoundManager.Instance.PlayButtonGeneric();
        GUIManager.instance.ShowPopup(ConstGUI.push, new object[]{"index", 3});
        // Passing CheckButtonState as callbackOnClose re-evaluates stock and offer state once the
        // popup closes.
        GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[] {"callbackOnClose", (Action)(CheckButtonState), "isStore", true});
    }

    private void CheckButtonState()
    {
        UnityIAPProduct oneTimeOfferProduct = BusInventory.Instance.FindProductIAP<UnityIAPProduct>(storeId);
        gameObject.SetActive(oneTimeOfferProduct.stock == 0 && GUI_OneTimeOfferPack.CheckIsActiveOneTimeOfferPack());
    }

    /// <summary>
    /// Only the largest nonzero unit is shown. For example, 1 day 5 hours shows "1d", 3 hours 20
    /// minutes shows "3h", and 45 minutes shows "45m". Anything under a minute, or a past end date
    /// with negative components, shows "0s".
    /// </summary>
    protected void UpdateCustomTimer(TimeSpan data)
    {
        if (data.Days > 0)
        {
            string txt = "{0}d";
            m_timeText.text = string.Format(txt, data.Days);
        }
        else if (data.Hours > 0)
        {
            string txt = "{0}h";
            m_timeText.text = string.Format(txt, data.Hours);
        }
        else if (data.Minutes > 0)
        {
            string txt = "{0}m";
            m_timeText.text = string.Format(txt, data.Minutes);
        }
        else
        {
            m_timeText.text = "0s";
         }
    }
}
