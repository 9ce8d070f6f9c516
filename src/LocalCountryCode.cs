/*
 * Maps the device's system language to a two-letter country code through a fixed table. A language
 * missing from the table falls back to the Unknown entry, "US". The parameterless overload reads
 * Application.systemLanguage.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalCountryCode
{
    /// <summary>
    /// Mapping of SystemLanguage to country codes according to 
    /// https://developer.amazon.com/de/docs/fire-tv/device-codes-identifyi.html.
    /// Countries with multiple SystemLanguages have been resolved manually.
    /// </summary>
    private static readonly Dictionary<SystemLanguage, string> CountryCodes = new Dictionary<SystemLanguage, string>()
    {
        { SystemLanguage.Afrikaans, "ZA" },
        { SystemLanguage.Arabic, "SA" },
        { SystemLanguage.Basque, "ES" },
        { SystemLanguage.Belarusian, "BY" },
        { SystemLanguage.Bulgarian, "BG" },
        { SystemLanguage.Catalan, "ES" },
        { SystemLanguage.Chinese, "CN" },
        { SystemLanguage.Czech, "CZ" },
        { SystemLanguage.Danish, "DK" },
        { SystemLanguage.Dutch, "NL" },
        { SystemLanguage.English, "US" },
        { SystemLanguage.Estonian, "EE" },
        { SystemLanguage.Faroese, "FO" },
        { SystemLanguage.Finnish, "FI" },
        { SystemLanguage.French, "FR" },
        { SystemLanguage.German, "DE" },
        { SystemLanguage.Greek, "GR" },
        { SystemLanguage.Hebrew, "IL" },
        { SystemLanguage.Hungarian, "HU" },
        { SystemLanguage.Icelandic, "IS" },
        { SystemLanguage.Indonesian, "ID" },
        { SystemLanguage.Italian, "IT" },
        { SystemLanguage.Japanese, "JP" },
        { SystemLanguage.Korean, "KR" },
        { SystemLanguage.Latvian, "LV" },
        { SystemLanguage.Lithuanian, "LT" },
        { SystemLanguage.Norwegian, "NO" },
        { SystemLanguage.Polish, "PL" },
        { SystemLanguage.Portuguese, "PT" },
        { SystemLanguage.Romanian, "RO" },
        { SystemLanguage.Russian, "RU" },
        { SystemLanguage.Serbian, "RS" },
        { SystemLanguage.Slovak, "SK" },
        { SystemLanguage.Slovenian, "SI" },
        { SystemLanguage.Spanish, "ES" },
        { SystemLanguage.Swedish, "SE" },
        { SystemLanguage.Thai, "TH" },
        { SystemLanguage.Turkish, "TR" },
        { SystemLanguage.Ukrainian, "UA" },
        { SystemLanguage.Vietnamese, "VN" },
        { SystemLanguage.Unknown, "US" }
    };

    /// <summary>
    /// Extension method; e.g. SystemLanguage.Spanish gives "ES". Basque, Catalan and Spanish all
    /// give "ES", so a code cannot be mapped back to a single language, and a language with no
    /// entry, such as ChineseSimplified, returns "US".
    /// </summary>
    public static string ToCountryCode(this SystemLanguage language)
    {
        string countryCode;
        if (CountryCodes.TryGetValue(language, out countryCode))
        {
            return countryCode;
        }
        // Relies on the Unknown entry being in the table; without it this lookup would throw
        // KeyNotFoundException.
        return CountryCodes[SystemLanguage.Unknown];
    }

    public static string ToCountryCode()
    {
        // Reads the device language on every call; nothing is cached.
        return ToCountryCode(Application.systemLanguage);
    }
}
