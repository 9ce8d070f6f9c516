/*
 * Picks the magnet attachment prefab for a character. It uses the current set's magnet attachment
 * when a set is active and defines one, and otherwise the serialized default.
 */
namespace BR.Attachment {
    using UnityEngine;

    public class MagnetAttachmentPrefabProvider : AttachmentPrefabProviderAbstract
    {
        [SerializeField]
        private CharacterAttachment m_prefab;

        public override CharacterAttachment SolvePrefab(BusRushCharacter character)
        {
            CharacterAttachment attachment = m_prefab;
            SetController setController = character.setCustomization.currentSetObj;
            if (setController != null && setController.magnetAttachment != null)
            {
                attachment = setController.magnetAttachment;
            }

            return attachment;
        }
    }
}
