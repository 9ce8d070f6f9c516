/*
 * Ad placement keys numbered 0 to 8, with None last.
 */
namespace AlbeTix.Ads
{
    public enum AdPlacementId
    {
        Win,
        Loaded,
        Exit,
        MoreGames,
        Custom,
        Rewarded,
        Coins,
        Timer,
        None
    }
}
