// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): keeps the values set on its exposed parameters; no mixing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [System.NonSerialized] Dictionary<string, float> m_values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            m_values[name] = value;
            return true;
        }

        /// <summary>The value last set, false if none was.</summary>
        public bool GetFloat(string name, out float value)
        {
            return m_values.TryGetValue(name ?? string.Empty, out value);
        }

        internal override Object CloneAsset()
        {
            var copy = (AudioMixer)base.CloneAsset();
            copy.m_values = new Dictionary<string, float>(m_values);
            return copy;
        }
    }
}
