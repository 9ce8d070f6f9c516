/*
 * Feedback sub-panel of the rating popup. Accepting moves to sub-panel 2 of the parent GUIRate,
 * while closing or cancelling closes the whole popup through the parent.
 */
using AlbeTix;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIRateFeedback : GUIBase
    {
        public void AcceptButtonOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GetComponentInParent<GUIRate>().ShowSubGui((int)GUIRate.RatePanel.rateGooglePlay);
        }

        public void CloseButtonOnClick()
        {
            GetComponentInParent<GUIRate>().CloseButtonOnClick();
        }

        public override void OnCancel()
        {
            base.OnCancel();
            CloseButtonOnClick();
        }
    }
}
