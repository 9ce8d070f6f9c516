// Stand-in for UnityWebRequest's download and upload handlers (Unity engine): DownloadHandlerBuffer keeps the
// response body in memory; UploadHandlerRaw sends a byte array.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => null;
        protected virtual string GetText() => null;

        /// <summary>Called with the whole response body when the request completes.</summary>
        internal virtual void Receive(byte[] body, Encoding encoding) { isDone = true; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        byte[] m_data;
        Encoding m_encoding = Encoding.UTF8;

        internal override void Receive(byte[] body, Encoding encoding)
        {
            m_data = body;
            m_encoding = encoding ?? Encoding.UTF8;
            base.Receive(body, encoding);
        }

        protected override byte[] GetData() => m_data;
        protected override string GetText() => m_data == null ? "" : m_encoding.GetString(m_data);
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
