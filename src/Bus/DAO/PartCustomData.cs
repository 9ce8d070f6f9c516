/*
 * An entry wraps one asset reference that resolves to a ClothCharacterAttachment, and a generic
 * base gives each part database its own table of these entries.
 */
using BR.Attachment;
using DAO;
using UnityEngine;

namespace Bus.DAO
{
    [System.Serializable]
    public class PartCustomData : AData
    {
        [SerializeField] private Asset m_clothCharacterAttachment;

        public ClothCharacterAttachment clothCharacterAttachment { get { return m_clothCharacterAttachment.GetAsset<ClothCharacterAttachment>(); } }
    }

    /// <summary>
    /// Each subclass passes itself as C, so every closed type gets its own static Instance and its
    /// own Resources path.
    /// </summary>
    public class PartCustomDataBase<C> : ADataBase<C, PartCustomData> where C:ADataBase<C, PartCustomData>
    {
        public void LoadItem()
        {
            for( int i = data.Count - 1 ; i >= 0 ; i-- )
            {
                var itemSprite = data[ i ].clothCharacterAttachment;
            }
        }
    }
}
