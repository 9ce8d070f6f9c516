/*
 * Implements a button that restores earlier purchases through BusInventory. Each outcome opens the
 * generic popup at index 0 and passes it a descriptionId: the restore-success label key on
 * success, or the restore-failed key otherwise.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UI;
using AlbeTix.Store;
using BR;
using BR.Store;

namespace BR.UI
{
    public class RestorePurchaseButton : MonoBehaviour
	{
        private void Awake()
        {
            // The object hides itself as soon as it wakes, so the button shows only if something
            // else reactivates it.
            gameObject.SetActive(false);
        }

        public void RestorePucheaseButtonOnClick()
        {
            BusInventory.Instance.RestorePurchase((success) =>
            {
                if (success)
                {
                    GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, new object[] {"index", 0});
                    GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[] { "descriptionId", "global_restoresuccess_lbl" });
                }
                else
                {
                    GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, new object[] { "index", 0 });
                    GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, new object[] { "descriptionId", "global_restorefailed_lbl" });
                }
            });
        }
	}
}
