/*
 * Plain settings object holding a game start timeout, per-format ad enable flags, ad timings and a
 * load-from-start flag.
 */
namespace AlbeTix
{
    public class GeneralConfig
    {
        public GeneralConfig() { }

        public int StartGameTimeoutSeconds { get; set; }

        public bool InterstitialEnabled { get; set; }
        public bool RewardedVideoEnabled { get; set; }
        public bool BannerEnabled { get; set; }

        public int InterstitialTimeSeconds { get; set; }
        public int RewardedVideoTimeSeconds { get; set; }

        public bool AlwaysLoadFromStart { get; set; }
    }
}
