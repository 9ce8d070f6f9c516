/*
 * Carries extra bones inside an attachment and grafts them onto a character's armature. Each
 * listed MergeableBone is matched to a root on the armature and merged into it, and the animator
 * is then rebound. On the will-replace message the bones are merged in the same way, and the other
 * attachment's list drops whatever merged. m_merged then makes the following attach step skip its
 * own merge and rebind. On detach all listed bones are destroyed.
 */
namespace BR.Attachment {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [RequireComponent(typeof(CharacterAttachment))]
    public class ExtraBoneRetargetAttachment : MonoBehaviour {

        [SerializeField]
        private List<MergeableBone> m_retargetBones;
        private bool m_merged;

        public List<MergeableBone> retargetBones {
            get {
                return m_retargetBones;
            }
            set {
                m_retargetBones = value;
            }
        }

        #region Messenger Listeners

        /// <summary>
        /// parameters carries the armature at index 0 and the other attachment at index 1. Nothing
        /// happens unless that attachment also has this component.
        /// </summary>
        private void OnCharacterAttachmentWillReplace(object[] parameters) {
            CharacterArmature armature = (CharacterArmature)parameters[0];
            CharacterAttachment attachment = (CharacterAttachment)parameters[1];

            ExtraBoneRetargetAttachment extraRetarget = attachment.GetComponent<ExtraBoneRetargetAttachment>();
            if (extraRetarget != null) {
                bool hasInnerBones = false;
                foreach (MergeableBone bone in m_retargetBones) {
                    Transform boneRoot = FindBoneRoot(bone, armature);
                    if (boneRoot != null) {
                        // Merge returns the bones it reparented or matched on the armature.
                        // RemoveRetargetBone drops those, and any null entries, from the other
                        // attachment's list.
                        List<Transform> mergedBones = bone.Merge(boneRoot);
                        extraRetarget.RemoveRetargetBone(mergedBones);
                        if (!mergedBones.Contains(bone.transform)) {
                            Destroy(bone.gameObject);
                        } else {
                            // There are inner bones that should be after outer ones in the hierarchy
                            foreach (Transform child in bone.transform) {
                                // Destroy is deferred to the end of the frame, so destroying
                                // children while iterating bone.transform does not disturb the
                                // loop.
                                if (!mergedBones.Contains(child)) {
                                    Destroy(child.gameObject);
                                } else if (child.GetComponent<MergeableBone>() != null) {
                                    hasInnerBones = true;
                                }
                            }
                        }
                        m_merged = true;
                    }
                }
            }
        }

        private void OnCharacterAttachmentAttached(CharacterArmature armature) {
            if (!m_merged) {
                foreach (MergeableBone bone in m_retargetBones) {
                    Transform boneRoot = FindBoneRoot(bone, armature);
                    if (boneRoot != null) {
                        bone.Merge(boneRoot);
                        m_merged = true;
                    }
                }
                // Runs whenever this branch is taken, even if no root was found, so the animator
                // picks up any newly parented bones.
                armature.RebindAnimatorBonesPreservingState();
            }
        }

        private void OnCharacterAttachmentDettached(CharacterArmature armature)
        {
            // Two passes are used because Destroy only takes effect at frame end. Every bone is
            // first pulled out of the armature so it stops being part of it this frame.
            foreach (MergeableBone bone in m_retargetBones)
            {
                bone.gameObject.transform.parent = null;
            }
            foreach (MergeableBone bone in m_retargetBones)
            {
                Destroy(bone.gameObject);
            }
        }

        #endregion

        /// <summary>
        /// Setting parent keeps the world pose and rewrites the local values. The old local values
        /// are saved and written back, so the pose stays the same relative to the new parent.
        /// </summary>
        private void Retarget(Transform source, Transform destination) {
            Vector3 p = source.localPosition;
            Vector3 s = source.localScale;
            Quaternion r = source.localRotation;
            source.parent = destination;
            source.localPosition = p;
            source.localScale = s;
            source.localRotation = r;
        }

        /// <summary>
        /// Resolves where a bone attaches. It uses the humanoid bone unless the field holds the
        /// LastBone sentinel. Otherwise it takes the first transform named boneRootName, armature
        /// included, and with no name set it takes the armature root. A name matching nothing gives
        /// null, and callers then skip the bone.
        /// </summary>
        private Transform FindBoneRoot(MergeableBone bone, CharacterArmature armature) {
            Transform boneRoot = null;
            Transform[] transforms = armature.GetComponentsInChildren<Transform>();
            if (bone.boneRootHumanoid != HumanBodyBones.LastBone) {
                boneRoot = armature.animator.GetBoneTransform(bone.boneRootHumanoid);
            }
            if (boneRoot == null) {
                if (bone.boneRootName != null && bone.boneRootName.Length > 0) {
                    foreach (Transform transformAux in transforms) {
                        if (bone.boneRootName.Equals(transformAux.name)) {
                            boneRoot = transformAux;
                            break;
                        }
                    }
                } else {
                    boneRoot = armature.transform;
                }
            }
            return boneRoot;
        }

        private MergeableBone FindRetargetBoneInDirectChilds(Transform root, string name) {
            MergeableBone childRetargetBone = null;
            Transform child = root.Find(name);
            if (child != null) {
                childRetargetBone = child.GetComponent<MergeableBone>();
            }
            return childRetargetBone;
        }

        public int RemoveRetargetBone(List<Transform> bones) {
            // Null entries are removed too, because the predicate returns true for them. The
            // return value is the count removed.
            return m_retargetBones.RemoveAll(rb => rb != null ? bones.Contains(rb.transform) : true);
        }

        public bool RemoveRetargetBone(Transform bone) {
            return m_retargetBones.Remove(m_retargetBones.Find(rb => rb.transform.Equals(bone)));
        }
        public void AddRetargetBone(Transform bone) {
            AddRetargetBone(null, bone);
        }

        public void AddRetargetBone(List<Transform> bones) {
            foreach (Transform bone in bones) {
                AddRetargetBone(bone);
            }
        }

        /// <summary>
        /// Re-registers bone as mergeable and replaces any entry for the same transform. It stores
        /// the parent's name and, when an animator is given, the parent's humanoid slot. It also
        /// snapshots the current local pose for later Retarget. bone must have a parent.
        /// </summary>
        public void AddRetargetBone(Animator animator, Transform bone) {
            m_retargetBones.RemoveAll(compare => compare.transform.Equals(bone));
            MergeableBone mergeableBone = bone.GetComponent<MergeableBone>();
            if (mergeableBone == null) {
                mergeableBone = bone.gameObject.AddComponent<MergeableBone>();
            }
            mergeableBone.boneRootName = bone.parent.name;
            mergeableBone.boneRootHumanoid = HumanBodyBones.LastBone;
            if (animator != null) {
                HumanBodyBones humanoid = HumanBodyBones.LastBone;
                for (int hb = 0; hb < (int)HumanBodyBones.LastBone; ++hb) {
                    if (bone.parent.Equals(animator.GetBoneTransform((HumanBodyBones)hb))) {
                        humanoid = (HumanBodyBones)hb;
                        break;
                    }
                }
                mergeableBone.boneRootHumanoid = humanoid;
            }
            mergeableBone.localPosition = bone.localPosition;
            mergeableBone.localRotation = bone.localRotation;
            mergeableBone.localScale = bone.localScale;
            m_retargetBones.Add(mergeableBone);
        }

    }
}
