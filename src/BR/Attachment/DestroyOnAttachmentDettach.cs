/*
 * Destroys its own game object when the attachment it sits on is detached from an armature.
 */
namespace BR.Attachment {
    using UnityEngine;

    public class DestroyOnAttachmentDettach : MonoBehaviour
    {
        #region Messenger Listeners

        private void OnCharacterAttachmentDettached(CharacterArmature armature)
        {
            Destroy(gameObject);
        }

        #endregion
    }
}
