/*
 * Hides this attachment's extra bones while the armature also wears an attachment whose category
 * id is listed in m_overlapConflictCategoryId. On attach it checks every attachment already under
 * the armature, this one included. Later attaches and detaches of other attachments turn the bones
 * off and back on.
 */
namespace BR.Attachment {
    using UnityEngine;

    [RequireComponent(typeof(ExtraBoneRetargetAttachment))]
    [RequireComponent(typeof(CharacterAttachment))]
    public class OverlappingBoneDisabler : MonoBehaviour {

        [SerializeField]
        private string[] m_overlapConflictCategoryId;

        #region Messenger Listeners

        private void OnCharacterAttachmentAttached(CharacterArmature armature) {
            CharacterAttachment[] attachments = armature.GetComponentsInChildren<CharacterAttachment>();
            foreach(CharacterAttachment attachment in attachments) {
                if (ExistConflict(attachment)) {
                    SetBonesActiveStatus(false);
                    break;
                }
            }
        }

        private void OtherCharacterAttachmentAttached(CharacterAttachment other) {
            if (ExistConflict(other)) {
                SetBonesActiveStatus(false);
            }
        }

        private void OtherCharacterAttachmentDettached(CharacterAttachment other) {
            if (ExistConflict(other)) {
                SetBonesActiveStatus(true);
            }
        }

        #endregion

        /// <summary>
        /// Exact, case-sensitive string match against each configured id; an empty array means no
        /// conflict.
        /// </summary>
        private bool ExistConflict(CharacterAttachment other) {
            foreach (string id in m_overlapConflictCategoryId) {
                if (id.Equals(other.attachmentCategoryId)) {
                    return true;
                }
            }
            return false;
        }

        private void SetBonesActiveStatus(bool active) {
            // Toggles the whole game object of each listed bone, so the bone's children hide with
            // it.
            ExtraBoneRetargetAttachment extraBoneRetargetAttachment = GetComponent<ExtraBoneRetargetAttachment>();
            foreach(MergeableBone bone in extraBoneRetargetAttachment.retargetBones) {
                bone.gameObject.SetActive(active);
            }
        }
    }
}
