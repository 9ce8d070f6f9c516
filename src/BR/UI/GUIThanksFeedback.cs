/*
 * Thanks sub-panel of the rating popup; accepting or cancelling closes the whole popup through the
 * parent GUIRate.
 */
using AlbeTix;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUIThanksFeedback : GUIBase
    {
        public void AcceptButtonOnClick()
        {
            GetComponentInParent<GUIRate>().CloseButtonOnClick();
        }

        public override void OnCancel()
        {
            base.OnCancel();
            AcceptButtonOnClick();
        }
    }
} 
