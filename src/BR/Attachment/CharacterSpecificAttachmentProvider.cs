/*
 * Chooses the attachment prefab for a character by its CharacterType, using a per-type list and
 * falling back to one default prefab.
 */
using UnityEngine;

namespace BR.Attachment
{
    public class CharacterSpecificAttachmentProvider : AttachmentPrefabProviderAbstract
    {
        [SerializeField]
        protected CharacterAttachment m_defaultPrefab;

        public CharacterAttachment defaultPrefab
        {
            get
            {
                return m_defaultPrefab;
            }

            set
            {
                m_defaultPrefab = value;
            }
        }

        [SerializeField]
        private AttachmentKeyValue[] m_characterSpecificPrefab;

        public AttachmentKeyValue[] characterSpecificPrefabs
        {
            get
            {
                return m_characterSpecificPrefab;
            }

            set
            {
                m_characterSpecificPrefab = value;
            }
        }


        public override CharacterAttachment SolvePrefab(BusRushCharacter character)
        {
            // Linear search in array order: the first entry whose characterId equals the
            // character's type wins, so later duplicates are never used.
            foreach(AttachmentKeyValue keyValue in characterSpecificPrefabs)
            {
                if(keyValue.characterId.Equals(character.characterType))
                {
                    return keyValue.prefab;
                }
            }

            // Also returned when the list is empty; it is null if no default was assigned.
            return defaultPrefab;
        }

        [System.Serializable]
        public class AttachmentKeyValue
        {
            [SerializeField]
            public CharacterType characterId;
            [SerializeField]
            public CharacterAttachment prefab;
        }
    }
}
