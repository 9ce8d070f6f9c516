using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timers of the limited-time offers (starter packs, discounted coin packs). An offer runs once:
/// started, it ends when its duration has passed or when it is removed (bought), and never comes
/// back. The end time is saved in FilePlayerPrefs, so the countdown goes on between sessions.
/// Broadcasts OfferEvents.OfferEnds once when a running offer's time is up.
/// </summary>
public class OfferManager : Singleton<OfferManager>
{
    [Serializable]
    public class Offer
    {
        /// <summary>
        /// Offer id; for the product offers it is the product id, e.g. "starterpack1".
        /// </summary>
        public string id;
        /// <summary>
        /// Minutes the offer lasts once started.
        /// </summary>
        public double duration = 24 * 60;
    }

    private const string kFinishKey = "offer_finish_";
    private const string kRemovedKey = "offer_removed_";

    /// <summary>
    /// The offers that exist before anything starts them (the others are started with a duration).
    /// </summary>
    [SerializeField]
    private List<Offer> m_offers = new List<Offer>();

    /// <summary>
    /// Started offers whose end was already broadcast, or had passed before this session's first
    /// check (those end silently: the screens read OfferFinished when they open).
    /// </summary>
    private HashSet<string> m_endBroadcast = new HashSet<string>();
    private bool m_firstCheckDone;
    private float m_nextCheck;

    public List<Offer> offers
    {
        get { return m_offers; }
    }

    public Offer GetOffer(string offerId)
    {
        return m_offers.Find(x => x.id == offerId);
    }

    /// <summary>
    /// Started at some time (running or finished since).
    /// </summary>
    public bool IsInitialized(string offerId)
    {
        return FilePlayerPrefs.HasKey(kFinishKey + offerId);
    }

    /// <summary>
    /// Removed, or started and its time is up. An offer never started is not finished.
    /// </summary>
    public bool OfferFinished(string offerId)
    {
        if (FilePlayerPrefs.GetBool(kRemovedKey + offerId, false))
            return true;
        return IsInitialized(offerId) && TimeToFinish(offerId).Ticks <= 0;
    }

    /// <summary>
    /// Starts the offer's countdown; an offer already started keeps its end time. durationMinutes
    /// below zero takes the duration of the offer in the list; an offer not in the list needs one.
    /// </summary>
    public void StartOffer(string offerId, double durationMinutes = -1)
    {
        if (string.IsNullOrEmpty(offerId) || IsInitialized(offerId) || OfferFinished(offerId))
            return;

        if (durationMinutes < 0)
        {
            Offer offer = GetOffer(offerId);
            if (offer == null)
            {
                Debug.LogWarningFormat("OfferManager: no duration for offer {0}", offerId);
                return;
            }
            durationMinutes = offer.duration;
        }
        FilePlayerPrefs.SetLong(kFinishKey + offerId, DateTime.Now.AddMinutes(durationMinutes).Ticks);
        FilePlayerPrefs.Save();
    }

    /// <summary>
    /// Ends the offer for good (e.g. its product was bought), whatever time it had left.
    /// </summary>
    public void RemoveOffer(string offerId)
    {
        if (string.IsNullOrEmpty(offerId))
            return;
        FilePlayerPrefs.SetBool(kRemovedKey + offerId, true);
        FilePlayerPrefs.Save();
    }

    /// <summary>
    /// The offers for a product that are not finished (waiting to start or running): those whose
    /// id begins with productId, e.g. "starterpack" finds "starterpack1" and "starterpack2".
    /// </summary>
    public List<string> FindOffers(string productId)
    {
        var result = new List<string>();
        if (string.IsNullOrEmpty(productId))
            return result;

        foreach (string offerId in KnownOffers())
        {
            if (offerId.StartsWith(productId, StringComparison.Ordinal) && !OfferFinished(offerId) && !result.Contains(offerId))
                result.Add(offerId);
        }
        return result;
    }

    /// <summary>
    /// Time left of a started offer (negative once it is up); the whole duration while it waits to
    /// start; zero for an unknown offer.
    /// </summary>
    public TimeSpan TimeToFinish(string offerId)
    {
        if (IsInitialized(offerId))
            return new DateTime(FilePlayerPrefs.GetLong(kFinishKey + offerId, 0)) - DateTime.Now;
        Offer offer = GetOffer(offerId);
        return offer != null ? TimeSpan.FromMinutes(offer.duration) : TimeSpan.Zero;
    }

    /// <summary>
    /// Coroutine for a countdown label: calls tick with the time left every second while the offer
    /// runs, and a last time with zero when it is finished.
    /// </summary>
    public IEnumerator UpdateTimer(string offerId, Action<TimeSpan> tick)
    {
        while (!OfferFinished(offerId))
        {
            if (tick != null)
                tick(TimeToFinish(offerId));
            yield return new WaitForSecondsRealtime(1f);
        }
        if (tick != null)
            tick(TimeSpan.Zero);
    }

    private IEnumerable<string> KnownOffers()
    {
        foreach (Offer offer in m_offers)
        {
            if (offer != null && !string.IsNullOrEmpty(offer.id))
                yield return offer.id;
        }
        // Offers started with their own duration are known by their saved end time.
        foreach (string key in FilePlayerPrefs.GetAllKeys())
        {
            if (key.StartsWith(kFinishKey, StringComparison.Ordinal))
                yield return key.Substring(kFinishKey.Length);
        }
    }

    private void Update()
    {
        // Once a second is enough for offers counted in minutes.
        if (Time.unscaledTime < m_nextCheck)
            return;
        m_nextCheck = Time.unscaledTime + 1f;

        foreach (string offerId in new List<string>(KnownOffers()))
        {
            if (m_endBroadcast.Contains(offerId) || !OfferFinished(offerId))
                continue;
            m_endBroadcast.Add(offerId);
            // A removed (bought) offer has no end to announce.
            if (m_firstCheckDone && !FilePlayerPrefs.GetBool(kRemovedKey + offerId, false))
                Messenger.Broadcast<string>(BusEvent.OfferEvents.OfferEnds, offerId);
        }
        m_firstCheckDone = true;
    }
}
