using UnityEngine;

using AOT;

namespace AudienceNetwork
{
  /// <summary>
  /// An event handler to receive notifications of events for Rewarded Video Ads.
  /// </summary>
  public delegate void FBRewardedVideoAdBridgeCallback();

  /// <summary>
  /// An event handler to receive notifications of errors for Rewarded Video Ads.
  /// </summary>
  public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

  /// <summary>
  /// An event handler to receive notifications of errors for Rewarded Video Ads.
  /// </summary>
  internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);

  /// <summary>
  /// An event handler to receive notifications of events for Rewarded Video Ads.
  /// </summary>
  internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);
}
