/*
 * Defines a store product for one character customization part, keyed by a
 * CharacterCustomizationType, whose constructor fixes its stock cap at 1 so each part can be owned
 * once.
 */
using UnityEngine;
using AlbeTix.Store;

namespace BR.Store
{
    [System.Serializable]
    public class BusCharacterCustomizationPartProduct : BusTypedProduct<CharacterCustomizationType>
    {
        public CharacterCustomizationSet set;

        /// <summary>
        /// Marked as flags, so one product can apply to several character types at once.
        /// </summary>
        [EnumFlag]
        public CharacterType characterType;

        /// <summary>
        /// Kept in serialized data but not shown in the Inspector.
        /// </summary>
        [SerializeField, HideInInspector]
        public CustomizationPart customizationPart;

        public BusCharacterCustomizationPartProduct(string id, string name, string description, float quantity, BusPriceDefinition[] priceDef, CharacterCustomizationType cType) : base(id, name, description, quantity, priceDef, 1, cType)
        {

        }


    }
}
