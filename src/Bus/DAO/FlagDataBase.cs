using DAO;
using UnityEngine;

namespace Bus.DAO
{
    /// <summary>
    /// Flags of the players' countries; Instance loads it from Resources/DAO/FlagDataBase.
    /// </summary>
    public class FlagDataBase : ADataBase<FlagDataBase, FlagData>
    {
        /// <summary>
        /// Icon of the flag whose flagName is the country code (case ignored), e.g. "ES". Null for
        /// an empty or unknown country.
        /// </summary>
        public Sprite GetFlagSprite(string country)
        {
            if (string.IsNullOrEmpty(country) || data == null)
                return null;

            for (int i = 0; i < data.Count; i++)
            {
                if (string.Equals(data[i].flagName, country, System.StringComparison.OrdinalIgnoreCase))
                    return data[i].icon;
            }
            return null;
        }
    }
}
