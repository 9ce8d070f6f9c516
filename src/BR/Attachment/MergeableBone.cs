/*
 * Merges a bone subtree into an armature. Merge walks the bone's tree in step with same-named
 * transforms under the given root. A bone with no name match is reparented there with its pose,
 * and where names match, the armature bone's non-mergeable children move under the source bone.
 * The returned list holds each reparented source bone or matched armature bone.
 */
namespace BR.Attachment {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MergeableBone : MonoBehaviour {

        [SerializeField]
        private string m_boneRootName = string.Empty;
        /// <summary>
        /// LastBone is the sentinel for no humanoid root, and FindBoneRoot then searches by
        /// boneRootName.
        /// </summary>
        [SerializeField]
        private HumanBodyBones m_boneRootHumanoid = HumanBodyBones.LastBone;
        [SerializeField]
        private Vector3 m_localPosition = Vector3.zero;
        [SerializeField]
        private Vector3 m_localScale = Vector3.one;
        [SerializeField]
        private Quaternion m_localRotation = Quaternion.identity;

        public string boneRootName {
            get {
                return m_boneRootName;
            }
            set {
                m_boneRootName = value;
            }
        }
        public HumanBodyBones boneRootHumanoid {
            get {
                return m_boneRootHumanoid;
            }
            set {
                m_boneRootHumanoid = value;
            }
        }

        public Vector3 localPosition {
            get {
                return m_localPosition;
            }
            set {
                m_localPosition = value;
            }
        }

        public Vector3 localScale {
            get {
                return m_localScale;
            }
            set {
                m_localScale = value;
            }
        }

        public Quaternion localRotation {
            get {
                return m_localRotation;
            }
            set {
                m_localRotation = value;
            }
        }

        /// <summary>
        /// Places the bone under root at its stored pose, not its current one.
        /// </summary>
        public void Retarget(Transform root) {
            transform.parent = root;
            transform.localPosition = localPosition;
            transform.localScale = localScale;
            transform.localRotation = localRotation;
        }

        /// <summary>
        /// Uses the pose stored on the MergeableBone rather than the transform's current local
        /// values.
        /// </summary>
        private void Retarget(MergeableBone source, Transform destination) {
            Vector3 p = source.localPosition;
            Vector3 s = source.localScale;
            Quaternion r = source.localRotation;
            source.transform.parent = destination;
            source.transform.localPosition = p;
            source.transform.localScale = s;
            source.transform.localRotation = r;
        }

        /// <summary>
        /// Parent assignment keeps the world pose and rewrites the local values, so the previous
        /// local values are saved and restored.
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

        public List<Transform> Merge(Transform root) {
            // Transform.Find with a plain name checks only root's direct children. For example, a
            // bone named Tail under a root with no Tail child gets a null destination. It is moved
            // under root with its stored pose, and the result is just [Tail].
            Transform destination = root.Find(name);
            List<Transform> result = new List<Transform>();
            Merge(transform, destination, root, result);
            return result;
        }

        // Result has all roots of non merged bones in source tree part
        private void Merge(Transform source, Transform destination, Transform root, List<Transform> result) {
            if (source != null) {
                bool addDirectlyMergedChild = false;
                // Only names are compared, and a null destination always counts as a mismatch.
                if (!IsCompatibleBone(source, destination)) {
                    addDirectlyMergedChild = true;
                    Transform sourceParent = source.parent;
                    MergeableBone mergeableChild = source.GetComponent<MergeableBone>();
                    if (mergeableChild != null) {
                        Retarget(mergeableChild, root);
                    } else {
                        Retarget(source, root);
                    }
                    result.Add(source);
                    if (destination != null) {
                        Retarget(destination, sourceParent);
                    }
                } else if (destination != null) {
                    // Only plain children of the armature bone move over, while children carrying
                    // MergeableBone stay in place.
                    foreach (Transform child in GetChildren(destination)) {
                        MergeableBone mergeableChild = child.GetComponent<MergeableBone>();
                        if (mergeableChild == null) {
                            Retarget(child, source);
                        }
                    }
                    result.Add(destination);
                }
                // Children are visited only when an armature counterpart exists. Each source child
                // is paired with destination's same-named direct child, or null.
                if (destination != null) {
                    foreach (Transform child in GetChildren(source)) {
                        Transform mergeableChildPair = destination.Find(child.name);
                        // Unmatched children are reparented under the armature bone matched at
                        // this level.
                        Merge(child, mergeableChildPair, addDirectlyMergedChild ? source : destination, result);
                    }
                }
            }
        }

        private bool IsCompatibleBone(Transform a, Transform b) {
            bool isComp = false;
            if (a != null && b != null) {
                isComp = a.name.Equals(b.name);
            }
            return isComp;
        }

        /// <summary>
        /// Copies the children into an array first so callers can reparent them while looping.
        /// </summary>
        private static Transform[] GetChildren(Transform parent) {
            Transform[] children = new Transform[parent.childCount];
            for (int i = 0; i < children.Length; i++) {
                children[i] = parent.GetChild(i);
            }
            return children;
        }
    }
}
