using System.Collections.Generic;
using System.Linq;
using BR.Multiplayer;
using BR.Store;
using BR.UI;
using BR.UI.Multiplayer;
using Language.Components;
using PrinoNex.UNet;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests : GameTest
{
    static BusInventory Inventory => BusInventory.Instance;
    static float Stock(MultiplayerConsumableType type) => Inventory.GetMultiplayerConsumableProduct(type).stock;
    static float Boxes => Inventory.GetConsumableProduct(ConsumableType.PickupBox).stock;
    static float Coins => Inventory.GetCurrencyStock(CurrencyType.virtualCoin);
    static GUIBase Current => GUIManager.instance.currentGUI;

    static readonly MultiplayerConsumableType[] Types = { MultiplayerConsumableType.Mine, MultiplayerConsumableType.Bubble,
        MultiplayerConsumableType.Bazooka, MultiplayerConsumableType.SpeedBoost, MultiplayerConsumableType.UltimateOrb };

    /// <summary>
    /// A player's saved state, set before the start: the basic tutorial done, coins, pickup boxes and the stock of each
    /// multiplayer pickup (as the store saves them).
    /// </summary>
    static void SavedPlayer(float coins, float boxes, params (MultiplayerConsumableType type, float stock)[] pickups)
    {
        FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
        FilePlayerPrefs.SetString("StoreCurrency_virtualCoin", "{\"Stock\":\"" + coins + "\"}");
        FilePlayerPrefs.SetString("StoreProduct_csmPickupBox", "{\"Stock\":\"" + boxes + "\"}");
        foreach (var (type, stock) in pickups) FilePlayerPrefs.SetString("StoreProduct_mcsm" + type, "{\"Stock\":\"" + stock + "\"}");
    }

    /// <summary>From the start (multiplayer switched on remotely) the menu's multiplayer button, until the multiplayer home takes input.</summary>
    GUIMultiplayerHome StartToHome(string remote = "")
    {
        RemoteSettings("{\"multiplayer_enabled\": true" + remote + "}");
        HomeScenes.StartToMainMenu();
        HomeScenes.Press("BtnModeMultiplayer");
        return Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
    }

    /// <summary>Runs frames until the screen is on top and takes input (its show transition ended).</summary>
    static T Open<T>(int id, float maxSeconds = 5f) where T : GUIBase
    {
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == id && Current.inputActive, maxSeconds), "screen " + id);
        return Assert.IsAssignableFrom<T>(Current);
    }

    /// <summary>The shown button of that name on the screen on top.</summary>
    static Button ButtonOnTop(string name) =>
        Current.GetComponentsInChildren<Button>(true).Single(b => b.name == name && b.gameObject.activeInHierarchy);

    /// <summary>Presses the button of that name on the screen on top, as a player can: shown and enabled.</summary>
    static void Press(string name)
    {
        var button = ButtonOnTop(name);
        Assert.True(button.enabled && button.interactable, name + " takes presses");
        button.onClick.Invoke();
    }

    /// <summary>A tap on the home's item of that pickup, at the point of the screen where it shows.</summary>
    static void Tap(GUIMultiplayerHome home, MultiplayerConsumableType type)
    {
        var item = Item(home, type);
        var rect = (RectTransform)item.transform;
        var camera = GUIManager.instance.GetComponent<Canvas>().worldCamera;
        Vector2 point = camera.WorldToScreenPoint(rect.TransformPoint(rect.rect.center));
        ExecuteEvents.Execute(item.GetComponentInParent<EventTrigger>().gameObject, new PointerEventData(EventSystem.current) { position = point }, ExecuteEvents.pointerClickHandler);
    }

    static GUIButtonItemMultiplayer Item(GUIMultiplayerHome home, MultiplayerConsumableType type) =>
        home.GetComponentsInChildren<GUIButtonItemMultiplayer>().Single(i => i.multiplayerConsumableType == type);

    /// <summary>The count the item shows (stock less what the slots hold).</summary>
    static int Shown(GUIMultiplayerHome home, MultiplayerConsumableType type) => int.Parse(Item(home, type).GetComponentInChildren<Text>().text);

    static MultiplayerConsumableType[] Slots(GUIMultiplayerHome home) =>
        home.GetComponentsInChildren<GUIButtonPickup>().OrderBy(s => s.indexSlot).Select(s => s.multiplayerConsumableType).ToArray();

    static string Text(Component screen, string name) =>
        screen.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;

    [Fact]
    public void J29_MultiplayerHome()
    {
        SavedPlayer(800, 1, (MultiplayerConsumableType.Mine, 1), (MultiplayerConsumableType.Bazooka, 2), (MultiplayerConsumableType.SpeedBoost, 1));
        var home = StartToHome();

        // First visit: the three slots are filled at random from the four pickups in stock, the player is named after
        // the character, and the free box waits on the box button.
        Assert.Equal(3, Slots(home).Count(t => t != MultiplayerConsumableType.None));
        Assert.Equal(1, Types.Sum(t => Shown(home, t)));
        Assert.StartsWith("Roy", Configuration.nicknameUser);
        Assert.Equal(Configuration.nicknameUser, Text(home, "UserName"));
        Assert.Equal("1", Text(home, "Quantity"));
        Assert.Equal(Color.white, ButtonOnTop("BtnQuickMatch").GetComponent<Image>().color);

        // A slot, then an item: the slot takes it (the one unit not equipped) and the selection moves on; an item with
        // none left does nothing.
        Press("PickupSlot0");
        var spare = Types.Single(t => Shown(home, t) == 1);
        Tap(home, spare);
        Assert.Equal(spare, Slots(home)[0]);
        Assert.Equal(spare, Inventory.equippedMultiplayerConsumables[0]);
        Assert.True(home.transform.Find("PickupSlot1/Selected").gameObject.activeSelf);
        var before = Slots(home)[1];
        Tap(home, MultiplayerConsumableType.Bubble);
        Assert.Equal(before, Slots(home)[1]);

        // The free box: three prizes, each added to the stock of its pickup and shown in the box.
        float stock = Types.Sum(Stock);
        Press("BtnBuyBox");
        var boxes = Open<GUIBuyPickups>(ConstGUI.buyPickupBox);
        Press("BtnOpenFree");
        Assert.Equal(0f, Boxes);
        var prizes = Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.sprite.name).ToList();
        Assert.Equal(3, prizes.Count);
        Assert.All(prizes, prize => Assert.Contains(prize, Types.Select(t => t.ToString())));
        Assert.True(Types.Sum(Stock) >= stock + 3);
        // None left: OK brings the buy button, and a box bought with coins is opened at once.
        Press("BtnOk");
        float price = Inventory.GetConsumableProduct(ConsumableType.PickupBox).GetPrice(CurrencyType.virtualCoin);
        Assert.Equal(price.ToString(), Text(boxes, "Price"));
        stock = Types.Sum(Stock);
        Press("BtnBuy");
        Assert.Equal(800f - price, Coins);
        Assert.Equal(0f, Boxes);
        Assert.True(Types.Sum(Stock) >= stock + 3);
        Press("BtnBack");
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
        Assert.False(home.transform.Find("BtnBuyBox/PickupsFree").gameObject.activeSelf);

        // Nickname: too short can't be sent; a banned word is refused with a popup; a good one is saved and shown.
        string nickname = Configuration.nicknameUser;
        Press("BtnUserName");
        var screen = Open<GUINickNameMultiplayer>(ConstGUI.nicknameMultiplayer);
        var input = screen.GetComponentInChildren<InputField>();
        input.text = "Abe";
        Assert.False(ButtonOnTop("BtnContinue").enabled);
        input.text = "TheCheater";
        Press("BtnContinue");
        var popup = Open<GUIPopupsGenerics>(ConstGUI.popupGeneric);
        Assert.Equal("guinicknamebaned_lbl", popup.GetComponentInChildren<GUIAcceptInfo>().GetComponentInChildren<StringTMSettings>().stringId);
        Press("BtnAccept");
        Open<GUINickNameMultiplayer>(ConstGUI.nicknameMultiplayer);
        Assert.Equal(nickname, Configuration.nicknameUser);
        input.text = "Runner";
        Press("BtnContinue");
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
        Assert.Equal("Runner", Configuration.nicknameUser);
        Assert.Equal("Runner", Text(home, "UserName"));

        // Random pickups fill the three slots again; they are saved when the game goes to the background.
        Press("BtnRandomPickups");
        Assert.DoesNotContain(MultiplayerConsumableType.None, Slots(home));
        Engine.ApplicationPause(true);
        Assert.Equal(Slots(home), Enumerable.Range(0, 3).Select(i => (MultiplayerConsumableType)FilePlayerPrefs.GetInt("EquippedConsumable" + i, -1)));
        AssertNoExceptions();
    }

    /// <summary>The home's hint of that name shows.</summary>
    static bool Shows(GUIMultiplayerHome home, string hint) =>
        home.GetComponentsInChildren<Transform>(true).Single(t => t.name == hint).gameObject.activeInHierarchy;

    /// <summary>
    /// J39, the multiplayer home's hints: a new player with one box and no pickups sees them on quick match, the
    /// nickname, the slots and the box button (white: fewer than three pickups). A slot pressed ends the slots' hint;
    /// the box opened (its pickups make three, no box is left) ends the box's when its screen closes.
    /// </summary>
    [Fact]
    public void J39_MultiplayerHomeHints()
    {
        SavedPlayer(0, 1);
        var home = StartToHome();
        Assert.All(new[] { "QuickMatchHint", "UserNameHint", "PickupSlotsHint", "PickUpBoxesHint" }, hint => Assert.True(Shows(home, hint), hint));
        Assert.Equal(Color.white, home.transform.Find("BtnBuyBox/PickUpBoxesHint").GetComponent<Image>().color);

        Press("PickupSlot0");
        Assert.False(Shows(home, "PickupSlotsHint"));

        Press("BtnBuyBox");
        Open<GUIBuyPickups>(ConstGUI.buyPickupBox);
        Press("BtnOpenFree");
        Press("BtnOk");
        Assert.True(Shows(home, "PickUpBoxesHint"));
        Press("BtnBack");
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
        Assert.False(Shows(home, "PickUpBoxesHint"));
        Assert.True(Shows(home, "QuickMatchHint") && Shows(home, "UserNameHint"));
        AssertNoExceptions();
    }

    /// <summary>
    /// The multiplayer button's lock, "flag;level" kept on the device the first time: the remote flag can lift a saved
    /// lock but not set one, and a lock on level 0 never opens.
    /// </summary>
    [Theory]
    [InlineData("true;3", "false;1", true, "false;1")]
    [InlineData("false;1", "true;3", true, "false;1")]
    [InlineData("true;0", "true;0", false, "true;0")]
    public void The_multiplayer_lock_is_lifted_remotely_but_not_set(string saved, string remote, bool unlocked, string savedAfter)
    {
        FilePlayerPrefs.SetInt("LastCompletedTutorialPhase", (int)TutorialPhase.Completed);
        FilePlayerPrefs.SetString("multiplayer_lock_condition_local", saved);
        RemoteSettings("{\"multiplayer_enabled\": true, \"multiplayer_lock_condition\": \"" + remote + "\"}");
        HomeScenes.StartToMainMenu();

        HomeScenes.Press("BtnModeMultiplayer");

        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == (unlocked ? ConstGUI.multiplayerHome : ConstGUI.popupGeneric), 3f));
        Assert.Equal(savedAfter, FilePlayerPrefs.GetString("multiplayer_lock_condition_local"));
        AssertNoExceptions();
    }

    /// <summary>
    /// From the multiplayer home to a race under way: quick match loads the offline server scene, the lobby hosts the
    /// session, the rules add two bots, load the map and start the race after the countdown.
    /// </summary>
    void StartRace(List<string> loaded = null)
    {
        if (loaded != null) SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        StartToHome();
        Press("BtnQuickMatch");
        Assert.True(HomeScenes.RunToScene(Scenes.MultiplayerOffline));
        Open<GUIMultiplayerLobby>(ConstGUI.multiplayerLobby);
        Assert.True(Engine.RunUntil(() => Local != null && Local.status == NetworkPlayerStatus.Playing, 20f), "race started");
        Assert.Equal(ConstGUI.ingameMultiplayer, GUIManager.instance.currentGUIId);
    }

    static MultiplayerGameRules Rules => MultiplayerGameRules.current;
    static MultiplayerSession Session => MultiplayerSessionManager.currentSession;
    static NetworkPlayerInfo Local => Session?.localPlayerInfo;
    static BusRushCharacter Player => Rules.character;
    static IEnumerable<BusRushCharacter> Bots => Rules.playerInfoToCharacter.Where(p => p.Key.isBot).Select(p => p.Value);
    static PickupHandler Pickups(BusRushCharacter racer) => racer.GetComponent<PickupHandler>();

    /// <summary>Runs the race until the player holds a pickup and the in-game pickup button has rolled to it.</summary>
    static void RunToPickup() => Assert.True(Engine.RunUntil(() => Pickups(Player).actualPickup != null &&
        !ButtonOnTop("BtnPickup").transform.Find("Roll").GetComponent<Animation>().isPlaying, 10f), "pickup button");

    /// <summary>The racers the game stuns from now on.</summary>
    static List<BusRushCharacter> Stunned()
    {
        var stunned = new List<BusRushCharacter>();
        Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.Stunned, stunned.Add);
        return stunned;
    }

    [Fact]
    public void J30_RaceAgainstBots()
    {
        SavedPlayer(100, 0, (MultiplayerConsumableType.Mine, 3));
        var loaded = new List<string>();
        StartRace(loaded);

        // The race against bots on this device (J31: quick match never takes the online lobby): the local host on port
        // 7777, two bots driven by their AI, the three slots' pickups spent.
        Assert.DoesNotContain(Scenes.MultiplayerLobby, loaded);
        Assert.Contains(RaceScenes.Map, loaded);
        Assert.True(UNetwork.current.isHost && UNetwork.current.isHostLocal);
        Assert.Equal(7777, UNetwork.current.port);
        Assert.Equal(NetworkGameState.InGame, Session.networkGameInfo.state);
        Assert.Equal(2, Bots.Count());
        Assert.All(Bots, bot => Assert.NotNull(bot.GetComponentInChildren<BusCharacterIA>()));
        Assert.Equal(0f, Stock(MultiplayerConsumableType.Mine));

        // The player runs through a pickup box (a Mine, the only pickup equipped) and drops a banana; running over its
        // own banana does nothing to it.
        var stunned = Stunned();
        RunToPickup();
        Assert.Equal(MultiplayerConsumableType.Mine, Pickups(Player).actualPickup.type);
        Press("BtnPickup");
        var banana = Object.FindObjectsOfType<Banana>().Single();
        PhysicsSteps.Watch(banana);
        Engine.RunFor(0.5f);
        Assert.DoesNotContain(Player, stunned);
        // The bots take the boxes of their lanes and their AI uses what they got.
        var bot = Bots.First();
        Assert.True(Engine.RunUntil(() => Pickups(bot).actualPickup != null, 5f), "bot took a box");
        Assert.True(Engine.RunUntil(() => Pickups(bot).actualPickup == null, 5f), "bot used its pickup");

        // The finish line ranks the racers in the order they cross; the race is over once all have.
        var racers = Session.playerList.ToList();
        Assert.True(Engine.RunUntil(() => racers.All(p => p.status == NetworkPlayerStatus.GameOver), 40f), "all finished");
        Assert.Equal(new byte[] { 0, 1, 2 }, racers.Select(p => p.playerPosition).OrderBy(p => p));
        Assert.Equal(NetworkGameState.GameOver, Session.networkGameInfo.state);

        // Game over: the player's prize by place, the ranking, and the podium with each racer on its place.
        var gameOver = Open<GUIMultiplayerGameOver>(ConstGUI.gameoverMultiplayer, 10f);
        int place = Local.playerPosition;
        Assert.Equal(100f + MultiplayerScreens.Prizes[place].coins, Coins);
        Assert.Equal(MultiplayerScreens.Prizes[place].boxes, Boxes);
        Engine.Frame();
        Assert.Equal(Configuration.nicknameUser, Text(gameOver, "Name" + place));
        var podium = Object.FindObjectOfType<PodiumController>();
        foreach (var racer in racers)
        {
            Assert.Equal(racer.characterType, podium.transform.Find("Pivot" + racer.playerPosition).GetComponentInChildren<BusRushCharacter>().characterType);
            Assert.Equal(racer.playerName, podium.transform.Find("Name" + racer.playerPosition).GetComponent<Text>().text);
        }
        Assert.Equal(1, Configuration.playMultiplayerCount);

        // Play again: back to the multiplayer home, the session closed.
        Press("BtnPlay");
        Assert.True(HomeScenes.RunToScene("Home", 20f));
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome, 20f);
        Assert.Null(Session);
        AssertNoExceptions();
    }

    /// <summary>
    /// J38 from a race: the game over's share opens the share screen on the podium (its camera renders to the screen's
    /// picture); share takes the podium's picture at the camera's next render and shows it in the picture popup, whose
    /// share hands the file to the native share sheet with the multiplayer caption; back from the sheet, the game over.
    /// </summary>
    [Fact]
    public void J38_SharingARace()
    {
        SavedPlayer(0, 0, ThreeOf(MultiplayerConsumableType.Mine));
        StartRace();
        Assert.True(Engine.RunUntil(() => Session.playerList.All(p => p.status == NetworkPlayerStatus.GameOver), 40f), "all finished");
        Open<GUIMultiplayerGameOver>(ConstGUI.gameoverMultiplayer, 10f);

        Press("BtnShare");
        var share = Open<GUI_ShareScreen>(ConstGUI.shareScreenshot);
        var podium = Object.FindObjectOfType<PodiumController>().GetComponentInChildren<CameraShare>();
        Assert.Same(podium.CameraRender.targetTexture, share.transform.Find("ShareMultiplayer/Render").GetComponent<RawImage>().texture);
        ScreenInput.Press("BtnShare");
        // The engine renders the podium's camera (the stand-in draws nothing on its own).
        podium.CameraRender.Render();
        Open<GUI_imageSave>(ConstGUI.shareImage);
        ScreenInput.Press("BtnShare");

        var shared = Assert.Single(NativeShare.Shared);
        Assert.Equal(System.IO.Path.Combine(Application.persistentDataPath, "Screenshot.png"), shared.FilePath);
        Assert.Equal(Language.LanguageSettings.GetString("gui_gameovermultiplayer_sharedescription"), shared.Body);
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Open<GUIMultiplayerGameOver>(ConstGUI.gameoverMultiplayer);
        AssertNoExceptions();
    }

    static (MultiplayerConsumableType, float) ThreeOf(MultiplayerConsumableType type) => (type, 3);

    /// <summary>
    /// A rocket flies ahead in its lane and clears the first obstacle it meets; the ultimate orb sweeps ahead across the
    /// lanes and stuns the racers it meets (the bots, running level with the player). Neither touches the racer who fired it.
    /// </summary>
    [Theory]
    [InlineData(MultiplayerConsumableType.Bazooka)]
    [InlineData(MultiplayerConsumableType.UltimateOrb)]
    public void A_fired_pickup_hits_what_is_ahead(MultiplayerConsumableType type)
    {
        SavedPlayer(0, 0, ThreeOf(type));
        StartRace();
        var stunned = Stunned();
        RunToPickup();
        // The rocket is fired with the barriers in its reach.
        if (type == MultiplayerConsumableType.Bazooka) Assert.True(Engine.RunUntil(() => Player.currentDistance > 100f, 5f));
        var barriers = Object.FindObjectsOfType<ObstacleController>();
        var barrier = barriers.Single(b => Mathf.Abs(b.transform.position.x - Player.transform.position.x) < 1f);

        Press("BtnPickup");

        var shot = Object.FindObjectsOfType<MultiplayerPickup>().Single(p => p.ownerId == Local.id);
        Assert.Equal(type, shot.type);
        PhysicsSteps.Watch(shot);
        if (type == MultiplayerConsumableType.Bazooka)
        {
            Assert.True(Engine.RunUntil(() => barrier == null, 5f), "rocket hit");
            Assert.Equal(barriers.Length - 1, Object.FindObjectsOfType<ObstacleController>().Length);
            Engine.Frame();
            Assert.True(shot == null);
            Assert.Empty(stunned);
        }
        else
        {
            Assert.True(Engine.RunUntil(() => stunned.Count > 0, 1f), "orb hit");
            Assert.All(stunned, racer => Assert.Contains(racer, Bots));
            Assert.All(stunned, racer => Assert.Equal(0f, racer.currentSpeed));
            Assert.NotEmpty(Object.FindObjectsOfType<LightningBolt>());
            // The stun wears off.
            Engine.RunFor(1.5f);
            Assert.All(stunned, racer => Assert.True(racer.currentSpeed > 0f));
        }
        Assert.DoesNotContain(Player, stunned);
        AssertNoExceptions();
    }

    /// <summary>A speed boost puts the racer on its board at 1.5 times the speed, easing back to normal over its time.</summary>
    [Fact]
    public void A_speed_boost_speeds_the_player_up_for_a_while()
    {
        SavedPlayer(0, 0, ThreeOf(MultiplayerConsumableType.SpeedBoost));
        StartRace();
        RunToPickup();
        float normal = Player.currentSpeed;

        Press("BtnPickup");

        Assert.InRange(Player.currentSpeed, normal * 1.45f, normal * 1.5f);
        Assert.NotNull(Player.armature.GetComponentInChildren<Board>());
        Assert.True(Engine.RunUntil(() => Player.GetComponentInChildren<BR.Multiplayer.Pickup.SpeedBoost>() == null, 15f), "boost over");
        Assert.Equal(normal, Player.currentSpeed, 2);
        Assert.Null(Player.armature.GetComponentInChildren<Board>());
        AssertNoExceptions();
    }

    /// <summary>
    /// A racer that runs into an obstacle knocks it away; without a bubble it is slowed to half speed for a while, with
    /// one the bubble takes the hit and bursts.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void An_obstacle_slows_the_racer_unless_a_bubble_takes_the_hit(bool bubble)
    {
        SavedPlayer(0, 0, ThreeOf(bubble ? MultiplayerConsumableType.Bubble : MultiplayerConsumableType.Mine));
        StartRace();
        RunToPickup();
        Assert.True(Engine.RunUntil(() => Player.currentDistance > 220f, 15f), "near the barriers");
        if (bubble)
        {
            Press("BtnPickup");
            Assert.NotNull(Player.GetComponentInChildren<Bubble>());
        }
        float normal = Player.currentSpeed;
        var barrier = Object.FindObjectsOfType<ObstacleController>().Single(o => Mathf.Abs(o.transform.position.x - Player.transform.position.x) < 1f);

        Assert.True(Engine.RunUntil(() => barrier == null, 5f), "barrier hit");

        Assert.Null(Player.GetComponentInChildren<Bubble>());
        if (bubble) Assert.Equal(normal, Player.currentSpeed, 2);
        else
        {
            Assert.Equal(normal * 0.5f, Player.currentSpeed, 0);
            Engine.RunFor(1.5f);
            Assert.Equal(normal, Player.currentSpeed, 2);
        }
        AssertNoExceptions();
    }

    /// <summary>
    /// Quick match needs the three slots filled and a connection; otherwise the error popup says why and its button
    /// helps: slots empty with stock enough (0) fills them at random, too little stock (2) opens the pickup box, no
    /// connection (1) closes the popup and loads nothing.
    /// </summary>
    [Theory]
    [InlineData(3f, true, 0, "BtnEquip")]
    [InlineData(2f, false, 2, "BtnBox")]
    [InlineData(3f, false, 1, "BtnAccept")]
    public void Quick_match_without_three_pickups_or_a_connection_shows_why(float stock, bool emptySlots, int errorIndex, string button)
    {
        SavedPlayer(0, 0, (MultiplayerConsumableType.Mine, stock));
        if (emptySlots) FilePlayerPrefs.SetInt("firstEntryToMultiplayer", 1);
        var home = StartToHome();
        if (errorIndex == ConstGUI.Error.ConnectionError) Engine.InternetReachability = NetworkReachability.NotReachable;

        Press("BtnQuickMatch");

        var popup = Open<GUIErrorMultiplayers>(ConstGUI.error);
        Assert.Equal(errorIndex, popup.GetIntExtra("index", -1));
        Press(button);
        if (errorIndex == ConstGUI.Error.pickupsInsufficient) Open<GUIBuyPickups>(ConstGUI.buyPickupBox);
        else Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
        if (errorIndex == ConstGUI.Error.pickupNoSelected) Assert.DoesNotContain(MultiplayerConsumableType.None, Slots(home));
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        AssertNoExceptions();
    }

    /// <summary>
    /// The remote list of banned words ("a;b"): any case, anywhere in the name, empty entries skipped.
    /// </summary>
    [Theory]
    [InlineData("XxAbCxX", "zz;abc", false)]
    [InlineData("Runner", ";;", true)]
    public void A_nickname_with_a_remotely_banned_word_is_refused(string name, string remoteBans, bool saved)
    {
        SavedPlayer(0, 0);
        StartToHome(", \"Multiplayer_nickname_banned\": \"" + remoteBans + "\"");
        string before = Configuration.nicknameUser;
        Press("BtnUserName");
        var screen = Open<GUINickNameMultiplayer>(ConstGUI.nicknameMultiplayer);

        screen.GetComponentInChildren<InputField>().text = name;
        Press("BtnContinue");

        Open<GUIBase>(saved ? ConstGUI.multiplayerHome : ConstGUI.popupGeneric);
        Assert.Equal(saved ? name : before, Configuration.nicknameUser);
        AssertNoExceptions();
    }
}
