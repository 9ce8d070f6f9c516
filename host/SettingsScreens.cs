// The settings, language and rate screens: prefabs with their serialized references (buttons wired as the inspector
// wires them), in the GUIManager's UIDataBase by ConstGUI id.
using System.Collections.Generic;
using System.Linq;
using BR.UI;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static Screens;

public static class SettingsScreens
{
    /// <summary>The screens of this part, by ConstGUI id.</summary>
    public static IEnumerable<(int id, GameObject prefab)> All() => new List<(int id, GameObject prefab)>
        {
            (ConstGUI.config, Config()),
            (ConstGUI.languageSelect, LanguageSelect()),
            (ConstGUI.rate, Rate()),
        };

    /// <summary>
    /// GUIConfig: music and sound toggles, language, privacy, rate, share, achievements and leaderboard buttons, the
    /// Google sign-in button with its sprites and last-saved date, cloud save and load, the Facebook button and the
    /// consent button; a LanguageSettings root refreshes its labels.
    /// </summary>
    public static GameObject Config() => Engine.CreatePrefab("GUIConfig", go =>
    {
        var config = go.AddComponent<GUIConfig>();
        Engine.SetField(config, "m_sfx", Toggle(go, "ToggleSfx"));
        var music = Toggle(go, "ToggleMusic");
        TextLabel(music.gameObject, "Label", "guiconfig_music_lbl");
        Engine.SetField(config, "m_music", music);
        Engine.SetField(config, "m_LanguageName", IdLabel(go, "LanguageName"));
        IdLabel(go, "Title", "guiconfig_title_lbl");
        Engine.SetField(config, "m_panelIOS", Child(go, "PanelIOS"));
        var android = Child(go, "PanelAndroid");
        Engine.SetField(config, "m_panelAndroid", android);
        var google = Button(android, "BtnGoogle", config.GoogleLoginButtonOnClick);
        Engine.SetField(config, "m_bgButton", google.GetComponent<Image>());
        Engine.SetField(config, "m_bglogin", Sprite("SignedIn"));
        Engine.SetField(config, "m_bgSignout", Sprite("SignedOut"));
        Engine.SetField(config, "m_lastSavedText", IdLabel(android, "LastSaved"));
        Button(android, "BtnSaveCloud", config.SaveOnCloud);
        Button(android, "BtnLoadCloud", config.ShowCloud);
        Button(android, "BtnAchievements", config.AchivementButtonOnClick);
        Button(android, "BtnLeaderboard", config.LeaderBoardButtonOnClick);
        var facebook = Button(go, "BtnFacebook", config.FacebookLogin);
        Engine.SetField(config, "m_facebookButton", facebook.gameObject);
        Engine.SetField(config, "m_connectText", Child(facebook.gameObject, "Connect").AddComponent<TextMeshProUGUI>());
        Engine.SetField(config, "m_disconnectText", Child(facebook.gameObject, "Disconnect").AddComponent<TextMeshProUGUI>());
        Engine.SetField(config, "btn_gamecenter", Child(go, "BtnGameCenter").AddComponent<Image>());
        Engine.SetField(config, "btn_consent", Button(go, "BtnConsent", config.ShowConsentPopup).gameObject);
        Button(go, "BtnLanguage", config.LanguageButtonOnClick);
        Button(go, "BtnPrivacy", config.PricacyPolicyButtonOnClick);
        Button(go, "BtnRate", config.RateButtonOnClick);
        Button(go, "BtnShare", config.ShareButtonOnClick);
        Button(go, "BtnClose", config.CloseButtonOnClick);
        go.AddComponent<Language.LanguageSettings>();
    });

    /// <summary>
    /// GUILanguageSelect: a scroll list whose content holds the language button template (a "{0}" name, a label and the
    /// "BgSelected" mark) as its first child, the accept and close buttons, and a title label.
    /// </summary>
    public static GameObject LanguageSelect() => Engine.CreatePrefab("GUILanguageSelect", go =>
    {
        var select = go.AddComponent<GUILanguageSelect>();
        var scroll = Child(go, "Scroll");
        scroll.AddComponent<ScrollRect>();
        var content = Child(scroll, "Content");
        var template = Child(content, "Language{0}");
        template.AddComponent<Image>();
        template.AddComponent<Button>();
        IdLabel(template, "Name");
        Child(template, "BgSelected");
        Engine.SetField(select, "m_BaseButton", template);
        Engine.SetField(select, "m_Content", content.transform);
        IdLabel(go, "Title", "guilanguageselect_title_lbl");
        Button(go, "BtnAccept", select.AcceptNewLanguage);
        Button(go, "BtnClose", select.CloseButtonOnClick);
        go.AddComponent<Language.LanguageSettings>();
    });

    /// <summary>
    /// GUIRate with its panels in the ConstGUI.Rate order: stars (five star buttons, rate and close), feedback, thanks,
    /// store rating and the single store rating (the order GUIRate.GetRateSubGui's indices 3 and 4 name).
    /// </summary>
    public static GameObject Rate() => Engine.CreatePrefab("GUIRate", go =>
    {
        var rate = go.AddComponent<GUIRate>();

        var stars = Child(go, "RateStars").AddComponent<GUIRateStars>();
        var starButtons = Enumerable.Range(1, 5).Select(i => Button(stars.gameObject, "Star" + i, null)).ToArray();
        for (int i = 0; i < starButtons.Length; i++) Engine.AddPersistentListener(starButtons[i].onClick, stars.StarButtonOnClick, i + 1);
        Engine.SetField(stars, "m_buttons", starButtons.Select(b => b.GetComponent<Image>()).ToArray());
        Engine.SetField(stars, "m_buttonRate", Button(stars.gameObject, "BtnRate", stars.AcceptButtonOnClick).gameObject);
        Button(stars.gameObject, "BtnClose", stars.CloseButtonOnClick);

        var feedback = Child(go, "RateFeedback").AddComponent<GUIRateFeedback>();
        Button(feedback.gameObject, "BtnAccept", feedback.AcceptButtonOnClick);
        Button(feedback.gameObject, "BtnClose", feedback.CloseButtonOnClick);

        var thanks = Child(go, "ThanksFeedback").AddComponent<GUIThanksFeedback>();
        Button(thanks.gameObject, "BtnAccept", thanks.AcceptButtonOnClick);

        var store = StoreRating(go, "RateGooglePlay");
        var single = StoreRating(go, "RateSingleGooglePlay");
        Engine.SetField(rate, "m_subGuis", new GUIBase[] { stars, feedback, thanks, store, single });
    });

    static GUIRateGooglePlay StoreRating(GameObject parent, string name)
    {
        var panel = Child(parent, name).AddComponent<GUIRateGooglePlay>();
        Button(panel.gameObject, "BtnAccept", panel.AcceptButtonOnClick);
        Button(panel.gameObject, "BtnLater", panel.LaterButtonOnClick);
        Button(panel.gameObject, "BtnClose", panel.CloseButtonOnClick);
        return panel;
    }

    /// <summary>A text with its language component, the component reference and its string id (set by the screen when empty).</summary>
    static StringTMSettings IdLabel(GameObject parent, string name, string id = "")
    {
        var go = Child(parent, name);
        var text = go.AddComponent<TextMeshProUGUI>();
        var label = go.AddComponent<StringTMSettings>();
        Engine.SetField(label, "m_component", text);
        Engine.SetField(label, "m_StringId", id);
        return label;
    }

    /// <summary>A uGUI Text with its language component (StringLanguageSettings) and string id.</summary>
    static StringLanguageSettings TextLabel(GameObject parent, string name, string id)
    {
        var go = Child(parent, name);
        var text = go.AddComponent<Text>();
        var label = go.AddComponent<StringLanguageSettings>();
        Engine.SetField(label, "m_component", text);
        Engine.SetField(label, "m_idString", id);
        return label;
    }

    static Toggle Toggle(GameObject parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        return go.AddComponent<Toggle>();
    }

    static Sprite Sprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
