/*
 * Sets up Audience Network for the ad wrapper. Initialize casts the generic parameters and
 * registers each listed test device with AdSettings.
 */
using AudienceNetwork;

namespace AlbeTix.Ads.Facebook
{
    public class FacebookWrapperParameters : AdCompanyWrapperParameters
    {
		public string[] TestDevices { get; set; }
    }

    public class FacebookWrapper : AdCompanyWrapper
    {
        private FacebookWrapperParameters m_parameters;

		public override void Initialize(AdCompanyWrapperParameters parameters = null) {
			// The cast throws if parameters of another type are passed.
			this.m_parameters = (FacebookWrapperParameters) parameters;

			this.SetTestDevices (m_parameters.TestDevices);
		}

		public void SetTestDevices(string[] devices) {
			foreach (string device in devices) {
				AdSettings.AddTestDevice (device);
			}
		}
		
		
    }
}
