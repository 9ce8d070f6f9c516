using System.Collections.Generic;
using AlbeTix;
using BR.Store;
using UnityEngine;

/// <summary>
/// The game's offers on top of OfferManager: offer durations from the server (BxRemoteConfig,
/// "offer_duration_&lt;id&gt;" in minutes) and the discounted coin-pack offers that the push popups
/// show ("iap_offer_packs": pack ids separated by ';', "iap_offer_duration": minutes).
/// </summary>
public class OfferBusManager : Singleton<OfferBusManager>
{
    /// <summary>
    /// Coin packs that can be pushed as an offer, in order; each needs an offerId (its discounted
    /// product) to be offered.
    /// </summary>
    [SerializeField]
    private string[] m_iapOfferPacks = new string[0];
    /// <summary>
    /// Minutes a coin-pack offer lasts.
    /// </summary>
    [SerializeField]
    private int m_iapOfferDuration = 24 * 60;

    private List<string> m_iapOffers = new List<string>();
    private int m_iapDuration;
    /// <summary>
    /// The durations of OfferManager's offers before the server values replaced them.
    /// </summary>
    private Dictionary<string, double> m_defaultDurations;
    private bool m_loaded;

    private void Start()
    {
        EnsureLoaded();
    }

    private void EnsureLoaded()
    {
        if (!m_loaded)
            LoadServerValues();
    }

    private void LoadServerValues()
    {
        m_loaded = true;
        SaveDefaults();
        BxRemoteConfig config = BxRemoteConfig.instance;
        if (config == null)
        {
            ApplyDefaults();
            return;
        }

        foreach (OfferManager.Offer offer in OfferManager.Instance.offers)
        {
            double duration;
            if (m_defaultDurations.TryGetValue(offer.id, out duration))
                offer.duration = config.GetIntProperty("offer_duration_" + offer.id, (int)duration);
        }

        m_iapDuration = config.GetIntProperty("iap_offer_duration", m_iapOfferDuration);
        m_iapOffers = new List<string>(config.GetStringProperty("iap_offer_packs", string.Join(";", m_iapOfferPacks)).Split(';'));
        m_iapOffers.RemoveAll(string.IsNullOrEmpty);
    }

    private void SaveDefaults()
    {
        if (m_defaultDurations != null)
            return;
        m_defaultDurations = new Dictionary<string, double>();
        foreach (OfferManager.Offer offer in OfferManager.Instance.offers)
            m_defaultDurations[offer.id] = offer.duration;
    }

    private void ApplyDefaults()
    {
        foreach (OfferManager.Offer offer in OfferManager.Instance.offers)
        {
            double duration;
            if (m_defaultDurations.TryGetValue(offer.id, out duration))
                offer.duration = duration;
        }
        m_iapDuration = m_iapOfferDuration;
        m_iapOffers = new List<string>(m_iapOfferPacks);
    }

    /// <summary>
    /// Sets the remote config default values for debug.
    /// </summary>
    public void DebugIgnoreServerValues()
    {
        m_loaded = true;
        SaveDefaults();
        ApplyDefaults();
    }

    public bool IsInitialized(string offerId)
    {
        return OfferManager.Instance.IsInitialized(offerId);
    }

    /// <summary>
    /// The offer with its duration (minutes), or null when there is no such offer.
    /// </summary>
    public OfferManager.Offer GetOffer(string offerId)
    {
        EnsureLoaded();
        return OfferManager.Instance.GetOffer(offerId);
    }

    /// <summary>
    /// Starts the discounted offer on a coin pack (once: a started offer keeps its end time).
    /// </summary>
    public void StartIAPOffer(string iapId)
    {
        EnsureLoaded();
        OfferManager.Instance.StartOffer(iapId, m_iapDuration);
    }

    /// <summary>
    /// The coin pack to push as an offer: the first configured pack that has a discounted product
    /// and whose offer has not finished (running or not started yet); null when there is none.
    /// </summary>
    public BusPackCoinsProduct IAPOffer()
    {
        EnsureLoaded();
        foreach (string packId in m_iapOffers)
        {
            BusPackCoinsProduct pack = BusInventory.Instance.FindProductIAP<BusPackCoinsProduct>(packId);
            if (pack == null || string.IsNullOrEmpty(pack.offerId) || BusInventory.Instance.FindProductIAP(pack.offerId) == null)
                continue;
            if (!OfferManager.Instance.OfferFinished(packId))
                return pack;
        }
        return null;
    }
}
