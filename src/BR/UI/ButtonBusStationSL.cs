/*
 * Drives a level-select button for a bus-station ticket and its optional set-part prize icon. A
 * lazily created BusStation object, keyed by m_idBusStation, supplies the activated, unlocked and
 * claimed flags and the set-part prize. Start calls Init to gray out, light up or strip the ticket
 * to match those flags, then InitSetPartPrize to keep or remove the prize icon. Clicking an
 * unlocked, unclaimed station opens the bus-station popup with TicketComplete as its callback, and
 * that callback opens the ticket and may chain into the prize popup.
 */
using UnityEngine;

using BR.Facebook;
using BR.UI;
using Facebook=BR.Facebook;
using UnityEngine.UI;
using System.Collections;
using UI;

namespace BR.UI
{
    public class ButtonBusStationSL : MonoBehaviour , IButtonSelectLevel
    {
        /// <summary>
        /// When false, TicketComplete skips the automatic prize popup once and then sets it back to
        /// true.
        /// </summary>
        [Header("Settings Level")]
        [SerializeField]
        private string m_idBusStation;
        public bool isAutomaticShowSetPartPrize = true;

        [SerializeField]
        private Image m_imageIcon;
        [SerializeField]
        private Material m_greyScaleMaterial;
        [SerializeField]
        private Animator m_animatorButton;
        [SerializeField]
        private Animation m_animationTicket;
        
        [SerializeField]
        private Animation m_lightingAnimation;

        [Header("Set Part")]
        [SerializeField]
        private Image m_setPartIcon;
        [SerializeField]
        private GameObject m_setPartobj;

        /// <summary>
        /// Created on first access by the busStation getter or isUnlocked and destroyed with this
        /// button in OnDestroy.
        /// </summary>
        private BusStation m_busStation;

        public string idBusStation
        {
            get
            {
                return m_idBusStation;
            }
        }
        private BusStation busStation
        {
            get
            {
                if (m_busStation == null)
                {
                    m_busStation = BusStation.Insantiate(m_idBusStation);
                }

                return m_busStation;
            }
        }

        /// <summary>
        /// Creates the station itself instead of going through the busStation getter, so either
        /// entry point leaves the same single instance in m_busStation.
        /// </summary>
        public bool isUnlocked
        {
            get
            {
                if (m_busStation == null)
                {
                    m_busStation = BusStation.Insantiate(m_idBusStation);
                }

                return m_busStation.unlocked;
            }
        }

        public void Activate()
        {
            busStation.Activate();
        }

        private void Start()
        {
            Init();
            InitSetPartPrize();
        }

        /// <summary>
        /// Only removes a station that one of the lazy getters actually created, so a button that
        /// was never queried destroys nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (m_busStation != null)
            {
                Destroy(m_busStation.gameObject);
            }
        }

        public void Init()
        {
            // A station that is not activated gets the grayscale material, which
            // AnimateUnlockCoroutine later fades out.
            if (!busStation.activated)
            {
                DisableGraphicButton();
            }

            if (!busStation.unlocked)
            {
                m_animatorButton.enabled = false;
                m_lightingAnimation.gameObject.SetActive(false);
            }
            else
            {
                m_lightingAnimation.Play("IdleLighting_BusStation");
            }

            // A claimed ticket is removed outright with no animation, so reopening the menu does
            // not replay the opening.
            if (busStation.claimed)
            {
                DestroyTicket();
            }
        }

        /// <summary>
        /// Passed as the popup's callback, so it runs when the bus-station popup reports
        /// completion.
        /// </summary>
        private void TicketComplete()
        {
            DestroyTicketByAnimation();
            if (isAutomaticShowSetPartPrize)
            {
                ShowSetPartPrize();
            }

            // Restores the default so that one suppressed run does not carry over to later
            // tickets.
            isAutomaticShowSetPartPrize = true;
        }

        public void Unlock()
        {
            busStation.Unlock();
        }

        public void OnClick()
        {
            var inputActive = transform.GetComponentInParent<GUIBase>().inputActive;

            // Only the first branch checks inputActive; the prize branch opens even while the
            // parent GUI ignores input.
            if (busStation.unlocked && !busStation.claimed)
            {
                if (inputActive)
                {
                    Configuration.lastSelectedMissionLevelId = m_idBusStation;

                    GUIManager.instance.ShowPopup(ConstGUI.busStation, "callback",
                    (System.Action)TicketComplete);
                }
            }
            else if (busStation.claimed && busStation.setPartPrize != null && !busStation.setPartPrize.isClaimed && Mathf.Approximately( busStation.setPartPrize.product.stock, 0))
            {
                ShowSetPartPrize();
            }
        }

        public void OnForceClick()
        {
            if (busStation.unlocked && !busStation.claimed)
            {
                Configuration.lastSelectedMissionLevelId = m_idBusStation;

                GUIManager.instance.ShowPopup(ConstGUI.busStation, "callback",
                (System.Action)TicketComplete);
            }
        }

        public int GetSiblingIndex()
        {
            return transform.GetSiblingIndex();
        }

        public Coroutine AnimateComplete()
        {
            return null;
        }

        /// <summary>
        /// Starts the lighting sequence, then returns only the grayscale-fade coroutine, so callers
        /// that yield on the result wait for the fade but not for the lighting.
        /// </summary>
        public Coroutine AnimateUnlock()
        {
            this.m_lightingAnimation.gameObject.SetActive(true);
            StartCoroutine(m_lightingAnimation.Play("StartLighting_BusStation", false, () =>
            {
                this.m_lightingAnimation.Play("IdleLighting_BusStation");
            }));

            return StartCoroutine(AnimateUnlockCoroutine());
        }

        private IEnumerator AnimateUnlockCoroutine()
        {
            m_animatorButton.enabled = true;

            // Fades a copy so the shared grayscale material asset keeps its full value for other
            // buttons that still use it.
            Material materialTemp = new Material(m_greyScaleMaterial);
            m_imageIcon.material = materialTemp;

            float startValue = materialTemp.GetFloat("_GrayscaleAmount");
            float time = 1.0f;
            float elapsed = 0.0f;
            float percentage = 0f;

            // The clamp below sets percentage to exactly 1, so the exact comparison ends the loop;
            // with time at 1 s and frames of about 0.016 s the fade takes about 63 frames, and at
            // elapsed 0.5 the amount is half of startValue.
            while (percentage != 1)
            {
                // Update progress value
                elapsed += Time.deltaTime;
                percentage = elapsed / time;
                if (percentage > 1f) { percentage = 1f; }

                // Update Material Values
                materialTemp.SetFloat("_GrayscaleAmount", Mathf.Lerp(startValue, 0, percentage));

                yield return new WaitForEndOfFrame();
            }
            // Clears the material before destroying the copy so the image does not keep a
            // destroyed material; the station is marked activated only after the fade finishes.
            this.m_imageIcon.material = null;
            Destroy(materialTemp);
            busStation.Activate();
        }

        public void DestroyTicket()
        {
            Destroy(m_animationTicket.gameObject);
        }

        public void DestroyTicketByAnimation()
        {
            StartCoroutine(m_animationTicket.Play("OpenTicketLevelMenu", false, null));
        }

        public bool IsTicketClaimed()
        {
            return busStation.claimed;
        }

        private void ActiveGraphicButton()
        {
            m_imageIcon.material = null;
        }

        private void DisableGraphicButton()
        {
            m_imageIcon.material = m_greyScaleMaterial;
        }

        public void ShowSetPartPrize()
        {
            // Marks the prize claimed before the popup opens, so InitSetPartPrize and the OnClick
            // prize branch will not offer it again.
            var partProduct = busStation.setPartPrize;
            if (partProduct != null)
            {
                partProduct.Claimed();
                GUIManager.instance.ShowPopup(ConstGUI.sets, "index", 3);
                // The extras go to whatever GUIManager reports as current right after ShowPopup,
                // so this call has to come after ShowPopup.
                GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI,

                    // Insert here all parameters!
                    "partProduct", partProduct.product,
                    "closeCallback", (System.Action)CloseGUIShowPartPrize,
                    "isGoToCustomStore", false
                );
            }
        }

        public bool ConstainSetPartPrize()
        {
            return busStation.ConstainSetPartPrize();
        }

        private void DestroySetPartPrizeIcon()
        {
            Destroy(m_setPartobj.gameObject);
        }
        private void DestroySetPartPrizeIconByAnimation()
        {
            Destroy(m_setPartobj.gameObject);
        }

        private void InitSetPartPrize()
        {
            var setPartPrize = busStation.setPartPrize;
            if (setPartPrize != null)
            {
                // Keeps the icon only for an unclaimed prize whose product exists and has stock
                // approximately zero; any other case removes it.
                if (setPartPrize.isClaimed || setPartPrize.product == null ||
                    !Mathf.Approximately(setPartPrize.product.stock, 0))
                {
                    DestroySetPartPrizeIcon();
                    return;
                }
                // The sprite comes from a texture under Resources at IconsUI/Custom/ followed by
                // the product id.
                m_setPartIcon.sprite = Resources.Load<Texture2D>("IconsUI/Custom/" + setPartPrize.product.id).Create();

                // Turns the button animator on when the ticket is already claimed but the prize is
                // still pending.
                if (busStation.claimed)
                {
                    m_animatorButton.enabled = true;
                }
            }
            else
            {
                DestroySetPartPrizeIcon();
            }
        }

        private void CloseGUIShowPartPrize()
        {
            DestroySetPartPrizeIconByAnimation();
            m_animatorButton.enabled = false;
        }
    }
}
