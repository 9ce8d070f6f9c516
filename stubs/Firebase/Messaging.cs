// Stand-in for Firebase Cloud Messaging (Firebase Unity SDK): no token or message arrives on its own; a test delivers
// them with FirebaseMessaging.DeliverToken / DeliverMessage, which raise the SDK's events.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public string From { get; set; }
        public string MessageId { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
        public FirebaseNotification Notification { get; set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; private set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        static FirebaseMessaging()
        {
            UnityEngine.Engine.Resetting += () => { TokenReceived = null; MessageReceived = null; };
        }

        /// <summary>Stand-in control for tests (not SDK API): raises TokenReceived with this registration token.</summary>
        public static void DeliverToken(string token)
        {
            TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }

        /// <summary>Stand-in control for tests (not SDK API): raises MessageReceived with this message.</summary>
        public static void DeliverMessage(FirebaseMessage message)
        {
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
        }
    }
}
