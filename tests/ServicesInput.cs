// Input helpers and test data of the settings and services tests: a player's presses on the screen on top, what a
// label shows, and a small HTTP server on 127.0.0.1 standing in for the cross-promotion servers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public static class ServicesInput
{
	/// <summary>Runs frames until screen id is on top of GUIManager's stack, then the frames of its opening; returns it.</summary>
	public static T Top<T>(int id, float maxSeconds = 5f) where T : GUIBase
	{
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == id, maxSeconds),
			"screen " + id + " not on top; stack " + string.Join(",", GUIManager.instance.guiStack));
		Engine.Frames(3);
		return Assert.IsAssignableFrom<T>(GUIManager.instance.currentGUI);
	}

	/// <summary>Presses the shown button named name under root (as a tap does) and runs the frames that follow.</summary>
	public static void Press(Component root, string name)
	{
		var button = root.GetComponentsInChildren<Button>(false).FirstOrDefault(b => b.name == name);
		Assert.True(button != null, "no shown button " + name + " under " + root.name);
		button.onClick.Invoke();
		Engine.Frames(3);
	}

	/// <summary>Presses the button at that path under the screen on top.</summary>
	public static void Press(string path)
	{
		var top = GUIManager.instance.currentGUI.transform;
		int slash = path.LastIndexOf('/');
		Press(slash < 0 ? top : top.Find(path.Substring(0, slash)), path.Substring(slash + 1));
	}

	/// <summary>The text a label under root shows.</summary>
	public static string Text(Component root, string name) =>
		root.GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == name).text;

	/// <summary>The toggle named name under root.</summary>
	public static Toggle Toggle(Component root, string name) => root.GetComponentsInChildren<Toggle>(true).First(t => t.name == name);

	/// <summary>From the main menu, the shop: the in-app store, once the welcome offer that opens over it is closed.</summary>
	public static BR.UI.GUIIAPStore OpenInAppStore()
	{
		HomeScenes.Press("BtnShop");
		Press(Top<BR.UI.GUI_Push>(ConstGUI.push), "BtnClose");
		return Top<BR.UI.GUIIAPStore>(ConstGUI.inapStore);
	}

	/// <summary>
	/// Coins as a player gets them: the first coin pack of the in-app store, paid (the billing stand-in's PayNext); back
	/// at the main menu after the purchase popup.
	/// </summary>
	public static void BuyCoinPack()
	{
		var store = OpenInAppStore();
		UnityEngine.Purchasing.StandInStore.PayNext("coinspack1");
		Press(store.transform.Find("Scroll/Viewport/Content/Coinspack1Panel"), "BtnBuy");
		Press(Top<GUIBase>(ConstGUI.transactionInfo), "BtnAccept");
		Press(Top<GUIBase>(ConstGUI.inapStore), "BtnClose");
		Top<GUIBase>(ConstGUI.mainMenu);
	}

	/// <summary>The consumable store's hoverboard, bought with coins; back at the main menu.</summary>
	public static void BuyHoverboard()
	{
		HomeScenes.Press("BtnConsumableShop");
		var store = Top<GUIBase>(ConstGUI.consumableShop);
		Press(store.transform.Find("Consumables/Viewport/Content/CardBoard"), "BtnBuy");
		Press(store, "BtnBack");
		Top<GUIBase>(ConstGUI.mainMenu);
	}

	/// <summary>
	/// The endless run ends: the runner runs into the nearest barrier, nobody pays the revive, the new record is shown
	/// and continued; returns the game-over screen.
	/// </summary>
	public static BR.UI.GUIGameOverEndless LoseRun(BR.EndlessGameRules rules)
	{
		Assert.True(Engine.RunUntil(() => rules.character.motor.isGrounded, 1f));
		Engine.RunFor(1f);
		RunInput.RunIntoBarrier(rules.character);
		Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUI is BR.UI.GUIHighScore, 10f), "no record shown");
		ScreenInput.Press("BtnContinue");
		return Top<BR.UI.GUIGameOverEndless>(ConstGUI.gameoverEndless);
	}

	/// <summary>Saved state: the player claimed today's daily gift (no gift popup after a run).</summary>
	public static void GiftClaimedToday() =>
		FilePlayerPrefs.SetString("next_daily_gift_datetime", DateTime.Now.Ticks.ToString());

	/// <summary>A second into a run (once the screens have settled), the pause button: the pause screen on top.</summary>
	public static GUIBase Pause()
	{
		Engine.RunFor(1f);
		ScreenInput.Press("BtnPause");
		return Top<GUIBase>(ConstGUI.pauseEndless);
	}

	/// <summary>The panel that shows of a screen made of panels.</summary>
	public static string ShownPanel(GUIBase screen) =>
		screen.GetComponentsInChildren<GUIBase>(false).First(p => p != screen).name;

	/// <summary>Runs frames, letting the HTTP answers in flight arrive in real time between them, until cond holds.</summary>
	public static bool RunUntilAnswered(Func<bool> cond, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !cond(); i++)
		{
			WebRequestStandIn.WaitForResponses(5f);
			Engine.Frame();
		}
		return cond();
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
