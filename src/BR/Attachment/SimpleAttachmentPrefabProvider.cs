/*
 * Hands out the one serialized attachment prefab for every character; SolvePrefab ignores the
 * character it is given.
 */
using UnityEngine;

namespace BR.Attachment
{
    public class SimpleAttachmentPrefabProvider : AttachmentPrefabProviderAbstract
    {
        [SerializeField]
        private CharacterAttachment m_prefab;

        public override CharacterAttachment SolvePrefab(BusRushCharacter character)
        {
            return m_prefab;
        }
    }
}
