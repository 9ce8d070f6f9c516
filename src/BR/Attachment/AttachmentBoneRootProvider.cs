/*
 * Base for components that pick the bone an attachment parents to.
 */
using UnityEngine;

namespace BR.Attachment
{
    public abstract class AttachmentBoneRootProvider : MonoBehaviour
    {
        public abstract Transform GetRootBone(CharacterArmature armature);
    }
}
