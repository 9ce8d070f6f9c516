/*
 * Forwards Firebase Messaging token and message events, subscribed in Start, to two public Action
 * fields. Each handler does nothing when its field has no listener.
 */
using System;
using UnityEngine;
using Firebase.Messaging;

public class FirebaseCloudMessagingManager : MonoBehaviour
{
	public Action<MessageReceivedEventArgs> OnMessageReceived;
	public Action<TokenReceivedEventArgs> OnTokenReceived;

	private void Start()
	{
		FirebaseMessaging.TokenReceived += OnTknReceived;
		FirebaseMessaging.MessageReceived += OnMsgReceived;
	}

	void OnTknReceived(object sender, TokenReceivedEventArgs token)
	{
		Debug.Log("=============== TOKEN received");

		if (OnTokenReceived != null)
		{
			OnTokenReceived(token);
		}
	}

	void OnMsgReceived(object sender, MessageReceivedEventArgs e)
	{
		if (OnMessageReceived != null)
		{
			OnMessageReceived(e);
		}
	}
}
