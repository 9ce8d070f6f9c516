// Stand-in for UnityEngine.WWWForm (Unity engine): builds a multipart/form-data body from the binary fields added to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        sealed class Part
        {
            public string name, fileName, mimeType;
            public byte[] data;
        }

        readonly List<Part> m_parts = new List<Part>();
        readonly string m_boundary = "----standin" + Guid.NewGuid().ToString("N").Substring(0, 24);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_parts.Add(new Part
            {
                name = fieldName,
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream",
                data = contents ?? new byte[0],
            });
        }

        /// <summary>Content-Type of the body, with its boundary.</summary>
        public Dictionary<string, string> headers
        {
            // With no field added, this form still reports a multipart Content-Type and its body
            // holds only the closing boundary; Unity's WWWForm then gives
            // application/x-www-form-urlencoded and an empty body.
            get { return new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=\"" + m_boundary + "\"" } }; }
        }

        /// <summary>The multipart body.</summary>
        public byte[] data
        {
            get
            {
                using (var ms = new MemoryStream())
                {
                    void Text(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                    foreach (var p in m_parts)
                    {
                        Text("--" + m_boundary + "\r\n");
                        Text("Content-Disposition: form-data; name=\"" + p.name + "\"; filename=\"" + p.fileName + "\"\r\n");
                        Text("Content-Type: " + p.mimeType + "\r\n\r\n");
                        ms.Write(p.data, 0, p.data.Length);
                        Text("\r\n");
                    }
                    Text("--" + m_boundary + "--\r\n");
                    return ms.ToArray();
                }
            }
        }
    }
}
