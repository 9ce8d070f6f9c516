using UnityEngine;

using AOT;

namespace AudienceNetwork
{
    /// <summary>
    /// Size of the ad banner to request.
    /// </summary>
    public enum AdSize
    {
        /// <value>
        /// A 320 x 50 ad banner size.
        /// </value>
        BANNER_HEIGHT_50 = 0,

        /// <value>
        /// A 320 x 90 ad banner size.
        /// </value>
        BANNER_HEIGHT_90 = 1,

        /// <value>
        /// A 300 x 250 ad banner size.
        /// </value>
        RECTANGLE_HEIGHT_250 = 2,
    }

    /// <summary>
    /// Position on the screen to place the ad banner.
    /// </summary>
    public enum AdPosition
    {
        /// <value>
        /// Manual position of the ad banner.
        /// </value>
        CUSTOM = 0,

        /// <value>
        /// Position ad banner to top of screen.
        /// </value>
        TOP = 1,

        /// <value>
        /// Position ad banner to bottom of screen.
        /// </value>
        BOTTOM = 2,
    }

    /// <summary>
    /// An event handler to receive notifications of events for Ad Banners.
    /// </summary>
    public delegate void FBAdViewBridgeCallback();

    /// <summary>
    /// An event handler to receive notifications of errors for Ad Banners.
    /// </summary>
    public delegate void FBAdViewBridgeErrorCallback(string error);

    /// <summary>
    /// An event handler to receive notifications of errors for Ad Banners.
    /// </summary>
    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);

    /// <summary>
    /// An event handler to receive notifications of events for Ad Banners.
    /// </summary>
    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
