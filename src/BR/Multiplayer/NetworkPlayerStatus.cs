/*
 * Stages of a networked player's session, from connecting through scene and map loading to play,
 * plus end states, each held in one byte.
 */
namespace BR.Multiplayer
{
    
    public enum NetworkPlayerStatus : byte
    {
        Connecting,
        Connected,
        ReadyToPlay,
        LoadingGameScene,
        LoadedGameScene,
        LoadingGameMap,
        LoadedGameMap,
        SpawningCharacters,
        Initialized,
        Playing,
        GameOver,
        Disconnected,
        TimedOut,
    }
}
