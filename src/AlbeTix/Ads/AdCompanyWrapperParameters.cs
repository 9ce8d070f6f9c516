namespace AlbeTix.Ads
{
    /// <summary>
    /// Base of the settings each ad network's wrapper takes in Initialize.
    /// </summary>
    public class AdCompanyWrapperParameters
    {
    }
}
