// Stand-in for the Google Play Games plugin's basic types (GooglePlayGames.BasicApi): client configuration and enums.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    /// <summary>Values above zero are successes (CommonTypesUtil in src relies on that).</summary>
    public enum ResponseStatus
    {
        Success = 1,
        InternalError = -2,
        NotAuthorized = -3
    }

    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.m_enableSavedGames;
        }

        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            internal bool m_enableSavedGames;

            public Builder EnableSavedGames()
            {
                m_enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
