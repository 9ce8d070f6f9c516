/*
 * Contract for a remote configuration backend that is set up through Init with parameters.
 * OnFetchCompleted and Fetched expose the fetch status, and the typed getters take fallback
 * defaults.
 */
using System;

namespace AlbeTix
{
    public interface BxRemoteConfigImpl
    {
        void Init(RemoteConfigInitParameters parameters);
        Action OnFetchCompleted { get; set; }
        int GetIntProperty(string property, int defaultValue);
        string GetStringProperty(string property, string defaultValue);
        string GetCountryCode();
        string GetCrossPromotionString();
        bool IsCrosspromotionEnabled();
        bool Fetched { get; }
    }
}
