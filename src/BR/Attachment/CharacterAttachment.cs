/*
 * Parents a piece under a character armature and keeps the pieces on the same bone consistent.
 * Attach picks a parent bone and, by bitmask overlap, detaches or re-enables pieces already there.
 * It then snaps this object to the bone and sends SendMessage notices that sibling components
 * react to. Dettach undoes the parenting, sends matching notices, then may disable or destroy the
 * object. bodyRoot doubles as the attached flag.
 */
using System.Collections;
using UnityEngine;

namespace BR.Attachment
{
    public class CharacterAttachment : MonoBehaviour
    {
        [SerializeField]
        private string m_attachmentCategoryId = string.Empty;
        /// <summary>
        /// When false, Dettach leaves the object parented and keeps bodyRoot and armature set, so
        /// isAttached stays true.
        /// </summary>
        [SerializeField]
        private bool m_reparentOnDettach = true;
        [SerializeField]
        private AttachmentBoneRootProvider m_boneRootProvider;
        /// <summary>
        /// Any bit shared with the replaceBitmask of a piece already on the bone makes Attach
        /// detach that piece; 0b0110 against 0b0100 shares one bit.
        /// </summary>
        [SerializeField, HideInInspector]
        private int m_replaceBitmask = default(int);
        /// <summary>
        /// A shared bit here, with no replace overlap, reactivates an inactive piece already on the
        /// bone instead of removing it.
        /// </summary>
        [SerializeField, HideInInspector]
        private int m_renableBitmask = default(int);
        [SerializeField]
        private bool m_disableOnDettach = default(bool);
        [SerializeField]
        private bool m_destroyOnDettach = default(bool);

        private Transform m_bodyRoot;
        private CharacterArmature m_armature = null;

        public string attachmentCategoryId
        {
            get 
            {
                return m_attachmentCategoryId;
            }

            set 
            {
                m_attachmentCategoryId = value;
            }
        }

        public AttachmentBoneRootProvider boneRootProvider
        {
            get 
            {
                return m_boneRootProvider;
            }

            set 
            {
                m_boneRootProvider = value;
            }
        }

        public int replaceBitmask
        {
            get 
            {
                return m_replaceBitmask;
            }

            set 
            {
                m_replaceBitmask = value;
            }
        }

        public int renableBitmask
        {
            get 
            {
                return m_renableBitmask;
            }

            set 
            {
                m_renableBitmask = value;
            }
        }

        public bool isAttached
        {
            get
            {
                return bodyRoot != null;
            }
        }

        public Transform bodyRoot
        {
            get
            {
                return m_bodyRoot;
            }

            set
            {
                m_bodyRoot = value;
            }
        }

        public CharacterArmature armature
        {
            get
            {
                return m_armature;
            }

            set
            {
                m_armature = value;
            }
        }
        
        /// <summary>
        /// Coroutine form of Attach that waits one frame first; its result is discarded.
        /// </summary>
        public virtual IEnumerator AttachFix(CharacterArmature armature)
        {
            yield return null;
            Attach(armature);
        }
        
        public virtual bool Attach(CharacterArmature armature)
        {
            bool success = false;

            Transform armatureRoot = armature.transform;

            // A provider that returns null falls back to the armature's own transform.
            if(m_boneRootProvider != null)
            {
                Transform providedRoot = m_boneRootProvider.GetRootBone(armature);

                if(providedRoot != null)
                {
                    armatureRoot = providedRoot;
                }
            }

            if(armatureRoot != null)
            {
                m_armature = armature;

                // GetAttachment returns an array built before the loop, so detaching pieces inside
                // it does not disturb iteration; this object is skipped when it already sits on
                // the same bone.
                foreach(CharacterAttachment attachment in GetAttachment(armatureRoot))
                {
                    if(attachment != this)
                    {
                        if((attachment.replaceBitmask & replaceBitmask) != 0)
                        {
                            // Sent on this piece's own object, with the armature and the piece
                            // about to go, before that piece is detached.
                            SendMessage("OnCharacterAttachmentWillReplace", new object[]{ armature, attachment }, SendMessageOptions.DontRequireReceiver);

                            attachment.Dettach(armature);
                        }
                        else if((attachment.renableBitmask & renableBitmask) != 0 && !attachment.isActiveAndEnabled)
                        {
                            // An inactive child can reach here because GetAttachment also looks at
                            // inactive children.
                            attachment.gameObject.SetActive(true);
                        }
                    }
                }

                transform.parent = armatureRoot;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
    
                // Set before the message below, so handlers already see isAttached as true.
                bodyRoot = armatureRoot;
    
                SendMessage("OnCharacterAttachmentAttached", armature, SendMessageOptions.DontRequireReceiver);

                // GetComponentsInChildren without its includeInactive flag skips inactive objects,
                // so hidden pieces under the armature miss this notice.
                CharacterAttachment[] attachments = armature.gameObject.GetComponentsInChildren<CharacterAttachment>();

                foreach(CharacterAttachment attachment in attachments)
                {
                    attachment.SendMessage("OtherCharacterAttachmentAttached", this, SendMessageOptions.DontRequireReceiver);
                }
    
                success = true;
            }

            return success;
        }

        public virtual bool Dettach(CharacterArmature armature)
        {
            bool success = false;

            // A piece with no parent counts as not attached and returns false without sending
            // anything.
            if(transform.parent != null)
            {
                // Unparenting before the Dettached message but clearing bodyRoot only after it
                // lets handlers still read bodyRoot while the piece is already out of the
                // hierarchy.
                if(m_reparentOnDettach)
                {
                    m_armature = null;
                    transform.parent = null;
                }

                SendMessage("OnCharacterAttachmentDettached", armature, SendMessageOptions.DontRequireReceiver);

                if(m_reparentOnDettach)
                {
                    bodyRoot = null;
                }

                // Uses the armature passed in, since the stored one was cleared above when
                // reparenting.
                foreach(CharacterAttachment attachment in armature.gameObject.GetComponentsInChildren<CharacterAttachment>())
                {
                    attachment.SendMessage("OtherCharacterAttachmentDettached", this, SendMessageOptions.DontRequireReceiver);
                }

                if(m_disableOnDettach)
                {
                    gameObject.SetActive(false);
                }

                if(m_destroyOnDettach)
                {
                    Destroy(gameObject);
                }

                success = true;
            }

            return success;
        }

        /// <summary>
        /// Returns null, not an empty array, when the armature has no root for bodyPartKey.
        /// </summary>
        public static CharacterAttachment[] GetAttachment(CharacterArmature armature, string bodyPartKey)
        {
            CharacterAttachment[] attachments = null;

            CharacterArmature.ArmatureKeyRoot armatureKeyRoot = armature.GetBodyPartRoot(bodyPartKey);

            if(armatureKeyRoot != null)
            {
                attachments = GetAttachment(armatureKeyRoot.root);
            }

            return attachments;
        }

        /// <summary>
        /// Looks only at direct children of root, active or not, and skips those without a
        /// CharacterAttachment; a root with no children gives an empty array.
        /// </summary>
        public static CharacterAttachment[] GetAttachment(Transform root)
        {
            System.Collections.Generic.List<CharacterAttachment> attachments = new System.Collections.Generic.List<CharacterAttachment>();

            foreach(Transform child in root)
            {
                CharacterAttachment attachment = child.GetComponent<CharacterAttachment>();
                if(attachment != null)
                {
                    attachments.Add(attachment);
                }
            }

            return attachments.ToArray();
        }
    }
}
