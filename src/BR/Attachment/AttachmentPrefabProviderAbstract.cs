/*
 * Base for components that choose an attachment prefab per character.
 */
using UnityEngine;

namespace BR.Attachment
{
    public abstract class AttachmentPrefabProviderAbstract : MonoBehaviour
    {
        public abstract CharacterAttachment SolvePrefab(BusRushCharacter character);
    }
}
