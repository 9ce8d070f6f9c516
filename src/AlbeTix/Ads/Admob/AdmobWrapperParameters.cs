/*
 * Admob-specific initialization parameters, adding a list of test device identifiers.
 */
namespace AlbeTix.Ads.Admob
{
    public class AdmobWrapperParameters : AdCompanyWrapperParameters
    {
        public string[] TestDevices { get; set; }

        public AdmobWrapperParameters() { }
    }
}
