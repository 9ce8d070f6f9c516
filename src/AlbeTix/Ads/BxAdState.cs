/*
 * Lists the states of a single ad, including retrying and reaching its failure limit.
 */
namespace AlbeTix.Ads
{

    public enum BxAdState
    {
        Uninitialized,
        Loading,
        Loaded,
        Failed,
        Showing,
        Closed,
        Retrying,
        MaxFailsReached,
    }
}
