// Stand-in for UnityEngine.WWW (Unity engine): a GET through UnityWebRequest (so through System.Net.Http); yield it
// in a coroutine to wait for the answer.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_request;

        public WWW(string url)
        {
            m_request = UnityWebRequest.Get(url);
            m_request.SendWebRequest();
        }

        public string url => m_request.url;
        public bool isDone => m_request.isDone;
        public override bool keepWaiting => !m_request.isDone;

        /// <summary>The response body as text; "" until done.</summary>
        public string text => m_request.isDone ? m_request.downloadHandler.text : "";
        public byte[] bytes => m_request.isDone ? m_request.downloadHandler.data ?? new byte[0] : new byte[0];
        /// <summary>Null while running and on success.</summary>
        public string error => m_request.isDone ? m_request.error : null;

        public void Dispose() => m_request.Dispose();
    }
}
