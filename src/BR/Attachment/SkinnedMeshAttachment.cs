/*
 * Binds a skinned-mesh attachment to a character armature when the attachment gets its attached
 * message. The renderer's root bone is looked up by name, or is the armature itself when no name
 * is set. Its bones array is rebuilt by matching the stored bone names against the armature's
 * transforms. On detach only the root bone is cleared; the bones array is left as it was.
 */
using UnityEngine;

namespace BR.Attachment
{
	[RequireComponent(typeof(CharacterAttachment))]
	[RequireComponent(typeof(SkinnedMeshRenderer))]
    public class SkinnedMeshAttachment : MonoBehaviour
    {
        /// <summary>
        /// Bone names in the order the renderer's bones array expects: entry i of this array fills
        /// slot i of SkinnedMeshRenderer.bones.
        /// </summary>
        [SerializeField]
        private string[] m_boneData;

        /// <summary>
        /// A null or empty name makes FindRootBone use the armature's own transform as the root
        /// bone.
        /// </summary>
        [SerializeField]
        private string m_boneRootName = string.Empty;

        public string boneRootName
        {
            get
            {
                return m_boneRootName;
            }
            set
            {
                m_boneRootName = value;
            }
        }

        public string[] boneData
        {
            get
            {
                return m_boneData;
            }
            set
            {
                m_boneData = value;
            }
        }

        // messages
        void OnCharacterAttachmentAttached(CharacterArmature armature)
		{
            // Both lookups search the armature's hierarchy, and the root bone is set before the
            // bones array.
            GetComponent<SkinnedMeshRenderer>().rootBone = this.FindRootBone(armature);
            this.ApplyBoneData(armature.transform);
		}

		void OnCharacterAttachmentDettached(CharacterArmature armature)
		{
			GetComponent<SkinnedMeshRenderer>().rootBone = null;
		}

        public void ApplyBoneData(Transform root)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            // A name with no matching transform leaves a null slot, so the length and indexes stay
            // aligned with m_boneData.
            Transform[] boneArray = new Transform[m_boneData.Length];
            // The result includes the root itself and, by default, only active children; the first
            // match wins, so a duplicate name resolves to the earliest one returned.
            Transform[] transforms = root.GetComponentsInChildren<Transform>();

            for (int i = 0; i < m_boneData.Length; i += 1)
            {
                foreach (Transform t in transforms)
                {
                    if (t.name.Equals(m_boneData[i]))
                    {
                        boneArray[i] = t;
                        break;
                    }
                }
            }

            skinnedMeshRenderer.bones = boneArray;
        }

        /// <summary>
        /// Returns null when a name is set but no transform under the armature carries it.
        /// </summary>
        protected virtual Transform FindRootBone(CharacterArmature armature)
        {
            Transform rootBone = null;

            if (this.boneRootName != null && this.boneRootName.Length > 0)
            {
                Transform[] transforms = armature.GetComponentsInChildren<Transform>();

                foreach (Transform t in transforms)
                {
                    if (t.name.Equals(this.boneRootName))
                    {
                        rootBone = t;
                        break;
                    }
                }
            }
            else
            {
                rootBone = armature.transform;
            }

            return rootBone;
        }
    }
}
