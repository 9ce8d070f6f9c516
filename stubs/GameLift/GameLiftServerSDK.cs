// Stand-in for the GameLift server SDK's namespace (GameLiftServerSDK, Amazon GameLift's Unity server plugin). The
// game's server start (src/GameLiftServerInit.cs) imports the namespace but calls nothing in it: its Init and
// player-session methods are empty, so there is nothing to carry out here. The type below only holds the namespace.
namespace GameLiftServerSDK
{
    /// <summary>The SDK's entry class; the game calls none of its members.</summary>
    public static class GameLiftServerAPI
    {
    }
}
