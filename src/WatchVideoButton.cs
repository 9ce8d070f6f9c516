/*
 * Provides a click handler for a UI button; its body is empty.
 */
using UnityEngine;
using UI;
using AlbeTix;
using BR;

public class WatchVideoButton : MonoBehaviour {

	public void WatchAdsOnClick()
    {
    }
}
