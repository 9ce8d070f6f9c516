using UnityEngine;

using AOT;

namespace AudienceNetwork
{
  /// <summary>
  /// An event handler to receive notifications of events for Interstitial Ads.
  /// </summary>
  public delegate void FBInterstitialAdBridgeCallback();

  /// <summary>
  /// An event handler to receive notifications of errors for Interstitial Ads.
  /// </summary>
  public delegate void FBInterstitialAdBridgeErrorCallback(string error);

  /// <summary>
  /// An event handler to receive notifications of errors for Interstitial Ads.
  /// </summary>
  internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);

  /// <summary>
  /// An event handler to receive notifications of events for Interstitial Ads.
  /// </summary>
  internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}
