// Stand-in for the SimpleJSON library's object and value nodes (JSONClass, JSONData).
using System;
using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    /// <summary>A JSON object: named children in the order they were added.</summary>
    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> m_Items = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string aKey)
        {
            for (int i = 0; i < m_Items.Count; i++)
                if (m_Items[i].Key == aKey) return i;
            return -1;
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                int i = IndexOf(aKey);
                return i >= 0 ? m_Items[i].Value : new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_Items.Count ? m_Items[aIndex].Value : new JSONLazyCreator(this); }
            set
            {
                if (aIndex >= 0 && aIndex < m_Items.Count) m_Items[aIndex] = new KeyValuePair<string, JSONNode>(m_Items[aIndex].Key, value);
                else Add(null, value);
            }
        }

        public override int Count { get { return m_Items.Count; } }

        /// <summary>Sets the child named aKey (replacing one of that name); a null key gets a fresh unique name.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null) aKey = Guid.NewGuid().ToString();
            int i = IndexOf(aKey);
            if (i >= 0) m_Items[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else m_Items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        public override JSONNode Remove(int aIndex)
        {
            if (aIndex < 0 || aIndex >= m_Items.Count) return null;
            var node = m_Items[aIndex].Value;
            m_Items.RemoveAt(aIndex);
            return node;
        }

        public override JSONNode Remove(JSONNode aNode)
        {
            for (int i = 0; i < m_Items.Count; i++)
                if (ReferenceEquals(m_Items[i].Value, aNode)) { m_Items.RemoveAt(i); return aNode; }
            return null;
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                foreach (var item in m_Items) yield return item.Value;
            }
        }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var item in m_Items) parts.Add(Quote(item.Key) + ":" + Text(item.Value, null));
            return "{" + string.Join(", ", parts) + "}";
        }

        public override string ToString(string aPrefix)
        {
            if (m_Items.Count == 0) return "{}";
            var parts = new List<string>();
            foreach (var item in m_Items)
                parts.Add("\n" + aPrefix + "   " + Quote(item.Key) + " : " + Text(item.Value, aPrefix + "   "));
            return "{" + string.Join(",", parts) + "\n" + aPrefix + "}";
        }

        static string Text(JSONNode node, string prefix)
        {
            if (node == null) return "null";
            return prefix == null ? node.ToString() : node.ToString(prefix);
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Items.Count);
            foreach (var item in m_Items)
            {
                aWriter.Write(item.Key);
                item.Value.Serialize(aWriter);
            }
        }
    }

    /// <summary>A JSON value (string, number, true/false or null), kept as text.</summary>
    public class JSONData : JSONNode
    {
        string m_Data;
        bool m_IsString;

        /// <summary>A string value.</summary>
        public JSONData(string aData) { m_Data = aData ?? ""; m_IsString = true; }

        /// <summary>A number, true/false or null literal as written in the JSON text.</summary>
        internal static JSONData Literal(string text) { return new JSONData(text) { m_IsString = false }; }

        public override string Value
        {
            get { return m_Data; }
            set { m_Data = value ?? ""; m_IsString = true; }
        }

        public override string ToString() { return m_IsString ? Quote(m_Data) : m_Data; }
        public override string ToString(string aPrefix) { return ToString(); }

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }
}
