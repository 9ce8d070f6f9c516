/*
 * Fetches a URL's body as a string on a background thread and passes it to a callback.
 * StartHttpWebRequest starts a coroutine on the given MonoBehaviour, and that coroutine starts the
 * thread. It then yields once per frame until the thread ends and calls the callback on Unity's
 * main thread. Each request first installs a certificate validation callback for the whole
 * process.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Threading;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

class NetworkUtils
{
	public static void StartHttpWebRequest(MonoBehaviour coroutineHolder,string url, Action<string> callback, int timeout = 45000)
	{
		coroutineHolder.StartCoroutine(HttpWebRequestRoutine(url, callback, timeout));
	}

	static IEnumerator HttpWebRequestRoutine(string url, Action<string> callback, int timeout)
	{
		string response = string.Empty;
		// The lambda writes to the captured local, so the coroutine reads the thread's result once
		// IsAlive turns false.
		Thread th = new Thread(() => HttpWebRequest(url, out response, timeout));
		th.Start();

		while (th.IsAlive)
		{
			yield return null;
		}

		if (callback != null)
		{
			callback(response);
		}
	}

	static void HttpWebRequest(string url, out string response, int timeout)
	{
		ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
		request.Timeout = timeout;

		try
		{
			var httpResponse = (HttpWebResponse)request.GetResponse();

			var responseStream = httpResponse.GetResponseStream();
			var streamReader = new System.IO.StreamReader(responseStream);
			response = streamReader.ReadToEnd();
		}
		catch (Exception)
		{
			// Timeouts, HTTP errors and read failures all end up as an empty string.
			response = string.Empty;
		}
	}

	static bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
	{
		bool isOk = true;
		// Any error other than a chain error, such as a name mismatch or a missing certificate,
		// rejects the connection at once.
		if ((sslPolicyErrors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None)
		{
			return false;
		}
		// If there are errors in the certificate chain,
		// look at each error to determine the cause.
		if (sslPolicyErrors != SslPolicyErrors.None)
		{
			for (int i = 0; i < chain.ChainStatus.Length; i++)
			{
				// Every status other than unknown revocation starts a full online rebuild of the
				// chain, and isOk becomes false if any rebuild fails.
				if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
				{
					chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
					chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
					chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
					bool chainIsValid = chain.Build((X509Certificate2)certificate);
					if (!chainIsValid)
					{
						isOk = false;
					}
				}
			}
		}
		return isOk;
	}
}
