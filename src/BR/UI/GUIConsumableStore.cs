/*
 * Store screen with two horizontal snap carousels, consumables and upgrades, that play a one-time
 * showcase scroll. While a PlayerPrefs flag is unset, Start jumps both carousels to their last
 * screen. Focus then multiplies their transition speeds, scrolls them back to screen 0 and shows
 * overlay buttons that let the player interrupt. After three seconds it restores the speeds. Focus
 * sets the flag, so later visits skip the whole sequence. Each cancel method restores normal speed
 * and snaps its carousel to the child whose x position plus a fixed 0.9 lies closest to the
 * carousel's own x.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using AlbeTix;
using UI;

namespace BR.UI {
    public class GUIConsumableStore : GUIBase {
        [Header("Consumable")]
        [SerializeField]
        HorizontalScrollSnap m_HorizontalConsumable = default;
        /// <summary>
        /// Multiplier on the consumable carousel's normal transition speed, used only during the
        /// showcase scroll.
        /// </summary>
        [SerializeField]
        float m_ConsumableSpeedScrollFirstEnter = default;
        /// <summary>
        /// Overlay shown during the showcase; pressing it is expected to call
        /// CancelConsumableAutoDrag.
        /// </summary>
        [SerializeField]
        GameObject m_ConsumableAutoCancelDragButton = default;

        [Header("Upgrade")]
        [SerializeField]
        HorizontalScrollSnap m_HorizontalUpgrade = default;
        [SerializeField]
        float m_UpgradeSpeedScrollFirstEnter = default;
        [SerializeField]
        GameObject m_UpgradeAutoCancelDragButton = default;

        /// <summary>
        /// Normal speeds saved in Focus, so the delayed reset and the cancel methods can restore
        /// them.
        /// </summary>
        private float m_ConsumableTransitionSpeed = default;
        private float m_UpgradeTransitionSpeed = default;

        protected override void Awake() {
            base.Awake();
        }

        protected override void Start() {
            base.Start();
                        
            // Starting at the last screen gives the showcase scroll in Focus the whole row to
            // travel back to screen 0.
            if (PlayerPrefs.GetInt("is_first_enter_consumable", 0) == 0)
            {
                m_HorizontalUpgrade.ForceGoToScreen(m_HorizontalUpgrade.childCount - 1);
                m_HorizontalConsumable.ForceGoToScreen(m_HorizontalConsumable.childCount - 1);
            }
        }

        public override void Focus() {
            base.Focus();

            if(PlayerPrefs.GetInt("is_first_enter_consumable", 0) == 0)
            {
                // Captured before scaling, so the restore uses the unscaled values.
                m_ConsumableTransitionSpeed = m_HorizontalConsumable.transitionSpeed;
                m_UpgradeTransitionSpeed = m_HorizontalUpgrade.transitionSpeed;

                m_HorizontalConsumable.transitionSpeed = m_ConsumableTransitionSpeed * m_ConsumableSpeedScrollFirstEnter;
                m_HorizontalUpgrade.transitionSpeed = m_UpgradeTransitionSpeed * m_UpgradeSpeedScrollFirstEnter;

                m_HorizontalConsumable.GoToScreen(0);
                m_HorizontalUpgrade.GoToScreen(0);

                m_ConsumableAutoCancelDragButton.SetActive(true);
                m_UpgradeAutoCancelDragButton.SetActive(true);

                // After 3 seconds, speeds and overlays are reset even if a cancel already did it;
                // both write the same saved values.
                this.WaitAndCall(() => 
                {
                    m_HorizontalConsumable.transitionSpeed = m_ConsumableTransitionSpeed;
                    m_HorizontalUpgrade.transitionSpeed = m_UpgradeTransitionSpeed;

                    m_ConsumableAutoCancelDragButton.SetActive(false);
                    m_UpgradeAutoCancelDragButton.SetActive(false);
                }, 3.0f);

                PlayerPrefs.SetInt("is_first_enter_consumable", 1);
            }
        }

        public override void OnCancel() {
            SoundManager.Instance.PlayButtonGeneric();
            GUIGradient.ShowGradient(0.45f, 0f, 0.25f, false, true, null, null);
            // Returns to the main menu behind a gradient transition, which continues from the
            // replace callback.
            GUIManager.instance.ReplaceUI(ConstGUI.mainMenu, () => {
                GUIGradient.ContinueGradient();
            }, (System.Action)null);
        }

        public void CancelConsumableAutoDrag()
        {
            m_HorizontalConsumable.transitionSpeed = m_ConsumableTransitionSpeed;
            // Only direct children of the screens container are ranked by horizontal distance, and
            // the closest child's sibling index becomes the target screen. With no such children,
            // FirstOrDefault yields screen 0.
            m_HorizontalConsumable.GoToScreen
            (
                m_HorizontalConsumable
                .ChildObjects
                .Where(x => x.transform.parent == m_HorizontalConsumable._screensContainer)
                .OrderBy
                (
                    x => Mathf.Abs
                    (
                        x.transform.position.x + 0.9f - m_HorizontalConsumable.transform.position.x
                    )
                )
                .Select(x => x.transform.GetSiblingIndex())
                .FirstOrDefault()
            );
            m_ConsumableAutoCancelDragButton.SetActive(false);
        }

        private float DebugTest(float vec1, float vec2)
        {
            Debug.Log("DebugTest " + Mathf.Abs(vec1 - vec2));
            return Mathf.Abs(vec1 - vec2);
        }

        /// <summary>
        /// Same procedure as CancelConsumableAutoDrag, applied to the upgrade carousel and its
        /// overlay.
        /// </summary>
        public void CancelUpgradeAutoDrag()
        {
            m_HorizontalUpgrade.transitionSpeed = m_UpgradeTransitionSpeed;
            m_HorizontalUpgrade.GoToScreen
            (
                m_HorizontalUpgrade
                .ChildObjects
                .Where(x => x.transform.parent == m_HorizontalUpgrade._screensContainer)
                .OrderBy
                (
                    x => Mathf.Abs
                    (
                        x.transform.position.x + 0.9f - m_HorizontalUpgrade.transform.position.x
                    )
                )
                .Select(x => x.transform.GetSiblingIndex())
                .FirstOrDefault()
            );
            m_UpgradeAutoCancelDragButton.SetActive(false);
        }

        private class PositionTemp {
            public int index;
            public float distance;
        }
    }
}
