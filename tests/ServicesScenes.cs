// Builders for the service tests (ads, cross-promotion, analytics, Play Games, Facebook, sharing, menu experiments):
// the scene objects those services sit on, with the serialized values a scene file would give them.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlbeTix;
using AlbeTix.CrossPromotion;
using BR;
using BR.Endless;
using BR.Facebook;
using BR.UI;
using BR.GPGS;
using Bus.Achievement;
using Bus.DAO;
using DAO;
using Language.Components;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Screens;

public static class ServicesScenes
{
	/// <summary>
	/// The boot scene's "BxAds" object (host/: ads, native remote config, the native message receiver, the plugin's
	/// analytics and language), once the native remote-config request has completed (GameInit waits for it).
	/// </summary>
	public static BxAds BootAds()
	{
		var ads = Engine.Build(() => Program.AddAdsObject().GetComponent<BxAds>());
		if (!Engine.RunUntil(() => BxRemoteConfig.instance.Fetched, 1f))
			throw new InvalidOperationException("The native remote config was not fetched.");
		return ads;
	}

	/// <summary>BxAds plus a Firebase remote config fetched from the settings file.</summary>
	public static void BootRemoteConfigs()
	{
		BootAds();
		Engine.Build(Program.AddFirebaseRemoteConfig);
		if (!Engine.RunUntil(() => FirebaseRemoteConfigManager.Instance.Fetched, 5f))
			throw new InvalidOperationException("Firebase remote config was not fetched.");
	}

	/// <summary>The program's boot (host/) up to the open main menu.</summary>
	public static void BootToMainMenu()
	{
		if (!Program.StartToMainMenu(60f))
			throw new InvalidOperationException("The main menu did not open.");
	}

	/// <summary>The analytics objects on their own: sender, listener, the native analytics bridge (on BxAds).</summary>
	public static void BuildAnalytics()
	{
		BootAds();
		Engine.Build(() =>
		{
			var go = new GameObject("Analytics");
			go.AddComponent<AnalyticsEventSender>();
			go.AddComponent<AnalyticsListener>();
		});
		Engine.Frame();
	}

	/// <summary>
	/// The Play Games side of Main and of an endless game scene: the store, SocialManager (cloud saves on), the
	/// achievement manager with one achievement (BuyAnyProductNoIAPAchievement, Android id achievementId), and the
	/// endless rules, high-score checker and leaderboard manager; after BootAds. Runs a frame (the store initialises in Start).
	/// </summary>
	public static SocialManager BuildPlayGames(string achievementId)
	{
		BootAds();
		var social = Engine.Build(() =>
		{
			var managers = new GameObject("Managers");
			Catalogue.AddBusInventory(managers);
			var socialManager = managers.AddComponent<SocialManager>();
			Engine.SetField(socialManager, "m_cloud", true);

			var achievements = new GameObject("Achievements");
			var buyAny = new GameObject("BuyAnyProduct").AddComponent<BuyAnyProductNoIAPAchievement>();
			buyAny.transform.SetParent(achievements.transform);
			Engine.SetField(buyAny, "m_achievementId", "buy_any_product");
			var platformId = typeof(Achievement).GetField("_platformId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(buyAny);
			Engine.SetField(platformId, "androidId", achievementId);
			Engine.SetField(achievements.AddComponent<AchievementManager>(), "m_achievements", new List<Achievement> { buyAny });

			var game = new GameObject("EndlessGame");
			game.AddComponent<EndlessGameRules>();
			game.AddComponent<HighscoreChecker>();
			game.AddComponent<LeaderboardManager>();
			return socialManager;
		});
		Engine.Frame();
		return social;
	}

	/// <summary>
	/// The Facebook manager of Main with the store it gives to, after BootAds, and the store's page scroll whose fourth
	/// page is the Facebook card (ButtonStoreFacebook). Runs two frames (the SDK's init answers in the next one).
	/// </summary>
	public static BusFacebookManager BuildFacebook()
	{
		BootAds();
		var facebook = Engine.Build(() =>
		{
			var managers = new GameObject("Managers");
			Catalogue.AddBusInventory(managers);
			var manager = new GameObject("Facebook").AddComponent<BusFacebookManager>();

			var scroll = new GameObject("StoreScroll", typeof(RectTransform));
			var content = Child(scroll, "Content");
			scroll.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
			scroll.AddComponent<HorizontalScrollSnap>();
			foreach (var page in new[] { "Coins", "Gems", "Packs" })
				Child(content, page);
			Child(content, "FacebookCard").AddComponent<ButtonStoreFacebook>();
			return manager;
		});
		Engine.Frames(2);
		return facebook;
	}

	/// <summary>Puts screen prefabs into the running GUIManager's UIDataBase, as the asset holds them (after a boot).</summary>
	public static void AddScreens(params GameObject[] screens)
	{
		var dataBase = (UIDataBase)typeof(GUIManager).GetField("m_guiDataBase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GUIManager.instance);
		foreach (var prefab in screens)
		{
			Engine.RegisterResource("UI/" + prefab.name, prefab);
			var data = new UIData { id = ScreenIds[prefab.name] };
			Engine.SetField(data, "m_ui", new Asset("UI/" + prefab.name));
			dataBase.data.Add(data);
		}
	}

	static readonly Dictionary<string, int> ScreenIds = new Dictionary<string, int>
	{
		{ "GUIShareScreen", ConstGUI.shareScreenshot }, { "GUIImageSave", ConstGUI.shareImage },
	};

	/// <summary>The screenshot screen (GUI_ShareScreen): panel 0 the endless stage (left out here), panel 1 the multiplayer podium.</summary>
	public static GameObject ShareScreenPrefab() => Engine.CreatePrefab("GUIShareScreen", go =>
	{
		var screen = go.AddComponent<GUI_ShareScreen>();
		var endless = Child(go, "ShareEndless");
		endless.SetActive(false);
		var panel = Child(go, "ShareMultiplayer");
		var multiplayer = panel.AddComponent<GUIShareMultiplayer>();
		Engine.SetField(multiplayer, "m_buttons", Child(panel, "Buttons"));
		Engine.SetField(multiplayer, "m_imgRender", Child(panel, "Render").AddComponent<RawImage>());
		Engine.SetField(screen, "m_subGuis", new GUIBase[] { endless.AddComponent<GUIShareEndless>(), multiplayer });
	});

	/// <summary>The picture popup (GUI_imageSave): the caption, the picture, the Facebook share button.</summary>
	public static GameObject ImageSavePrefab() => Engine.CreatePrefab("GUIImageSave", go =>
	{
		var popup = go.AddComponent<GUI_imageSave>();
		var caption = Child(go, "Caption");
		caption.AddComponent<TextMeshProUGUI>();
		Engine.SetField(popup, "text", caption.AddComponent<StringTMSettings>());
		Engine.SetField(popup, "m_facebookShareButton", Child(go, "FacebookShare"));
		Engine.SetField(popup, "m_image", Child(go, "Picture").AddComponent<RawImage>());
	});

	/// <summary>The multiplayer game over's podium view with its render camera (CameraShare), as it stands when the share screen opens.</summary>
	public static Camera BuildPodiumView() => Engine.Build(() =>
	{
		var podium = new GameObject("PodiumView(Clone)");
		var cameraGo = new GameObject("ShareCamera");
		cameraGo.transform.SetParent(podium.transform);
		var camera = cameraGo.AddComponent<Camera>();
		camera.enabled = false;
		Engine.SetField(cameraGo.AddComponent<CameraShare>(), "m_camera", camera);
		return camera;
	});

	/// <summary>A row of menu buttons (after BootRemoteConfigs) under one parent, with the given component on the parent.</summary>
	public static (T row, Transform[] buttons) BuildButtonRow<T>(params string[] names) where T : Component
	{
		return Engine.Build(() =>
		{
			var parent = new GameObject("Buttons", typeof(RectTransform));
			var buttons = new Transform[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				var button = Child(parent, names[i]);
				button.AddComponent<Image>();
				button.AddComponent<Button>();
				buttons[i] = button.transform;
			}
			return (parent.AddComponent<T>(), buttons);
		});
	}

	/// <summary>The children's names in sibling order.</summary>
	public static string[] Order(Transform parent)
	{
		var names = new string[parent.childCount];
		for (int i = 0; i < names.Length; i++) names[i] = parent.GetChild(i).name;
		return names;
	}

	/// <summary>Runs frames, letting the HTTP answers in flight arrive in real time between them, until cond holds.</summary>
	public static bool RunUntilAnswered(Func<bool> cond, int maxFrames = 200)
	{
		for (int i = 0; i < maxFrames && !cond(); i++)
		{
			WebRequestStandIn.WaitForResponses(5f);
			Engine.Frame();
		}
		return cond();
	}

	/// <summary>
	/// The Main scene's cross-promotion objects: the manager (interstitial views, with its interstitial and
	/// load-screen prefabs), the ads proxy, the click analytics and the analytics sender (after BootAds: the ads
	/// object's language component).
	/// </summary>
	public static CrossPromotionManager BuildCrossPromotion()
	{
		var interstitial = InterstitialViewPrefab();
		var loadScreen = DoubleViewPrefab();
		return Engine.Build(() =>
		{
			var go = new GameObject("CrossPromotion");
			go.AddComponent<AnalyticsEventSender>();
			var manager = go.AddComponent<CrossPromotionManager>();
			Engine.SetField(manager, "m_AdType", AdType.Interstitial);
			Engine.SetField(manager, "m_AdPrefabs", new List<ACPView> { interstitial, loadScreen });
			Engine.SetField(go.AddComponent<BxAdsCrossPromotionProxy>(), "m_CrossPromotionManager", manager);
			Engine.SetField(go.AddComponent<CrossPromotionAnalytics>(), "m_CrossPromotionManager", manager);
			return manager;
		});
	}

	/// <summary>InterstitialCPView: one layout per screen orientation (size Small), each with a portrait and a landscape panel.</summary>
	static InterstitialCPView InterstitialViewPrefab()
	{
		InterstitialCPView view = null;
		Engine.CreatePrefab("InterstitialCP", go =>
		{
			view = go.AddComponent<InterstitialCPView>();
			view.adType = AdType.Interstitial;
			var settings = new List<InterstitialCPView.ModeSetting>();
			foreach (var orientation in new[] { InterstitialCPView.Orientation.Vertical, InterstitialCPView.Orientation.Horizontal })
			{
				var layout = Child(go, "Small" + orientation);
				foreach (var panelName in new[] { "Vertical", "Horizontal" })
				{
					var panel = Child(layout, panelName);
					Child(panel, "Icon").AddComponent<Image>();
					foreach (var button in new[] { "InstallButton", "CloseButton", "InfoButton" })
						Child(panel, button).AddComponent<Button>();
				}
				settings.Add(new InterstitialCPView.ModeSetting { orientation = orientation, uiGo = layout.transform, sizeType = InterstitialMode.Small });
			}
			Engine.SetField(view, "m_InterstitialSetting", settings);
		});
		return view;
	}

	/// <summary>DoubleView: two slots, a continue button, an info panel, and the games it can show ("MS2", "COW", "CAR").</summary>
	static DoubleView DoubleViewPrefab()
	{
		var buttonPrefab = Engine.CreatePrefab("PromotionButton", go => { go.AddComponent<RectTransform>(); go.AddComponent<Image>(); go.AddComponent<Button>(); });
		var infoPanel = Engine.CreatePrefab("InfoPanel");
		DoubleView view = null;
		Engine.CreatePrefab("DoubleView", go =>
		{
			view = go.AddComponent<DoubleView>();
			view.adType = AdType.LoadScreen;
			Engine.SetField(view, "m_Position1", Child(go, "Position1").GetComponent<RectTransform>());
			Engine.SetField(view, "m_Position2", Child(go, "Position2").GetComponent<RectTransform>());
			var next = Child(go, "ContinueButton");
			next.SetActive(false);
			Engine.SetField(view, "m_ContinueButton", next);
			Engine.SetField(view, "m_InfoPanel", infoPanel);
			var games = new List<DoubleView.DoubleSetting>();
			foreach (var id in new[] { "MS2", "COW", "CAR" })
				games.Add(new DoubleView.DoubleSetting { id = id, gameName = "Game " + id, fileName = id.ToLower() + ".png",
					url = "https://play.google.com/store/apps/details?id=com.example." + id.ToLower(), prefab = buttonPrefab.GetComponent<Button>() });
			Engine.SetField(view, "m_DoubleSettings", games);
		});
		return view;
	}

	/// <summary>
	/// A small HTTP server on 127.0.0.1 for the cross-promotion images and click reports: "/&lt;w&gt;x&lt;h&gt;.png" answers a
	/// PNG header of that size, anything else 404. Records the paths and queries asked for. Dispose stops it.
	/// </summary>
	public sealed class ImageServer : IDisposable
	{
		readonly HttpListener m_listener = new HttpListener();
		readonly List<string> m_requests = new List<string>();
		public readonly string Url;

		public ImageServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port;
			m_listener.Prefixes.Add(Url + "/");
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string[] Requests { get { lock (m_requests) return m_requests.ToArray(); } }

		void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = m_listener.GetContext(); }
				catch (Exception) { return; }
				string path = context.Request.Url.AbsolutePath;
				lock (m_requests) m_requests.Add(context.Request.Url.PathAndQuery);
				var size = path.TrimStart('/').Replace(".png", "").Split('x');
				if (path.EndsWith(".png") && size.Length == 2 && int.TryParse(size[0], out int w) && int.TryParse(size[1], out int h))
				{
					var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52,
						(byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 };
					context.Response.ContentType = "image/png";
					context.Response.OutputStream.Write(png, 0, png.Length);
				}
				else context.Response.StatusCode = 404;
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			m_listener.Stop();
			m_listener.Close();
		}
	}
}
