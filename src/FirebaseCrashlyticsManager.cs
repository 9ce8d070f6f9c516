/*
 * Turns on Crashlytics crash collection when the component starts.
 */
using UnityEngine;
using Firebase.Crashlytics;

public class FirebaseCrashlyticsManager : MonoBehaviour
{
	private void Start()
	{
		Crashlytics.IsCrashlyticsCollectionEnabled = true;
	}
}
