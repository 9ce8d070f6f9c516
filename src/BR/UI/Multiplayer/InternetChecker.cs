using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace BR.UI.Multiplayer
{
	/// <summary>
	/// Tells the lobby whether it can go online and whether the connection is good enough to race.
	/// With the device offline the answer is no at once. Otherwise it asks the matchmaking server
	/// (its URL from the remote settings, else the one set here): any answer means a connection,
	/// and an answer within the good-connection time means a good one. With no URL to ask, the
	/// device's reachability alone answers.
	/// </summary>
	public class InternetChecker : MonoBehaviour
	{
		[SerializeField] private string m_url = string.Empty;
		[SerializeField] private int m_timeoutSeconds = 5;
		[SerializeField] private float m_goodConnectionSeconds = 1f;

		public IEnumerator GetInternetStatus(Action<bool, bool> callback)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				callback(false, false);
				yield break;
			}

			string url = AlbeTix.BxRemoteConfig.instance.GetStringProperty("multiplayer_matchmaking_url", m_url);
			if (string.IsNullOrEmpty(url))
			{
				callback(true, true);
				yield break;
			}

			float startTime = Time.realtimeSinceStartup;
			using (UnityWebRequest request = UnityWebRequest.Head(url))
			{
				request.timeout = m_timeoutSeconds;
				yield return request.SendWebRequest();

				// An HTTP error still came from the server, so only a network error means no
				// connection.
				bool hasConnection = !request.isNetworkError;
				bool goodConnection = hasConnection && Time.realtimeSinceStartup - startTime <= m_goodConnectionSeconds;
				callback(hasConnection, goodConnection);
			}
		}
	}
}
