/*
 * Finds an attachment's root bone as the armature animator's transform for one configured humanoid
 * bone.
 */
namespace BR.Attachment {
    using UnityEngine;

    public class HumanBoneRootProvider : AttachmentBoneRootProvider
    {
        [SerializeField]
        private HumanBodyBones m_boneRoot;

        public override Transform GetRootBone(CharacterArmature armature)
        {
            return armature.animator.GetBoneTransform(m_boneRoot);
        }
    }
}
