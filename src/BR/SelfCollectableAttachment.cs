/*
 * When a collider tagged Player enters this object's trigger, the component asks its prefab
 * provider for an attachment prefab suited to that character. It then instantiates the prefab,
 * attaches it to the character's armature and destroys the pickup.
 */
using UnityEngine;
using BR.Attachment;

namespace BR
{
    /// <summary>
    /// Character will be getting the attachment added by touching this
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class SelfCollectableAttachment : MonoBehaviour
    {
        [SerializeField]
        private AttachmentPrefabProviderAbstract m_attachmentPrefabProvider = null;

        public AttachmentPrefabProviderAbstract attachmentPrefabProvider
        {
            get
            {
                return m_attachmentPrefabProvider;
            }
            set
            {
                m_attachmentPrefabProvider = value;
            }
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("Player"))
            {
                var character = collider.GetComponentInParent<BusRushCharacter>();
                // The provider receives the character, so the prefab it returns can depend on
                // which character touched the pickup. The character is found on the tagged
                // collider or one of its parents.
                var attachment = Object.Instantiate(attachmentPrefabProvider.SolvePrefab(character));
                attachment.Attach(character.armature);
                Destroy(gameObject);
            }
        }
    }
}
