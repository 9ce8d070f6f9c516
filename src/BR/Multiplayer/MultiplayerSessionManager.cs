/*
 * Holds the single current MultiplayerSession and the network it runs on. It builds host or client
 * sessions, always closing the previous session first, and tears a session down by removing it as
 * a listener and disconnecting the network in the way that suits a local host or a remote one.
 */
using System;
using PrinoNex.UNet;
using UnityEngine;

namespace BR.Multiplayer
{
    public static class MultiplayerSessionManager
    {
        private static MultiplayerSession m_currentSession;
        private static UNetwork m_currentNetwork;

        public static MultiplayerSession currentSession
        {
            get
            {
                return m_currentSession;
            }
            set
            {
                m_currentSession = value;
            }
        }

        /// <summary>
        /// Caches UNetwork.current on first access and keeps that instance from then on.
        /// </summary>
        static UNetwork currentNetwork
        {
            get
            {
                if (m_currentNetwork == null)
                {
                    m_currentNetwork = UNetwork.current;
                }
                return m_currentNetwork;
            }
        }

        public static MultiplayerSession CreateHostSession(int port, Action<bool, string> onSessionConnected)
        {
            CloseCurrentSession();

            // The session is built, and a host session reports itself connected, before the socket
            // below is opened.
            m_currentSession = new MultiplayerSession(UNetwork.current, onSessionConnected);

            if (!currentNetwork.initialized)
            {
                currentNetwork.Init();
            }

			// Tries up to 500 ports, starting at the given one and counting up by one after each
			// failed OpenSocket. For example, starting at 7777 the last try is port 8276.
			int success = -1;
			int commonErrorCounter = 0;
			do{
				success = currentNetwork.OpenSocket(port);
				port++;
				commonErrorCounter++;
			}while(success < 0 && commonErrorCounter < 500);
			// If every attempt fails, the current session is cleared and null is returned, so
			// callers must check for null.
			if(success < 0) m_currentSession = null;

            return m_currentSession;
        }

        public static MultiplayerSession CreateClientSession(string address, int port, Action<bool, string> onSessionConnected, string clientSessionId)
        {
            CloseCurrentSession();

            m_currentSession = new MultiplayerSession(UNetwork.current, onSessionConnected, clientSessionId);

            if (!currentNetwork.initialized)
            {
                currentNetwork.Init();
            }
            // A client is connected only later, when OnNetworkConnected sends its request and the
            // host's ConnectionAccepted or ConnectionRefused comes back.
            currentNetwork.Connect(address, port);

            return m_currentSession;
        }

        /// <summary>
        /// Does nothing when there is no current session, so calling it twice is harmless.
        /// </summary>
        public static void CloseCurrentSession()
        {
            Debug.Log("CloseCurrentSession");

            if (m_currentSession != null)
            {
                currentNetwork.listeners.Remove(m_currentSession);
                m_currentSession = null;

                // A local host is forced off with ForceDisconnect; other networks use the ordinary
                // Disconnect.
                if (currentNetwork.isHostLocal)
                {
                    currentNetwork.ForceDisconnect();
                }
                else
                {
                    currentNetwork.Disconnect();
                }
            }
        }
    }
}
