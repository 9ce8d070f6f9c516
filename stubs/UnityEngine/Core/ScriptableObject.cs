// Stand-in for UnityEngine.ScriptableObject and UnityEngine.TextAsset (Unity engine): data assets with Awake/OnEnable on creation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_live = new List<ScriptableObject>();
        internal bool m_awoken, m_enableCalled, m_pendingLoad;

        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>Creates and registers the object; Awake then OnEnable run at once.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a non-abstract ScriptableObject.");
                return null;
            }
            var so = (ScriptableObject)ObjectCloner.CreateInstance(type);
            so.Register();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch { continue; }
                foreach (var t in types)
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t))
                        return CreateInstance(t);
            }
            Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
            return null;
        }

        internal void Register(bool wake = true)
        {
            s_live.Add(this);
            if (wake) Wake();
            else m_pendingLoad = true;
        }

        /// <summary>Awake and OnEnable, once (a loaded or created asset).</summary>
        internal void Wake()
        {
            m_pendingLoad = false;
            if (m_destroyed) return;
            var table = MessageTable.For(GetType());
            if (!m_awoken) { m_awoken = true; Messages.Call(this, table.Awake); }
            if (!m_enableCalled && !m_destroyed) { m_enableCalled = true; Messages.Call(this, table.OnEnable); }
        }

        internal void DestroySelf()
        {
            if (m_destroyed) return;
            var table = MessageTable.For(GetType());
            if (m_enableCalled) { m_enableCalled = false; Messages.Call(this, table.OnDisable); }
            if (m_awoken) Messages.Call(this, table.OnDestroy);
            m_destroyed = true;
            s_live.Remove(this);
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it marks the object dirty so the editor saves its
        /// changes.
        /// </summary>
        public void SetDirty() { }
    }

    /// <summary>Text or binary file asset (Resources: .txt .xml .json .bytes .csv …).</summary>
    public partial class TextAsset : Object
    {
        byte[] m_bytes;
        string m_text;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_text = text ?? string.Empty;
        }

        internal static TextAsset FromBytes(byte[] bytes, string name)
        {
            return new TextAsset { m_bytes = bytes, m_text = null, name = name };
        }

        public string text
        {
            get
            {
                if (m_text == null)
                {
                    using (var reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
                        m_text = reader.ReadToEnd();
                }
                return m_text;
            }
        }

        public byte[] bytes => m_bytes ?? (m_bytes = Encoding.UTF8.GetBytes(m_text ?? string.Empty));

        public long dataSize => bytes.LongLength;

        public override string ToString() => text;
    }
}
