/*
 * Example menu whose button asks the Facebook SDK to refresh the current access token, with the
 * result going to HandleResult.
 */
namespace Facebook.Unity.Example
{
    using UnityEngine;
    internal class AccessTokenMenu : MenuBase
    {
        protected override void GetGui()
        {
            if (this.Button("Refresh Access Token"))
            {
                FB.Mobile.RefreshCurrentAccessToken(this.HandleResult);
            }
        }
    }
}
