// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer and LineRenderer (Unity engine): keep their materials and settings, with world bounds from the transform; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        [NonSerialized] bool[] m_instanced = new bool[0]; // slot holds this renderer's own copy (made by .material/.materials); a clone makes its own

        public bool enabled { get; set; } = true;

        /// <summary>Bounds of what is drawn, in the object's local space (no mesh here: set it where a caller reads bounds).</summary>
        public Bounds localBounds { get; set; }

        /// <summary>World axis-aligned bounds of localBounds under the transform.</summary>
        public virtual Bounds bounds => TransformBounds(localBounds);

        internal Bounds TransformBounds(Bounds local)
        {
            var t = transform;
            Vector3 c = t.TransformPoint(local.center);
            Vector3 ext = Vector3.Scale(local.extents, t.lossyScale);
            return ShapeMath.BoxBounds(c, t.rotation, ShapeMath.Abs(ext));
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_materials.Clone();
            set
            {
                m_materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_instanced = new bool[m_materials.Length];
            }
        }

        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set
            {
                if (m_materials.Length == 0) m_materials = new Material[1];
                EnsureFlags();
                m_materials[0] = value;
                m_instanced[0] = false;
            }
        }

        /// <summary>This renderer's own copy of its first material (made on first use, as Unity does).</summary>
        public Material material
        {
            get => m_materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                var result = new Material[m_materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set => sharedMaterials = value;
        }

        void EnsureFlags()
        {
            if (m_instanced == null) m_instanced = new bool[0];
            if (m_instanced.Length != m_materials.Length) Array.Resize(ref m_instanced, m_materials.Length);
        }

        Material Instance(int i)
        {
            EnsureFlags();
            var m = m_materials[i];
            if (m == null || m_instanced[i]) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            m_materials[i] = copy;
            m_instanced[i] = true;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's bounds under the transform (empty at the position without a sprite).</summary>
        public override Bounds bounds => TransformBounds(sprite != null ? sprite.bounds : new Bounds());
    }

    public sealed class LineRenderer : Renderer
    {
        List<Vector3> m_positions = new List<Vector3>();

        public Gradient colorGradient { get; set; } = new Gradient();

        public int positionCount
        {
            get => m_positions.Count;
            set
            {
                value = Math.Max(0, value);
                while (m_positions.Count > value) m_positions.RemoveAt(m_positions.Count - 1);
                while (m_positions.Count < value) m_positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];
    }
}
