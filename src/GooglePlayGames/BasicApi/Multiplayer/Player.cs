/*
 * Hands a player's display name, ID and avatar URL to PlayGamesUserProfile; only code in this
 * assembly can construct one.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Player : PlayGamesUserProfile
    {
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
