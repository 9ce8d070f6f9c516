/*
 * Attaches its own attachment to the serialized armature in Start, after the scene's objects have
 * run Awake.
 */
namespace BR.Attachment {
    using UnityEngine;

    [RequireComponent(typeof(CharacterAttachment))]
    public class SelfAttachOnCreate : MonoBehaviour {

        [SerializeField]
        private CharacterArmature m_armature;

        void Start()
        {
            GetComponent<CharacterAttachment>().Attach(m_armature);
        }
    }
}
