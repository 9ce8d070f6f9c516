/*
 * A popup that only shows a message. Its description comes from a descriptionId localization key
 * when that extra exists, otherwise from the literal description extra, and is empty if neither is
 * given.
 */
using Language.Components;
using UI;
using UnityEngine;

namespace BR.UI
{
    public class GUIPopupGenericNotification : GUIBase
    {
        [SerializeField]
        private StringTMSettings m_descriptionText;

        protected override void Start()
        {
            base.Start();
            if (datasExtra.ContainsKey("descriptionId"))
            {
                m_descriptionText.SetIdString(GetStringExtra("descriptionId", string.Empty));
            }
            else
            {
                m_descriptionText.SetText(GetStringExtra("description", string.Empty));
            }
        }
    }
}
