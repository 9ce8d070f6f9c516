/*
 * Swaps one submesh material on an attachment's renderer according to the character's type. On
 * attach it caches the renderer and the type provider found in the armature's parents, then
 * applies unless m_applyOnAttach is off. Apply can be called again later.
 */
namespace BR.Attachment {
    using System;
    using UnityEngine;

    [RequireComponent(typeof(CharacterAttachment))]
    [RequireComponent(typeof(Renderer))]
    public class MaterialSubmeshChangerAttachment : MonoBehaviour {

        [SerializeField]
        private int m_submeshIndex;
        [SerializeField]
        private Definition[] m_definitions;

        private IBusRushCharacterType m_character;
        private Renderer m_renderer;
        [SerializeField]
        private bool m_applyOnAttach = true;

        #region Messenger Listeners

        private void OnCharacterAttachmentAttached(CharacterArmature armature)
        {
            m_character = armature.GetComponentInParent<IBusRushCharacterType>();
            m_renderer = GetComponent<Renderer>();
            if (m_applyOnAttach) {
                Apply();
            }
        }

        #endregion

        public void Apply() {
            // Does nothing before the first attach has cached both.
            if (m_character != null && m_renderer != null) {
                Apply(m_character.characterType, m_renderer);
            }
        }

        public void Apply(CharacterType characterType, Renderer renderer) {
            foreach (Definition d in m_definitions) {
                if (characterType == d.characterType) {
                    // sharedMaterials hands back a copy of the array, so the edited array is
                    // assigned back, and the shared materials change without creating instances.
                    // If several definitions match, the last one wins.
                    Material[] materials = renderer.sharedMaterials;
                    materials[m_submeshIndex] = d.material;
                    renderer.sharedMaterials = materials;
                }
            }
        }

        [Serializable]
        public class Definition {
            public CharacterType characterType;
            public Material material;
        }
    }
}
