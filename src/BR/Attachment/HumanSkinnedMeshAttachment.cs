/*
 * Binds a skinned mesh to a humanoid armature when attached. Both the root bone and the bones
 * array come from the armature animator's humanoid mapping, so the mesh deforms with the
 * character. On detach only the root bone is cleared.
 */
namespace BR.Attachment {
    using UnityEngine;

    [RequireComponent(typeof(CharacterAttachment))]
    public class HumanSkinnedMeshAttachment : MonoBehaviour {

        [SerializeField]
        private HumanBodyBones[] m_boneData;

        [SerializeField]
        private SkinnedMeshRenderer m_SkinnedMeshRenderer;

        [SerializeField]
        private HumanBodyBones m_boneRoot = HumanBodyBones.Spine;

        public HumanBodyBones boneRoot
        {
            get
            {
                return m_boneRoot;
            }
            set
            {
                m_boneRoot = value;
            }
        }

        public HumanBodyBones[] boneData {
            get {
                return m_boneData;
            }
            set {
                m_boneData = value;
            }
        }

        /// <summary>
        /// Falls back to a renderer on the same object when none is assigned in the inspector.
        /// </summary>
        private void Awake()
        {
            if (m_SkinnedMeshRenderer == null) {
                m_SkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            }
        }

        #region Messenger Listeners

        private void OnCharacterAttachmentAttached(CharacterArmature armature)
        {
            m_SkinnedMeshRenderer.rootBone = FindRootBone(armature);
            ApplyBoneData(armature);
        }

        private void OnCharacterAttachmentDettached(CharacterArmature armature)
        {
            m_SkinnedMeshRenderer.rootBone = null;
        }
        #endregion

        public void ApplyBoneData(CharacterArmature armature) {
            ApplyBoneData(armature.animator, armature.transform);
        }

        /// <summary>
        /// bones[i] is the animator's transform for boneData[i], so boneData must list humanoid
        /// bones in the mesh's bone-index order. A bone the avatar doesn't map yields a null entry.
        /// </summary>
        public void ApplyBoneData(Animator animator, Transform root) {
            SkinnedMeshRenderer smr = m_SkinnedMeshRenderer;
            Transform[] bones = new Transform[m_boneData.Length];
            for (int i = 0; i < m_boneData.Length; ++i) {
                bones[i] = animator.GetBoneTransform(m_boneData[i]);
            }
            smr.bones = bones;
        }

        /// <summary>
        /// Virtual so subclasses can choose another root.
        /// </summary>
        protected virtual Transform FindRootBone(CharacterArmature armature) {
            return armature.animator.GetBoneTransform(m_boneRoot);
        }
    }
}
