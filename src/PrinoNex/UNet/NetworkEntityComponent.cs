/*
 * Base component that joins a network's listener list and accepts incoming messages by a shared
 * message id set in the inspector. Registering attaches to UNetwork.current without adding a
 * duplicate entry. Unregistering detaches and clears the reference, and it does nothing when no
 * network is set.
 */
using System;
using UnityEngine;

namespace PrinoNex.UNet
{
	public class NetworkEntityComponent : MonoBehaviour, INetworkEntity
	{
		private INetwork m_network;
		private string m_clientId = string.Empty;

		[SerializeField] private string m_sharedMessageId = string.Empty;

		#region INetworkEntity implementation

		public virtual INetwork network
		{
			get { return m_network; }
			set { m_network = value; }
		}

		protected UNetwork uNetwork
		{
			get { return (UNetwork)m_network; }
		}

		public virtual string clientId
		{
			get { return m_clientId; }
			set { m_clientId = value; }
		}

		public virtual string sharedMessageId
		{
			get { return m_sharedMessageId; }
			set { m_sharedMessageId = value; }
		}

		public bool isOwnedByThisClient
		{
			// With no network attached, the component counts as owned by this client.
			get { return m_network != null ? m_network.localClientId.Equals(clientId) : true; }
		}

		public virtual void RegisterToNetwork()
		{
			network = UNetwork.current;

			if(!network.listeners.Contains(this))
			{
				network.listeners.Add(this);
			}
		}

		public virtual void UnregisterToNetwork()
		{
			if(network == null)
				return;

			network.listeners.Remove(this);
			network = null;
		}

		public virtual void OnNetworkConnected(string clientId)
		{ }

		public virtual void OnNetworkDisconnected(string clientId)
		{ }

		public virtual void OnNetworkMessageReceived(string senderClientId, byte[] data)
		{ }

		public virtual bool FilterNetworkMessage(string messageId, string senderId)
		{
			// Accepts only messages whose id equals sharedMessageId.
			return sharedMessageId.Equals(messageId);
		}

		#endregion

		public virtual void CopyTo(NetworkEntityComponent obj)
		{
			// Copies the network reference but does not add the target to the listener list.
			obj.m_network = m_network;
			obj.m_clientId = m_clientId;
			obj.m_sharedMessageId = m_sharedMessageId;
		}
	}
}
