/*
 * Declares the native ad callback delegates and the native ad kinds. The public delegates carry no
 * identifier, while the internal ones also pass an int unique ID with each event.
 */
namespace AudienceNetwork
{
    using UnityEngine;

    using AOT;

    public delegate void FBNativeAdBridgeCallback();

    public delegate void FBNativeAdBridgeErrorCallback(string error);

    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);

    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);

    internal enum NativeAdType
    {
        NativeAd,
        NativeBannerAd
    }
}
