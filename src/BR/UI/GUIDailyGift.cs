/*
 * Daily gift screen: it decides when a gift may be offered, shows the day track and the current
 * day's prizes as live 3D previews, and records the claim. Availability is a stored tick count
 * checked against a 24-hour gap. Start copies the DailyGiftPrize prefab, marks past days and fills
 * prize slots through SetIconPrizes, which renders each model with its own camera rig via
 * InstantiateGift. It then plays a reveal clip chosen by the number of slots filled. Accepting or
 * cancelling claims the gift, stores the claim time and goes back, and OnDestroy removes the rigs
 * and the prize copy.
 */
using System;
using System.Collections.Generic;
using BR.Store;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Language.Components;

namespace BR.UI
{
    public class GUIDailyGift : GUIBase
    {
        /// <summary>
        /// SetNextDayDailyGift writes the moment of the claim to this FilePlayerPrefs key as
        /// DateTime ticks, and isDailyGiftAvailable reads it back.
        /// </summary>
        public const string giveNextDailyGift = "next_daily_gift_datetime";
        private const int hoursNextDailyGift = 24;

        [SerializeField]
        private Animator m_animatorShowPrizes;

        [SerializeField]
        private GameObject m_skipButton;

        [SerializeField]
        private DailyGiftPrize m_dailyGiftPrize;

        [SerializeField]
        private ObjectDay[] m_objectDay;

        [SerializeField]
        private DailyGiftObjectPrize m_dailyGiftObjectsPrizes;

        [SerializeField]
        private PrizeInfo[] m_prizesInfo;

        [SerializeField]
        private GameObject m_cameraBaseDailyGift;

        [SerializeField]
        private float m_skipSpeed = 2f;

        /// <summary>
        /// Camera rigs made by InstantiateGift. They are marked DontDestroyOnLoad, so OnDestroy
        /// must destroy them here.
        /// </summary>
        private List<GameObject> m_instancesCamerasDailyGift = new List<GameObject>();

        private DailyGiftPrize m_instanceDailyGiftPrize;

        /// <summary>
        /// Holds the next free index in m_prizesInfo. After Start it is the count used to pick the
        /// Show{n}Prize clip, and it is never reset.
        /// </summary>
        private int m_numberPrizes;

        private System.Action m_callback;

        public static bool isDailyGiftAvailable()
        {
            // There is no gift before the first play. A missing value reads as -1 and counts as
            // never claimed. Otherwise the gift returns once 24 hours have passed: a gift claimed
            // at 10:00 is still unavailable at 09:59 the next day (23.98 h) and available from
            // 10:00. A stored value that is not a number makes long.Parse throw.
            if (Configuration.playCount >= 1)
            {
                long num = long.Parse(FilePlayerPrefs.GetString("next_daily_gift_datetime", "-1"));
                if (num == -1L || (DateTime.Now - new DateTime(num)).TotalHours >= 24.0)
                {
                    return true;
                }
            }
            return false;
        }

        private static void SetNextDayDailyGift()
        {
            FilePlayerPrefs.SetString("next_daily_gift_datetime", DateTime.Now.Ticks.ToString());
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // Works on a copy of the prefab, and OnDestroy destroys that copy's GameObject.
            this.m_instanceDailyGiftPrize = UnityEngine.Object.Instantiate<DailyGiftPrize>(this.m_dailyGiftPrize);
            int currentDay = this.m_instanceDailyGiftPrize.currentDay;

            string dayWithPrefix = string.Empty;
            // Days 0 to 4 map to analytics labels, and any other day logs an empty label.
            switch(currentDay) {
            case 0:
                dayWithPrefix = "First_Day";
                break;
            case 1:
                dayWithPrefix = "Second_Day";
                break;
            case 2:
                dayWithPrefix = "Third_Day";
                break;
            case 3:
                dayWithPrefix = "Fourth_Day";
                break;
            case 4:
                dayWithPrefix = "Fifth_Day";
                break;
            }

            AnalyticsEventSender.Instance.LogEvent("daily_gift", "day", dayWithPrefix);
            this.m_instanceDailyGiftPrize.GetPrize(currentDay).Init();


            Color color = new Color(1f, 1f, 1f, 0.5f);
            // Each slot shows a 1-based day number. Days before currentDay get the complete icon
            // and half alpha; with currentDay 2, slots 0 and 1 are marked. A random-board prize
            // whose board is not available switches to the alternative sprite.
            for (int i = 0; i < this.m_objectDay.Length; i++)
            {
                this.m_objectDay[i].m_iconComplete.SetActive(i < currentDay);
                this.m_objectDay[i].m_dayText.SetIdString("global_day_lbl", new object[]
                {
                    i + 1
                });
                DailyGiftPrize.Prize prize = this.m_instanceDailyGiftPrize.GetPrize(i);
                if (prize.boardRandom.active && !this.m_instanceDailyGiftPrize.GetPrize(i).IsBoardAvailable())
                {
                    this.m_objectDay[i].iconImage.sprite = this.m_objectDay[i].iconAlternative;
                }
                if (i < currentDay)
                {
                    this.m_objectDay[i].iconImage.color = color;
                }
            }
            this.SetIconPrizes(this.m_instanceDailyGiftPrize.GetPrize());           
            // The clip name depends on how many slots SetIconPrizes filled, e.g. a coin prize plus
            // one product gives "Show2Prize".
            this.m_animatorShowPrizes.Play(string.Format("Show{0}Prize", this.m_numberPrizes));
            this.m_callback = base.GetObjectExtra<System.Action>("callback", null);
        }

        public void SkipButtonOnClick()
        {
            // Passes m_skipSpeed (2 unless set in the Inspector) to the Animator's "speed"
            // parameter.
            this.m_animatorShowPrizes.SetFloat("speed", this.m_skipSpeed);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < this.m_instancesCamerasDailyGift.Count; i++)
            {
                UnityEngine.Object.Destroy(this.m_instancesCamerasDailyGift[i]);
            }
            if (this.m_instanceDailyGiftPrize != null)
            {
                UnityEngine.Object.Destroy(this.m_instanceDailyGiftPrize.gameObject);
            }
        }

        public override void OnCancel()
        {
            // Cancelling claims the gift exactly as accepting does.
            base.OnCancel();
            this.AcceptButtonOnClick();
        }

        public void SetIconPrizes(DailyGiftPrize.Prize prize)
        {
            // Only the first currency entry is read. Each prize with a nonzero quantity takes the
            // next slot at m_numberPrizes, so m_prizesInfo needs as many entries as there are such
            // prizes. Zero-quantity entries take no slot.
            DailyGiftPrize.CurrencyPrize currencyPrize = prize.currencyPrize[0];

            if (prize.currencyPrize[0].quantity != 0)
            {
                BusPrize busPrize = this.m_dailyGiftObjectsPrizes.GetPrize(currencyPrize.currency.ToString());

                this.InstantiateGift(this.m_prizesInfo[this.m_numberPrizes].icon, busPrize.gObject, busPrize.positionLocal, busPrize.rotationLocal, busPrize.scaleLocal);
                this.m_prizesInfo[this.m_numberPrizes].quantityText.text = currencyPrize.quantity.ToString();
                this.m_numberPrizes++;
            }

            for (int i = 0; i < prize.products.Length; i++)
            {
                DailyGiftPrize.ProductPrize productPrize = prize.products[i];

                if (productPrize.quantity != 0)
                {
                    BusPrize busPrize = this.m_dailyGiftObjectsPrizes.GetPrize(productPrize.productId.ToString());

                    this.InstantiateGift(this.m_prizesInfo[this.m_numberPrizes].icon, busPrize.gObject, busPrize.positionLocal, busPrize.rotationLocal, busPrize.scaleLocal);
                    this.m_prizesInfo[this.m_numberPrizes].quantityText.text = productPrize.quantity.ToString();
                    this.m_numberPrizes++;
                }
            }

            //Random board
            if (prize.boardRandom.active)
            {
                BusPrize busPrize = null;                
                // An empty boardId shows the coin model with the alternative quantity, and takes
                // no slot when that quantity is 0. A set boardId shows the board model and hides
                // the slot's quantity instead.
                if (prize.boardRandom.boardId.Equals(string.Empty))
                {
                    if (prize.boardRandom.prizeAlternative.quantity != 0)
                    {
                        busPrize = this.m_dailyGiftObjectsPrizes.GetPrize(Store.CurrencyType.virtualCoin.ToString());
                        this.m_prizesInfo[this.m_numberPrizes].quantityText.text = prize.boardRandom.prizeAlternative.quantity.ToString();
                    }
                }else
                {
                    busPrize = this.m_dailyGiftObjectsPrizes.GetPrize(prize.boardRandom.boardId);
                    this.m_prizesInfo[this.m_numberPrizes].DisableQuantityContent();
                }

                if (busPrize != null)
                {
                    this.InstantiateGift(this.m_prizesInfo[this.m_numberPrizes].icon, busPrize.gObject, busPrize.positionLocal, busPrize.rotationLocal, busPrize.scaleLocal);
                    this.m_numberPrizes++;
                }
            }
        }

        public void InstantiateGift(RawImage renderUI, GameObject obj, Vector3 localPosition, Vector3 localRotation, Vector3 localScale)
        {
            // Each rig is placed 200 units further along x than the one before it (0, 200, 400...)
            // at height 500.
            GameObject baseDailyGift = UnityEngine.Object.Instantiate<GameObject>(this.m_cameraBaseDailyGift, new Vector3((float)(this.m_instancesCamerasDailyGift.Count * 200), 500f, 0f), Quaternion.identity);
            Transform pivot = baseDailyGift.transform.Find("Pivot");
            GameObject gObj = UnityEngine.Object.Instantiate<GameObject>(obj);
            // The model is parented under the rig's "Pivot" child, so destroying the rig in
            // OnDestroy removes the model too. The given rotation is read as Euler angles.
            gObj.transform.SetParent(pivot);
            gObj.transform.localPosition = localPosition;
            gObj.transform.localRotation = Quaternion.Euler(localRotation);
            gObj.transform.localScale = localScale;
            gObj.SetLayerRecursive(LayerMask.NameToLayer("UI3D"));

            // Particle-system children of the model are deactivated before it is rendered.
            ParticleSystem[] pSystems = gObj.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pSystems.Length; i++)
            {
                pSystems[i].gameObject.SetActive(false);
            }

            // Each rig renders into its own 512x512 ARGB32 texture with a 16-bit depth buffer,
            // which the slot's RawImage then displays.
            RenderTexture renderTexture = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGB32);            
            baseDailyGift.GetComponentInChildren<Camera>().targetTexture = renderTexture;
            renderUI.texture = renderTexture;
            UnityEngine.Object.DontDestroyOnLoad(baseDailyGift);
            this.m_instancesCamerasDailyGift.Add(baseDailyGift);
        }

        public void AcceptButtonOnClick()
        {
            // inputActive is cleared first, so a second press or cancel does nothing. The stored
            // claim time makes isDailyGiftAvailable return false for the next 24 hours.
            if (base.inputActive)
            {
                base.inputActive = false;
                SoundManager.Instance.PlayButtonGeneric();                
                this.m_instanceDailyGiftPrize.Claimed();
                Messenger.Broadcast(BusEvent.NotificationEvents.DailyGift);
                SetNextDayDailyGift();
                GUIManager.instance.BackUI(this.m_callback, false);

                Messenger.Broadcast<int>(BusEvent.DailyGifts.DailyGiftClaimed, this.m_instanceDailyGiftPrize.currentDay + 1);//1-based
            }
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            // Plays ShowCurrentDay on the slot whose index equals currentDay. If currentDay falls
            // outside the slots, no clip plays.
            int currentDay = this.m_instanceDailyGiftPrize.currentDay;

            for (int i = 0; i < this.m_objectDay.Length; i++)
            {
                if (currentDay == i)
                {
                    this.m_objectDay[i].objDayAnimation.Play("ShowCurrentDay");
                    break;
                }
            }
        }

        public override void CloseGUI() {
            base.CloseGUI();
        }

        
        /// <summary>
        /// Serialized slot on the day track, indexed by day from 0.
        /// </summary>
        [Serializable]
        private class ObjectDay
        {
            [SerializeField]
            public Animator objDayAnimation;

            [SerializeField]
            public StringTMSettings m_dayText;

            [SerializeField]
            public GameObject m_iconComplete;

            [SerializeField]
            public Image iconImage;

            [SerializeField]
            public Sprite iconAlternative;            
        }

        /// <summary>
        /// Serialized slot that shows one prize: its render image and its quantity text.
        /// </summary>
        [Serializable]
        private class PrizeInfo
        {
            [SerializeField]
            public RawImage icon;

            [SerializeField]
            public Text quantityText;

            [SerializeField]
            public GameObject quantityTextContent;

            /// <summary>
            /// Makes every Graphic under quantityTextContent fully transparent instead of
            /// deactivating it, so those objects stay active but cannot be seen.
            /// </summary>
            public void DisableQuantityContent() {
                Graphic[] graphs = this.quantityTextContent.GetComponentsInChildren<Graphic>();

                for (int i = 0; i < graphs.Length; i++) {
                    graphs[i].color = new Color(1,1,1,0);
                }
            }
        }
    }
}
