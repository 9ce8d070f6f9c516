// Stand-in for UnityEngine.LayerMask (Unity engine): Unity's built-in layers plus the ones the host defines (Engine.DefineLayer).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_names = new string[32];

        static LayerMask() => ResetNames();

        /// <summary>
        /// Empties every slot, host-defined layers included, and refills the five built-in names;
        /// Unity instead reads layer names from the project's tag settings.
        /// </summary>
        internal static void ResetNames()
        {
            Array.Clear(s_names, 0, s_names.Length);
            s_names[0] = "Default";
            s_names[1] = "TransparentFX";
            s_names[2] = "Ignore Raycast";
            s_names[4] = "Water";
            s_names[5] = "UI";
        }

        internal static void Define(int layer, string name)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer), "Layers are 0..31.");
            s_names[layer] = name;
        }

        [SerializeField] int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] ?? string.Empty : string.Empty;

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (s_names[i] != null && s_names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
