/*
 * Decides when a one-time IAP push is shown and keeps per-offer end times, all persisted through
 * FilePlayerPrefs, with -1 meaning no stored value. StartTimer marks the push logic initialized
 * and stores a next-show time four hours ahead. ShowPush needs the session play count to reach a
 * threshold, and ShowPushIAP shows only once, saving that flag and stepping a saved index through
 * the push settings. Each OfferSetting keeps its own end time under a key built from its product
 * id.
 */
using System;
using UnityEngine;

public class PushUtils : MonoBehaviour
{
    [SerializeField]
    private int m_numberRunToShow;
    [SerializeField]
    private OfferSetting[] m_offersPush;
    [SerializeField]
    private PushSettings[] m_pushIap;
    /// <summary>
    /// Hours added to the current time when no next-show time is stored yet.
    /// </summary>
    private double m_timeInvertalPushIap = 4;
    [SerializeField]
    public System.DateTime m_nextShowPushIAP;
    private bool m_isInitializedPushIAP;
    private bool m_isAvailablePushIAP;
    private bool m_isShowedPushIAP;

    protected const string NextShowPushIAPId = "nextshow_pushiap";
    protected const string IsShowedPushIAPId = "isshowed_pushiap";

    private static bool isApplicationInit = false;

    /// <summary>
    /// Each call creates a new copy of the prefab, so callers should keep the returned instance
    /// instead of calling this again.
    /// </summary>
    public static PushUtils GetInstante()
    {
        return Instantiate(Resources.Load<PushUtils>("StarterPack/PushUtils"));
    }

    private void Awake()
    {
    }

    /// <summary>
    /// True until the timer is initialized; after that, true only while m_isAvailablePushIAP is
    /// set.
    /// </summary>
    public bool PushAvailable()
    {
        if (!m_isInitializedPushIAP || m_isAvailablePushIAP)
            return true;
        return false;
    }

    public void ShowPush()
    {
        // The session play count must reach m_numberRunToShow. With 3 required, the third play is
        // the first that can show the push.
        if (Configuration.playCountSession < m_numberRunToShow)
            return;

        ShowPushIAP();
    }

    public bool OfferFinished(string productId)
    {
        return false;
    }

    public bool OfferAvailable(string productId)
    {
        // An offer counts as available until its product is bought in the inventory.
        return !BR.Store.BusInventory.Instance.FindProduct(productId).IsBought();
    }

    private OfferSetting GetOffer(string productId)
    {
        foreach (OfferSetting offer in m_offersPush)
            if (offer.productId == productId)
                return offer;
        return null;
    }

    private void InitPushIAP()
    {
        long value = FilePlayerPrefs.GetLong(NextShowPushIAPId, -1);
        if (value != -1)
        {
            m_isInitializedPushIAP = true;
            m_nextShowPushIAP = new System.DateTime(value);
            if ((m_nextShowPushIAP - DateTime.Now).Ticks > 0)
                m_isAvailablePushIAP = false;
            m_isShowedPushIAP = FilePlayerPrefs.GetBool(IsShowedPushIAPId, m_isShowedPushIAP);
        }
    }

    /// <summary>
    /// Runs once: later calls return early, so the next-show time is set only on first use.
    /// </summary>
    public void StartTimer()
    {
        if (m_isInitializedPushIAP)
            return;
        m_isInitializedPushIAP = true;

        SetNextShowPushIAP();
    }

    /// <summary>
    /// Shows at most once, because the showed flag is set and saved before returning and every
    /// later call returns false.
    /// </summary>
    private bool ShowPushIAP()
    {
        if (m_isShowedPushIAP)
            return false;
        PushSettings pushIAPDatas = m_pushIap[GetIdPushIAPToShow()];
        m_isShowedPushIAP = true;
        FilePlayerPrefs.SetBool(IsShowedPushIAPId, m_isShowedPushIAP);
        SetNextShowPushIAP();
        return m_isShowedPushIAP;
    }

    /// <summary>
    /// A stored time wins over a new one, so repeated calls keep the first next-show time instead
    /// of moving it later; the result is written back as ticks.
    /// </summary>
    private void SetNextShowPushIAP()
    {
        if (!m_isInitializedPushIAP)
            return;
        long nextTicks = FilePlayerPrefs.GetLong(NextShowPushIAPId, -1);
        if (nextTicks == -1)
        {
            m_nextShowPushIAP = DateTime.Now.AddHours(m_timeInvertalPushIap);
        }
        else
        {
            m_nextShowPushIAP = new System.DateTime(nextTicks);
        }
        FilePlayerPrefs.SetLong(NextShowPushIAPId, m_nextShowPushIAP.Ticks);
    }

    private void ResetShowedPushIAP()
    {
        m_isShowedPushIAP = false;
        FilePlayerPrefs.SetBool(IsShowedPushIAPId, m_isShowedPushIAP);
    }

    /// <summary>
    /// Returns the saved index and advances it. Once past the end it returns 0 without advancing,
    /// so with two settings the order is 0, 1, 0, 0 and so on.
    /// </summary>
    private int GetIdPushIAPToShow()
    {
        int id = FilePlayerPrefs.GetInt("NextPushIapIndex", 0);
        if (id < m_pushIap.Length)
        {
            FilePlayerPrefs.SetInt("NextPushIapIndex", id + 1);
            return id;
        }
        else if (m_pushIap.Length > 0)
        {
            return 0;
        }
        return -1;
    }

    [Serializable]
    public class OfferSetting
    {
        public string productId;
        public double durationHours = 24;

        public DateTime finishDate;
        public bool offerInitialized;

        /// <summary>
        /// Reads the saved end time for this product and marks the offer started only when one
        /// exists.
        /// </summary>
        internal void Init()
        {
            long value = FilePlayerPrefs.GetLong(starterPackDurationId, -1);
            if (value != -1)
            {
                finishDate = new System.DateTime(value);
                offerInitialized = true;
            }
        }

        /// <summary>
        /// Starts only once: the end time becomes now plus durationHours (24 by default) and is
        /// saved as ticks.
        /// </summary>
        internal void StartOffer()
        {
            if (offerInitialized)
                return;
            offerInitialized = true;
            finishDate = DateTime.Now.AddHours(durationHours);
            FilePlayerPrefs.SetLong(starterPackDurationId, finishDate.Ticks);
        }

        /// <summary>
        /// Until Init or StartOffer sets it, finishDate holds the earliest DateTime, so the offer
        /// reads as finished.
        /// </summary>
        public bool OfferFinished()
        {
            if (TimeToFinishOffer().Ticks <= 0)
                return true;
            return false;
        }

        public bool IsAvailable()
        {
            if (OfferFinished())
                return false;
            bool enabled = false;
            return enabled;
        }

        public TimeSpan TimeToShowOffer()
        {
            return finishDate - DateTime.Now;
        }

        public TimeSpan TimeToFinishOffer()
        {
            return finishDate - DateTime.Now;
        }

        /// <summary>
        /// Save key for this offer's end time: "duration" followed by the product id.
        /// </summary>
        private string starterPackDurationId
        {
            get { return "duration" + productId; }
        }
    }

    [Serializable]
    public class PushSettings
    {
        [Header("Product Settings")]
        public string productId;
        public int guiType;
        public int guiIndex = -1;
    }
}
