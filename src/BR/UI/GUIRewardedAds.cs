/*
 * Implements the rewarded-ads popup. On Start it shows the coin count from Configuration, and
 * cancel plays the button sound and goes back without a callback.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace BR.UI
{
    public class GUIRewardedAds : GUIBase
    {
        [SerializeField] private Text m_coinsNumberText;
        protected override void Start()
        {
            base.Start();
            m_coinsNumberText.text = Configuration.numberCoins.ToString();
        }

        public override void OnCancel()
        {
            SoundManager.Instance.PlayButtonGeneric();
            GUIManager.instance.BackUI();
        }
    }
}
