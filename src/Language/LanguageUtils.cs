/*
 * Maps languages to ISO 639 codes, with "zh-TW" as a regional code, maps codes back to languages,
 * and formats numbers with the culture of a language. Both lookup dictionaries are rebuilt on
 * every property access. The maps are not exact inverses: Hindi yields "en", but "en" maps back to
 * English and no code maps to Hindi. Number formatting builds a specific culture from the mapped
 * code for each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Language
{
    public static class LanguageUtils
    {
        /// <summary>
        /// Returns a new dictionary on each access. Languages not listed make GetCultureCode and
        /// the currency methods throw KeyNotFoundException.
        /// </summary>
        private static IDictionary<SystemLanguage, string> CustomSystemLanguage_Iso639
        {
            get {
                return new Dictionary<SystemLanguage, string>() {
                { SystemLanguage.English, "en" },
                { SystemLanguage.Spanish, "es" },
                { SystemLanguage.Portuguese, "pt" },
                { SystemLanguage.Russian, "ru" },
                { SystemLanguage.French, "fr" },
                { SystemLanguage.Italian, "it" },
                { SystemLanguage.German, "de" },
                { SystemLanguage.Japanese, "ja" },
                { SystemLanguage.Indonesian, "id" },
                { SystemLanguage.Hindi, "en" }, // hindi missing
                { SystemLanguage.Vietnamese, "vi" },
                { SystemLanguage.Thai, "th" },
                { SystemLanguage.Turkish, "tr" },
                { SystemLanguage.Arabic, "ar" },
                { SystemLanguage.Filipino, "fil" },
                { SystemLanguage.Norwegian, "no" },
                { SystemLanguage.Dutch, "nl" },
                { SystemLanguage.Danish, "da" },
                { SystemLanguage.ChineseTraditional, "zh-TW" },
                { SystemLanguage.Swedish, "sv" },
                { SystemLanguage.Korean, "ko" },
                { SystemLanguage.Polish, "pl" },
            };
            }
        }
        /// <summary>
        /// Keys use the default case-sensitive comparer, so "EN" or "pt-BR" are not found.
        /// </summary>
        private static IDictionary<string, SystemLanguage> Iso639_CustomSystemLanguage
        {
            get
            {
                return new Dictionary<string, SystemLanguage>() {
                { "en", SystemLanguage.English },
                { "es", SystemLanguage.Spanish },
                { "pt", SystemLanguage.Portuguese },
                { "ru", SystemLanguage.Russian },
                { "fr", SystemLanguage.French },
                { "it", SystemLanguage.Italian },
                { "de", SystemLanguage.German },
                { "ja", SystemLanguage.Japanese },
                { "id", SystemLanguage.Indonesian },
                { "vi", SystemLanguage.Vietnamese },
                { "th", SystemLanguage.Thai },
                { "tr", SystemLanguage.Turkish },
                { "ar", SystemLanguage.Arabic },
                { "fil", SystemLanguage.Filipino },
                { "no", SystemLanguage.Norwegian },
                { "nl", SystemLanguage.Dutch },
                { "da", SystemLanguage.Danish },
                { "zh-TW", SystemLanguage.ChineseTraditional },
                { "sv", SystemLanguage.Swedish },
                { "ko", SystemLanguage.Korean },
                { "pl", SystemLanguage.Polish },
            };
            }
        }
        /// <summary>
        /// Throws KeyNotFoundException for any language not among the keys.
        /// </summary>
        public static string GetCultureCode(SystemLanguage language)
        {
            return CustomSystemLanguage_Iso639[language];
        }

        public static SystemLanguage GetSystemLanguageFromIso369(string language, SystemLanguage languageDefault)
        {
            // Example: "pt" gives Portuguese, while "pt-BR" gives languageDefault. A null code
            // throws ArgumentNullException from ContainsKey.
            if (Iso639_CustomSystemLanguage.ContainsKey(language))
            {
                return Iso639_CustomSystemLanguage[language];
            }
            return languageDefault;
        }

        public static string ConvertNumberToCurrency(int number, SystemLanguage language)
        {
            // "N0" adds group separators and no decimals: 1234567 gives "1,234,567" with "en" and
            // "1.234.567" with "de".
            return number.ToString("N0", CultureInfo.CreateSpecificCulture(GetCultureCode(language)));
        }
        public static string ConvertNumberToCurrency(float number, SystemLanguage language)
        {
            if (language == SystemLanguage.Japanese)
            {
                // Convert.ToInt32 rounds halves to even, so 2.5 shows as "2" and 3.5 as "4".
                return ConvertNumberToCurrency(Convert.ToInt32(number), language);
            }
            // "N" uses the culture's default decimal count, e.g. 1234.5 with "en" gives
            // "1,234.50".
            return number.ToString("N", CultureInfo.CreateSpecificCulture(GetCultureCode(language)));
        }
        public static string ConvertNumberToCurrency(float number, SystemLanguage language, string formatCustom)
        {
            // formatCustom is any .NET numeric format string, applied with the language's culture.
            return number.ToString(formatCustom, CultureInfo.CreateSpecificCulture(GetCultureCode(language)));
        }

        public static SystemLanguage ConvertSystemLanguageUnityToCustom(UnityEngine.SystemLanguage systemlanguage)
        {
            // Converts by numeric enum value, with no table lookup.
            return (SystemLanguage)systemlanguage;
        }

        public static SystemLanguage ConvertISO639ToSystemLanguageCustom(string systemlanguage)
        {
            // Unlike GetSystemLanguageFromIso369, an unknown code throws KeyNotFoundException
            // instead of falling back to a default.
            return Iso639_CustomSystemLanguage[systemlanguage];
        }
    }
}
