// Stand-in for UnityEngine.Animator (Unity engine): keeps parameters, layer weights and a current state per layer that the code can read; no animation playback; the base layer follows the transitions its controller declares (none: the state changes only through Play).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    /// <summary>A parameter as a controller declares it (name, type, default value).</summary>
    public class AnimatorControllerParameter
    {
        string m_name = string.Empty;
        internal int m_nameHash;

        public string name
        {
            get => m_name;
            set { m_name = value ?? string.Empty; m_nameHash = Animator.StringToHash(m_name); }
        }

        public int nameHash => m_nameHash;
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Float;
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }

        internal AnimatorControllerParameter Copy() => new AnimatorControllerParameter
        {
            m_name = m_name, m_nameHash = m_nameHash, type = type, defaultFloat = defaultFloat, defaultInt = defaultInt, defaultBool = defaultBool
        };
    }

    /// <summary>What Animator.GetCurrentAnimatorStateInfo reports about a layer's state.</summary>
    public struct AnimatorStateInfo
    {
        internal int m_fullPathHash, m_shortNameHash;
        internal float m_normalizedTime, m_length;

        public int fullPathHash => m_fullPathHash;
        public int shortNameHash => m_shortNameHash;
        public float normalizedTime => m_normalizedTime;
        public float length => m_length;
    }

    /// <summary>
    /// Parameters, layers and a current state per layer; the state changes through Play/CrossFade and, in the base layer,
    /// through the controller's declared transitions (read when the state is asked for: a trigger set in an earlier frame,
    /// or the end of the state's clip in game time).
    /// </summary>
    public class Animator : Behaviour
    {
        const string BaseLayerName = "Base Layer";

        // ---------------------------------------------------------------- hashing

        static readonly ConcurrentDictionary<int, string> s_hashNames = new ConcurrentDictionary<int, string>();
        static readonly uint[] s_crcTable = BuildCrcTable();

        static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        /// <summary>CRC-32 of the UTF-8 name ("" and null give 0).</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int hash = unchecked((int)(crc ^ 0xFFFFFFFFu));
            s_hashNames.TryAdd(hash, name);
            return hash;
        }

        static string NameOf(int hash) => s_hashNames.TryGetValue(hash, out var n) ? n : hash.ToString();

        // ---------------------------------------------------------------- settings (copied by Instantiate)

        RuntimeAnimatorController m_controller;
        public float speed { get; set; } = 1f;

        // ---------------------------------------------------------------- runtime state (fresh in clones)

        sealed class Param
        {
            public AnimatorControllerParameter decl;
            public float f;
            public int i;
            public bool b;
            public int setFrame;
        }

        sealed class Layer
        {
            public string name;
            public float weight;
            public AnimatorStateInfo state;
            public double enteredAt;
        }

        [NonSerialized] List<Param> m_params;
        [NonSerialized] Dictionary<int, Param> m_paramByHash;
        [NonSerialized] List<Layer> m_layers;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_controller;
            set
            {
                if (ReferenceEquals(m_controller, value)) return;
                m_controller = value;
                m_params = null; // a new controller starts from its own defaults
                m_layers = null;
            }
        }

        /// <summary>No root motion here: the animation never moves the object.</summary>
        public Vector3 deltaPosition => Vector3.zero;

        void EnsureInit()
        {
            if (m_params != null) return;
            m_params = new List<Param>();
            m_paramByHash = new Dictionary<int, Param>();
            var declared = m_controller != null ? m_controller.DeclaredParameters : null;
            if (declared != null)
                foreach (var d in declared)
                {
                    if (d == null || m_paramByHash.ContainsKey(d.nameHash)) continue;
                    var p = new Param { decl = d.Copy() };
                    ResetToDefault(p);
                    m_params.Add(p);
                    m_paramByHash[d.nameHash] = p;
                }
            m_layers = new List<Layer>();
            var names = m_controller != null ? m_controller.DeclaredLayers : null;
            if (names == null || names.Length == 0) names = new[] { BaseLayerName };
            for (int i = 0; i < names.Length; i++)
                m_layers.Add(new Layer { name = names[i], weight = i == 0 ? 1f : 0f });
            string start = m_controller != null ? m_controller.DeclaredDefaultState : null;
            if (start != null) PlayState(start, StringToHash(start), 0, 0f);
        }

        static void ResetToDefault(Param p)
        {
            p.f = p.decl.defaultFloat;
            p.i = p.decl.defaultInt;
            p.b = p.decl.defaultBool;
        }

        /// <summary>The parameter with that hash; one the controller doesn't declare is added with the setter's type, so its value reads back.</summary>
        Param Find(int hash, AnimatorControllerParameterType typeIfNew, bool create)
        {
            EnsureInit();
            if (m_paramByHash.TryGetValue(hash, out var p)) return p;
            if (!create) return null;
            p = new Param { decl = new AnimatorControllerParameter { name = NameOf(hash), type = typeIfNew } };
            p.decl.m_nameHash = hash;
            m_params.Add(p);
            m_paramByHash[hash] = p;
            return p;
        }

        // ---------------------------------------------------------------- parameters

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Find(id, AnimatorControllerParameterType.Float, true).f = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);

        /// <summary>Moves the value towards the target: the share deltaTime / dampTime of the way (all of it once deltaTime reaches dampTime).</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            var p = Find(id, AnimatorControllerParameterType.Float, true);
            p.f = dampTime > 0f ? Mathf.Lerp(p.f, value, Mathf.Clamp01(deltaTime / dampTime)) : value;
        }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Find(id, AnimatorControllerParameterType.Float, false)?.f ?? 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Find(id, AnimatorControllerParameterType.Int, true).i = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Find(id, AnimatorControllerParameterType.Int, false)?.i ?? 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Find(id, AnimatorControllerParameterType.Bool, true).b = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Find(id, AnimatorControllerParameterType.Bool, false)?.b ?? false;

        /// <summary>Sets the trigger; it stays set until ResetTrigger (no transition consumes it here).</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            var p = Find(id, AnimatorControllerParameterType.Trigger, true);
            p.b = true;
            p.setFrame = Time.frameCount;
        }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { var p = Find(id, AnimatorControllerParameterType.Trigger, false); if (p != null) p.b = false; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                EnsureInit();
                var result = new AnimatorControllerParameter[m_params.Count];
                for (int i = 0; i < result.Length; i++) result[i] = m_params[i].decl.Copy();
                return result;
            }
        }

        public int parameterCount { get { EnsureInit(); return m_params.Count; } }

        public AnimatorControllerParameter GetParameter(int index)
        {
            EnsureInit();
            if (index < 0 || index >= m_params.Count) throw new IndexOutOfRangeException("Index must be between 0 and " + m_params.Count);
            return m_params[index].decl.Copy();
        }

        // ---------------------------------------------------------------- layers

        public int layerCount { get { EnsureInit(); return m_layers.Count; } }

        /// <summary>Index of the layer with that name, or -1.</summary>
        public int GetLayerIndex(string layerName)
        {
            EnsureInit();
            for (int i = 0; i < m_layers.Count; i++) if (m_layers[i].name == layerName) return i;
            return -1;
        }

        public float GetLayerWeight(int layerIndex) { EnsureInit(); return ValidLayer(layerIndex) ? m_layers[layerIndex].weight : 0f; }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            EnsureInit();
            if (ValidLayer(layerIndex) && layerIndex > 0) m_layers[layerIndex].weight = weight; // the base layer's weight is always 1
        }

        bool ValidLayer(int i) => i >= 0 && i < m_layers.Count;

        // ---------------------------------------------------------------- states

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureInit();
            if (layerIndex == 0) FollowTransitions();
            return ValidLayer(layerIndex) ? m_layers[layerIndex].state : default;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => PlayState(stateName, StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => PlayState(NameOf(stateNameHash), stateNameHash, layer, normalizedTime);

        /// <summary>No blending here: the state becomes current at once.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateHashName, layer, normalizedTimeOffset);

        /// <summary>
        /// Makes the state current in the layer (-1: the layer whose name prefixes a full path "Layer.State", else the base
        /// layer). A full-path hash played by hash keeps the hash as both full path and short name when the name isn't known.
        /// </summary>
        void PlayState(string stateName, int hash, int layer, float normalizedTime)
        {
            EnsureInit();
            string shortName = stateName;
            int layerIndex = layer;
            int dot = stateName.LastIndexOf('.');
            if (dot > 0)
            {
                int named = GetLayerIndex(stateName.Substring(0, dot));
                if (layerIndex < 0 && named >= 0) layerIndex = named;
                shortName = stateName.Substring(dot + 1);
            }
            if (layerIndex < 0) layerIndex = 0;
            if (!ValidLayer(layerIndex))
            {
                Debug.LogWarning("Animator.Play: layer " + layer + " does not exist.");
                return;
            }
            var l = m_layers[layerIndex];
            int shortHash = s_hashNames.ContainsKey(hash) ? StringToHash(shortName) : hash;
            // A state played again without a time keeps its place; otherwise it starts from the given time (or 0).
            float t = !float.IsNegativeInfinity(normalizedTime) ? normalizedTime
                : l.state.m_shortNameHash == shortHash ? l.state.m_normalizedTime : 0f;
            var clip = FindClip(shortHash);
            l.enteredAt = Time.s_time;
            l.state = new AnimatorStateInfo
            {
                m_shortNameHash = shortHash,
                m_fullPathHash = s_hashNames.ContainsKey(hash) ? StringToHash(l.name + "." + shortName) : hash,
                m_normalizedTime = t,
                m_length = clip != null ? clip.length : 1f,
            };
        }

        /// <summary>
        /// Takes the base layer's declared transitions that are due: one whose trigger was set in an earlier frame (the
        /// trigger is consumed), or one without a trigger once the current state's clip has played to its end.
        /// </summary>
        void FollowTransitions()
        {
            var transitions = m_controller != null ? m_controller.DeclaredTransitions : null;
            if (transitions == null) return;
            var layer = m_layers[0];
            for (int taken = 0; taken < 16; taken++)
            {
                AnimatorTransition next = null;
                double enteredAt = Time.s_time;
                foreach (var t in transitions)
                {
                    if (t.from != null && StringToHash(t.from) != layer.state.m_shortNameHash) continue;
                    if (t.trigger != null)
                    {
                        var p = Find(StringToHash(t.trigger), AnimatorControllerParameterType.Trigger, false);
                        if (p == null || !p.b || p.setFrame >= Time.frameCount) continue;
                        p.b = false;
                    }
                    else
                    {
                        double end = layer.enteredAt + layer.state.m_length / Mathf.Max(speed, 0.0001f);
                        if (Time.s_time < end) continue;
                        enteredAt = end;
                    }
                    next = t;
                    break;
                }
                if (next == null) return;
                PlayState(next.to, StringToHash(next.to), 0, 0f);
                layer.enteredAt = enteredAt;
            }
        }

        AnimationClip FindClip(int shortNameHash)
        {
            var clips = m_controller != null ? m_controller.animationClips : null;
            if (clips == null || shortNameHash == 0) return null;
            foreach (var c in clips) if (c != null && StringToHash(c.name) == shortNameHash) return c;
            return null;
        }

        /// <summary>Back to the start: parameters at their defaults, layer weights as declared, no current state.</summary>
        public void Rebind()
        {
            m_params = null;
            m_layers = null;
        }

        /// <summary>As in the engine, a disabled animator forgets its parameters and states.</summary>
        void OnDisable() => Rebind();

        // ---------------------------------------------------------------- bones and IK

        /// <summary>The transform under the animator named after the bone (e.g. "Hips"), or null.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId must be between 0 and " + HumanBodyBones.LastBone);
            return FindDeep(transform, humanBoneId.ToString());
        }

        static Transform FindDeep(Transform t, string name)
        {
            if (t == null) return null;
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                if (c.name == name) return c;
                var found = FindDeep(c, name);
                if (found != null) return found;
            }
            return null;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
    }
}
