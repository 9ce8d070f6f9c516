/*
 * Finds an attachment's root bone by name: the first transform in the armature's hierarchy,
 * armature itself included, whose name equals boneRootName.
 */
namespace BR.Attachment {
    using System;
    using UnityEngine;

    public class GenericBoneRootProvider : AttachmentBoneRootProvider {

        [SerializeField]
        private string m_boneRootName;

        public string boneRootName {
            get {
                return m_boneRootName;
            }
            set {
                m_boneRootName = value;
            }
        }

        public override Transform GetRootBone(CharacterArmature armature) {
            Transform boneRoot = null;
            // An empty or null name skips the search, and a name that matches nothing also returns
            // null.
            if (boneRootName != null && boneRootName.Length > 0) {
                foreach (Transform transformAux in armature.GetComponentsInChildren<Transform>()) {
                    if (transformAux.name.Equals(boneRootName)) {
                        boneRoot = transformAux;
                        break;
                    }
                }
            }
            return boneRoot;
        }
    }
}
