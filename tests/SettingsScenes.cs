// Builders for the settings, language, rate and notification tests (J25–J28): the boot objects and Main-scene
// managers those screens reach (the managers from host/: Scenes, Catalogue, Screens), and the screen prefabs
// (GUIConfig, GUILanguageSelect, GUIRate; the pause screens are GameplayScreens') with their serialized references
// and their buttons wired as the inspector wires them.
using System;
using System.Linq;
using AlbeTix;
using BR.Facebook;
using BR.GPGS;
using BR.UI;
using Language;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static Screens;

public static class SettingsScenes
{
	/// <summary>
	/// The boot scene's objects but GameInit (host/; these screens read the remote configs and the language); returns
	/// once both remote configs are fetched.
	/// </summary>
	public static void Boot()
	{
		Engine.Build(Program.AddBootObjects);
		if (!Engine.RunUntil(() => BxRemoteConfig.instance.Fetched && FirebaseRemoteConfigManager.Instance.Fetched, 5f))
			throw new InvalidOperationException("The remote configs were not fetched.");
	}

	/// <summary>
	/// Main's managers the screens reach (store, sound, social, Facebook) and the GUIManager canvas whose UIDataBase
	/// holds the given screens and the generic popups.
	/// </summary>
	public static GUIManager Managers(params (int id, GameObject prefab)[] screens)
	{
		var all = screens.Concat(new[] { (ConstGUI.popupGeneric, Screens.PopupGeneric()) }).ToArray();
		return Engine.Build(() =>
		{
			var managers = new GameObject("Managers");
			Catalogue.AddBusInventory(managers);
			Scenes.AddSoundManager(managers);
			var social = managers.AddComponent<SocialManager>();
			Engine.SetField(social, "m_cloud", true);
			Engine.SetField(social, "m_saveName", "SaveState");
			managers.AddComponent<BusFacebookManager>();
			var canvas = new GameObject("Canvas", typeof(RectTransform));
			canvas.transform.SetParent(managers.transform);
			var content = Child(canvas, "Content");
			var gui = canvas.AddComponent<GUIManager>();
			Engine.SetField(gui, "m_content", content.GetComponent<RectTransform>());
			Engine.SetField(gui, "m_guiDataBase", Screens.CreateDataBase(all));
			return gui;
		});
	}

	/// <summary>Opens a screen in place of those shown (ReplaceUI) and runs the frames of its transition.</summary>
	public static T Open<T>(int id) where T : GUIBase
	{
		GUIManager.instance.ReplaceUI(id);
		Engine.Frames(3);
		return (T)GUIManager.instance.currentGUI;
	}

	/// <summary>Presses the button named name under root (onClick, as a tap does).</summary>
	public static void Press(Component root, string name)
	{
		var button = root.GetComponentsInChildren<Button>(true).First(b => b.name == name);
		button.onClick.Invoke();
		Engine.Frames(3);
	}

	/// <summary>The text a label under root shows.</summary>
	public static string Text(Component root, string name)
	{
		return root.GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == name).text;
	}

	// ------------------------------------------------------------------ screens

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
		Engine.SetField(config, "m_LanguageName", Label(go, "LanguageName"));
		Label(go, "Title", "guiconfig_title_lbl");
		Engine.SetField(config, "m_panelIOS", Child(go, "PanelIOS"));
		var android = Child(go, "PanelAndroid");
		Engine.SetField(config, "m_panelAndroid", android);
		var google = Button(android, "BtnGoogle", config.GoogleLoginButtonOnClick);
		Engine.SetField(config, "m_bgButton", google.GetComponent<Image>());
		Engine.SetField(config, "m_bglogin", Sprite("SignedIn"));
		Engine.SetField(config, "m_bgSignout", Sprite("SignedOut"));
		Engine.SetField(config, "m_lastSavedText", Label(android, "LastSaved"));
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
		go.AddComponent<LanguageSettings>();
	});

	/// <summary>
	/// GUILanguageSelect: a scroll list whose content holds the language button template (a "{0}" name, a label and
	/// the "BgSelected" mark) as its first child, the accept and close buttons, and a title label.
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
		Label(template, "Name");
		Child(template, "BgSelected");
		Engine.SetField(select, "m_BaseButton", template);
		Engine.SetField(select, "m_Content", content.transform);
		Label(go, "Title", "guilanguageselect_title_lbl");
		Button(go, "BtnAccept", select.AcceptNewLanguage);
		Button(go, "BtnClose", select.CloseButtonOnClick);
		go.AddComponent<LanguageSettings>();
	});

	/// <summary>
	/// GUIRate with its panels in the ConstGUI.Rate order: stars, feedback, thanks, store rating and the single store
	/// rating (the order GUIRate.GetRateSubGui's indices 3 and 4 name).
	/// </summary>
	public static GameObject Rate() => Engine.CreatePrefab("GUIRate", go =>
	{
		var rate = go.AddComponent<GUIRate>();

		var stars = Child(go, "RateStars").AddComponent<GUIRateStars>();
		Engine.SetField(stars, "m_buttons", Enumerable.Range(1, 5).Select(i => Child(stars.gameObject, "Star" + i).AddComponent<Image>()).ToArray());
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

	/// <summary>GUIIAPStore, as far as the notification's store popup needs it: the rewarded-ad button and remove-ads panel.</summary>
	public static GameObject IAPStore() => Engine.CreatePrefab("GUIIAPStore", go =>
	{
		var store = go.AddComponent<GUIIAPStore>();
		Engine.SetField(store, "m_rewardAdButton", Child(go, "BtnRewardAd"));
		Engine.SetField(store, "m_removeAdsPanel", Child(go, "RemoveAdsPanel"));
	});

	// ------------------------------------------------------------------ parts

	/// <summary>A text with its language component (its id serialized when given), the component reference set.</summary>
	public static StringTMSettings Label(GameObject parent, string name, string id = "")
	{
		var go = Child(parent, name);
		var text = go.AddComponent<TextMeshProUGUI>();
		var label = go.AddComponent<StringTMSettings>();
		Engine.SetField(label, "m_component", text);
		Engine.SetField(label, "m_StringId", id);
		return label;
	}

	/// <summary>A uGUI Text with its language component (StringLanguageSettings) and string id.</summary>
	public static StringLanguageSettings TextLabel(GameObject parent, string name, string id)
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
