/*
 * Holds one character entry as serialized asset references, a BusRushCharacter and an icon Sprite,
 * and a database keyed by CharacterType that finds an entry by id and returns either asset.
 */
using DAO;
using UnityEngine;

namespace Bus.DAO
{
    [System.Serializable]
    public class CharacterData : AData
    {
        [SerializeField] private Asset m_character;
        [SerializeField] private Asset m_characterIcon;

        public BusRushCharacter character
        {
            get { return m_character.GetAsset<BusRushCharacter>(); }
        }

        public Sprite characterIcon
        {
            get { return m_characterIcon.GetAsset<Sprite>(); }
        }
    }

    public class CharacterDataBase : ADataBase<CharacterDataBase, CharacterData>
    {
        public CharacterData GetDataById(CharacterType characterType)
        {
            // The enum is cast to int and compared with each entry's id, so enum values and ids
            // must agree; a missing id gives null and the getters below then throw.
            return GetDataById((int)characterType);
        }

        public BusRushCharacter GetBusRushCharacterById(CharacterType characterType)
        {
            return GetDataById(characterType).character;
        }

        public Sprite GetCharacterIconByCharacterType(CharacterType characterType)
        {
            return GetDataById(characterType).characterIcon;
        }
    }
}
