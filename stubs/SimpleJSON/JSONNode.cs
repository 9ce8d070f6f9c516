// Stand-in for the SimpleJSON library's node base (JSONNode, JSONLazyCreator, JSONBinaryTag); the game ships
// JSONArray (src/SimpleJSON/JSONArray.cs) and reads parsed values through AsInt/AsBool.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    public enum JSONBinaryTag { Array = 1, Class = 2, Value = 3 }

    /// <summary>A JSON value; containers (JSONArray, JSONClass) override the child members.</summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }

        /// <summary>The value as text ("" for containers and missing nodes).</summary>
        public virtual string Value { get { return ""; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual JSONNode Remove(int aIndex) { return null; }
        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public override string ToString() { return ToString(""); }
        public abstract string ToString(string aPrefix);

        public abstract void Serialize(BinaryWriter aWriter);

        /// <summary>The value as an integer (a decimal value is truncated); 0 when it is not a number.</summary>
        public virtual int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        /// <summary>true/false by name, else a number other than 0; false otherwise.</summary>
        public virtual bool AsBool
        {
            get
            {
                bool b;
                if (bool.TryParse(Value, out b)) return b;
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0;
            }
        }

        static Type s_ArrayType;

        /// <summary>
        /// A new JSONArray. The game ships that class (src/SimpleJSON/JSONArray.cs) in its own assembly, which this
        /// library's assembly can't name, so it is found by name among the loaded assemblies.
        /// </summary>
        internal static JSONNode NewArray()
        {
            if (s_ArrayType == null)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var t = asm.GetType("SimpleJSON.JSONArray", false);
                    if (t != null && typeof(JSONNode).IsAssignableFrom(t)) { s_ArrayType = t; break; }
                }
                if (s_ArrayType == null) throw new NotSupportedException("SimpleJSON.JSONArray is not loaded");
            }
            return (JSONNode)Activator.CreateInstance(s_ArrayType);
        }

        /// <summary>s as a quoted JSON string literal.</summary>
        internal static string Quote(string s)
        {
            var sb = new StringBuilder(s.Length + 2);
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    /// <summary>
    /// Stands for a child that does not exist: reads as empty (Value "", AsInt 0, AsBool false); writing a value or a
    /// child through it adds the node to the parent.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        JSONNode m_Parent;
        readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode) { m_Parent = aNode; }
        public JSONLazyCreator(JSONNode aNode, string aKey) { m_Parent = aNode; m_Key = aKey; }

        void Attach(JSONNode node)
        {
            if (m_Parent == null) return;
            m_Parent.Add(m_Key, node);
            m_Parent = null;
        }

        public override string Value
        {
            get { return ""; }
            set { Attach(new JSONData(value)); }
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set
            {
                var array = NewArray();
                array.Add(null, value);
                Attach(array);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                var obj = new JSONClass();
                obj.Add(aKey, value);
                Attach(obj);
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            JSONNode container = aKey == null ? NewArray() : new JSONClass();
            container.Add(aKey, aItem);
            Attach(container);
        }

        public override string ToString(string aPrefix) { return ""; }
        public override void Serialize(BinaryWriter aWriter) { }
    }
}
