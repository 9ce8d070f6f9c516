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
    static GUIBase Current => GUIManager.instance.currentGUI;

    static BusInventory Inventory => BusInventory.Instance;

    /// <summary>No script threw (the engine logs an exception and goes on).</summary>
    static void NoErrors() => Assert.True(MultiplayerScenes.Errors.Count == 0, string.Join("\n", MultiplayerScenes.Errors));

    static float Stock(MultiplayerConsumableType type) => Inventory.GetMultiplayerConsumableProduct(type).stock;
    static float Boxes => Inventory.GetConsumableProduct(ConsumableType.PickupBox).stock;

    /// <summary>Runs frames until the screen is on top and has taken input (its show transition ended).</summary>
    static T Open<T>(int id) where T : GUIBase
    {
        Assert.True(Engine.RunUntil(() => GUIManager.instance.currentGUIId == id && Current.inputActive, 5f), "screen " + id);
        return (T)Current;
    }

    /// <summary>A touch on the middle of a UI element of the overlay canvas (the canvas is laid out on the screen first).</summary>
    static PointerEventData TapOn(RectTransform rect)
    {
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, Vector2.zero, null, out _);
        return new PointerEventData(null) { position = rect.position };
    }

    static T Field<T>(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.MissingFieldException(name);
    }

    static MultiplayerConsumableType Equipped(int slot) => (MultiplayerConsumableType)FilePlayerPrefs.GetInt("EquippedConsumable" + slot, -1);

    [Fact]
    public void J29_MultiplayerHome()
    {
        MultiplayerScenes.RegisterScenes();
        MultiplayerScenes.BuildApp(new float[] { 1, 0, 2, 0, 0 }, pickupBoxes: 1, coins: 800);

        // The main menu's multiplayer button opens the home.
        GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome);
        var home = Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);

        // First visit: the three slots are filled at random from the stock (one Mine, two Bazookas), and the player
        // gets a nickname made from the character's name.
        var equipped = Inventory.equippedMultiplayerConsumables;
        Assert.Equal(new[] { MultiplayerConsumableType.Mine, MultiplayerConsumableType.Bazooka, MultiplayerConsumableType.Bazooka },
            equipped.OrderBy(t => t));
        Assert.Equal(1, FilePlayerPrefs.GetInt("firstEntryToMultiplayer"));
        Assert.StartsWith("Roy", Configuration.nicknameUser);
        Assert.Equal(Configuration.nicknameUser, Field<Text>(home, "m_userNameText").text);
        Assert.Equal("1", Field<Text>(home, "m_pickupsFreeQuantityText").text);

        // The free box is opened: three prizes, each added to the stock of its pickup.
        float before = MultiplayerScenes.BoxPrizes.Sum(p => Stock(p.type));
        home.ButtonBuyBoxOnClick();
        var boxes = Open<GUIBuyPickups>(ConstGUI.buyPickupBox);
        boxes.ButtonOpenFreeOnClick();
        Assert.Equal(0f, Boxes);
        var shown = Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.sprite.name).ToList();
        Assert.Equal(3, shown.Count);
        float won = shown.Sum(name => MultiplayerScenes.BoxPrizes.First(p => p.type.ToString() == name).quantity);
        Assert.Equal(before + won, MultiplayerScenes.BoxPrizes.Sum(p => Stock(p.type)));
        // No box left: the home hides its free-box panel; the next box is bought with coins and opened at once.
        Assert.False(Field<GameObject>(home, "m_pickupsFreePanel").activeSelf);
        boxes.CheckChangeButtons();
        Assert.True(Field<GameObject>(boxes, "m_buttonBuy").activeSelf);
        float price = float.Parse(Field<Text>(boxes, "m_priceText").text);
        Assert.Equal(Inventory.GetConsumableProduct(ConsumableType.PickupBox).GetPrice(CurrencyType.virtualCoin), price);
        boxes.ButtonBuyOnClick();
        Assert.Equal(800f - price, Inventory.GetCurrencyStock(CurrencyType.virtualCoin));
        Assert.Equal(0f, Boxes);
        boxes.ButtonOkOnClick();
        boxes.OnCancel();
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);

        // Nickname: a name with a banned word is refused with a popup; a good one is saved and shown on the home.
        home.ChangeUserNameButtonOnClick();
        var nickname = Open<GUINickNameMultiplayer>(ConstGUI.nicknameMultiplayer);
        var input = Field<InputField>(nickname, "m_nicknameInput");
        input.text = "TheCheater";
        Field<Button>(nickname, "m_continueButton").onClick.Invoke();
        var popup = Open<GUIPopupsGenerics>(ConstGUI.popupGeneric);
        Assert.Equal("guinicknamebaned_lbl", popup.GetComponentInChildren<GUIAcceptInfo>().GetComponentInChildren<StringTMSettings>().stringId);
        popup.GetComponentInChildren<GUIAcceptInfo>().AcceptButtonOnClick();
        Open<GUINickNameMultiplayer>(ConstGUI.nicknameMultiplayer);
        Assert.StartsWith("Roy", Configuration.nicknameUser);
        input.text = "Runner";
        Field<Button>(nickname, "m_continueButton").onClick.Invoke();
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
        Assert.Equal("Runner", Configuration.nicknameUser);
        Assert.Equal("Runner", Field<Text>(home, "m_userNameText").text);

        // Equipping by taps: a slot is chosen, then an item; the selection moves on to the next slot.
        var items = Field<RectTransform>(home, "m_transformContent").GetComponentsInChildren<GUIButtonItemMultiplayer>().ToList();
        for (int i = 0; i < items.Count; i++) ((RectTransform)items[i].transform).anchoredPosition = new Vector2(-300 + 150 * i, 200);
        var slots = Field<GUIButtonPickup[]>(home, "m_pickupButtons");
        GUIButtonItemMultiplayer Item(MultiplayerConsumableType type) => items.First(x => x.multiplayerConsumableType == type);
        home.SelectButton(slots[0]);
        var boughtPrize = shown.Select(n => MultiplayerScenes.BoxPrizes.First(p => p.type.ToString() == n).type).First();
        home.Select(TapOn(Item(boughtPrize).rectTranform));
        Assert.Equal(boughtPrize, slots[0].multiplayerConsumableType);
        Assert.True(Field<Image>(slots[1], "m_bgSelect").gameObject.activeSelf);
        // SpeedBoost has no stock: the tap does nothing.
        home.Select(TapOn(Item(MultiplayerConsumableType.SpeedBoost).rectTranform));
        Assert.NotEqual(MultiplayerConsumableType.SpeedBoost, slots[1].multiplayerConsumableType);

        // The equipment is saved when the game goes to the background.
        Engine.ApplicationPause(true);
        var expected = Inventory.equippedMultiplayerConsumables;
        Assert.Equal(boughtPrize, expected[0]);
        Assert.Equal(expected, new[] { Equipped(0), Equipped(1), Equipped(2) });
        NoErrors();
    }

    /// <summary>
    /// The multiplayer button's lock: "flag;level" from remote config, kept on the device the first time. Locked while
    /// the flag is set and level (n-1) of City1 is not complete; the remote flag can lift a saved lock but not set one.
    /// </summary>
    [Theory]
    [InlineData(null, "true;3", 0f, false, false, "true;3")]
    [InlineData(null, "true;3", 1f, true, true, "true;3")]
    [InlineData("true;3", "false;1", 0f, true, false, "false;1")]
    [InlineData(null, null, 0f, true, false, "false;1")]
    [InlineData("true;0", "true;0", 1f, false, false, "true;0")]
    public void J29_MultiplayerButtonLock(string saved, string remote, float level2Progress, bool unlocked, bool highlighted, string savedAfter)
    {
        if (remote != null) RemoteSettings("{\"multiplayer_lock_condition\": \"" + remote + "\"}");
        if (saved != null) FilePlayerPrefs.SetString("multiplayer_lock_condition_local", saved);
        MultiplayerScenes.BuildApp(new float[5]);

        var buttonLock = MultiplayerScenes.BuildButtonLock(level2Progress);
        Engine.Frame();

        Assert.Equal(unlocked, buttonLock.IsUnlock());
        Assert.Equal(unlocked ? Color.white : Color.grey, buttonLock.GetComponentInChildren<Text>().color);
        Assert.Equal(!unlocked, buttonLock.GetComponent<Image>().material == Field<Material>(buttonLock, "m_LockMaterial"));
        Assert.Equal(highlighted, buttonLock.transform.Find("Lights").gameObject.activeSelf);
        Assert.Equal(highlighted, buttonLock.GetComponent<Animation>().IsPlaying("UnlockMultiplayer"));
        Assert.Equal(savedAfter, FilePlayerPrefs.GetString("multiplayer_lock_condition_local"));
        NoErrors();
    }

    [Fact]
    public void A_multiplayer_game_loaded_from_the_cloud_unlocks_the_button()
    {
        RemoteSettings("{\"multiplayer_lock_condition\": \"true;3\"}");
        MultiplayerScenes.BuildApp(new float[5]);
        var buttonLock = MultiplayerScenes.BuildButtonLock(0f);
        Engine.Frame();
        Assert.False(buttonLock.IsUnlock());

        FilePlayerPrefs.SetInt("PlayMultiplayerCount", 2);
        Messenger.Broadcast((uint)BusEvent.CloudEvents.LoadFromCloud, true);

        Assert.True(buttonLock.IsUnlock());
        Assert.Equal("false;1", FilePlayerPrefs.GetString("multiplayer_lock_condition_local"));
        Assert.Equal(Color.white, buttonLock.GetComponentInChildren<Text>().color);
    }

    static MultiplayerGameRules Rules => MultiplayerGameRules.current;
    static MultiplayerSession Session => MultiplayerSessionManager.currentSession;
    static NetworkPlayerInfo Local => Session.localPlayerInfo;
    static BusRushCharacter CharacterOf(NetworkPlayerInfo player) => Rules.playerInfoToCharacter[player];
    static Collider BodyOf(NetworkPlayerInfo player) => CharacterOf(player).motor.GetComponent<Collider>();

    /// <summary>
    /// From the multiplayer home to a race under way: quick match loads the offline server scene, the lobby hosts the
    /// session, the rules add two bots, load the map and start the race after the countdown.
    /// </summary>
    static void StartRace(float[] pickupStock, float coins = 0f)
    {
        MultiplayerScenes.RegisterScenes();
        MultiplayerScenes.BuildApp(pickupStock, coins: coins);
        GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome);
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome).QuickMatch();
        Open<GUIMultiplayerLobby>(ConstGUI.multiplayerLobby);
        Assert.True(Engine.RunUntil(() => Local != null && Local.status == NetworkPlayerStatus.Playing, 20f), "race started");
    }

    /// <summary>
    /// Runs the race as the physics would: each frame, a racer whose distance reached the finish line's enters its
    /// trigger. Returns the racers in the order they crossed.
    /// </summary>
    static List<NetworkPlayerInfo> RunToFinish(float maxSeconds = 60f)
    {
        var finish = Object.FindObjectOfType<RunFinishLine>();
        float finishDistance = PathController.Instance.GetDistance(finish.transform.position);
        var crossed = new List<NetworkPlayerInfo>();
        Assert.True(Engine.RunUntil(() =>
        {
            foreach (var pair in Rules.playerInfoToCharacter.OrderByDescending(p => p.Value.currentDistance))
                if (!crossed.Contains(pair.Key) && pair.Value.currentDistance >= finishDistance)
                {
                    crossed.Add(pair.Key);
                    finish.SendMessage("OnTriggerEnter", BodyOf(pair.Key));
                }
            return crossed.Count == Rules.playerInfoToCharacter.Count;
        }, maxSeconds), "every racer crossed the line");
        return crossed;
    }

    [Fact]
    public void J30_RaceAgainstBots()
    {
        // Three Mines: the slots hold a Mine each, so the box gives a Mine (banana).
        StartRace(new float[] { 3, 0, 0, 0, 0 }, coins: 100);

        Assert.Equal(MultiplayerScenes.ServerOffline, SceneManager.GetActiveScene().name);
        // The lobby hosts the session on the device (port 7777); the rules set the race under way.
        Assert.True(UNetwork.current.isHost && UNetwork.current.isHostLocal);
        Assert.Equal(7777, UNetwork.current.port);
        Assert.Equal(NetworkGameState.InGame, Session.networkGameInfo.state);
        var bots = Session.playerList.Where(p => p.isBot).ToList();
        Assert.Equal(2, bots.Count);
        Assert.Equal(3, Rules.playerInfoToCharacter.Count);
        Assert.All(bots, bot => Assert.NotNull(CharacterOf(bot).GetComponentInChildren<BusCharacterIA>()));
        Assert.Equal(ConstGUI.ingameMultiplayer, GUIManager.instance.currentGUIId);
        // The equipped pickups are spent when the race starts.
        Assert.Equal(0f, Stock(MultiplayerConsumableType.Mine));

        Engine.RunFor(1f);
        Assert.All(Rules.playerInfoToCharacter.Values, c => Assert.True(c.currentDistance > 0f));

        // The pickup button does nothing before a pickup is taken.
        var ingame = (GUIInGameMultiplayer)Current;
        ingame.ActivePickupOnClick();
        Engine.Frame();
        Assert.Empty(Object.FindObjectsOfType<MultiplayerPickup>());

        // The player runs through a pickup box: a pickup is drawn from its slots and its button shows.
        var boxes = Object.FindObjectsOfType<BR.Multiplayer.PickupBox>().OrderBy(b => b.transform.position.z).ToArray();
        boxes[0].SendMessage("OnTriggerEnter", BodyOf(Local));
        Assert.False(boxes[0].gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => Field<bool>(ingame, "m_buttonPickupAvailable"), 3f), "pickup button");
        Assert.Equal(MultiplayerConsumableType.Mine, CharacterOf(Local).GetComponent<PickupHandler>().actualPickup.type);

        // Pressed: a banana drops where the player is. The player's own banana does nothing to it; the first bot
        // runs into it and is stunned for a while.
        var stunned = new List<BusRushCharacter>();
        Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.Stunned, stunned.Add);
        ingame.ActivePickupOnClick();
        Engine.Frame();
        var banana = Object.FindObjectsOfType<Banana>().Single();
        banana.SendMessage("OnTriggerEnter", BodyOf(Local));
        Assert.Empty(stunned);
        var victim = CharacterOf(bots[0]);
        banana.SendMessage("OnTriggerEnter", BodyOf(bots[0]));
        Assert.Equal(new[] { victim }, stunned);
        Assert.Equal(0f, victim.currentSpeed);
        Engine.RunFor(1.5f);
        Assert.True(victim.currentSpeed > 0f);

        // The second bot takes the next box's pickup; its driver uses it after a short wait.
        var bot = CharacterOf(bots[1]).GetComponent<PickupHandler>();
        boxes[1].SendMessage("OnTriggerEnter", BodyOf(bots[1]));
        Assert.NotNull(bot.actualPickup);
        Assert.True(Engine.RunUntil(() => bot.actualPickup == null, 5f), "bot used its pickup");

        // The finish line ranks the racers in the order they cross; the player's prize follows its place.
        var order = RunToFinish();
        Assert.Equal(Enumerable.Range(0, 3).Select(i => (byte)i), order.Select(p => p.playerPosition));
        // A racer that touches the line again keeps its place.
        Object.FindObjectOfType<RunFinishLine>().SendMessage("OnTriggerEnter", BodyOf(order[0]));
        Assert.Equal(3, Object.FindObjectOfType<RunFinishLine>().podium.Count);
        Assert.Equal(0, order[0].playerPosition);
        Assert.All(order, p => Assert.Equal(NetworkPlayerStatus.GameOver, p.status));
        Assert.Equal(NetworkGameState.GameOver, Session.networkGameInfo.state);
        var gameOver = Open<GUIMultiplayerGameOver>(ConstGUI.gameoverMultiplayer);
        int place = Local.playerPosition;
        Assert.Equal(100f + MultiplayerScenes.Prizes[place].coins, Inventory.GetCurrencyStock(CurrencyType.virtualCoin));
        Assert.Equal(MultiplayerScenes.Prizes[place].boxes, Boxes);
        Assert.Equal(Configuration.nicknameUser, Field<Text[]>(gameOver, "m_playerNames")[place].text);

        // The podium puts each racer on the pivot of its place.
        var podium = Object.FindObjectOfType<PodiumController>();
        Engine.Frame();
        var pivots = Field<Transform[]>(podium, "m_characterPivots");
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(order[i].characterType, pivots[i].GetComponentInChildren<BusRushCharacter>().characterType);
            Assert.Equal(order[i].playerName, Field<Text[]>(podium, "m_playerNames")[i].text);
        }
        Assert.Equal(1, Configuration.playMultiplayerCount);
        NoErrors();
    }

    /// <summary>The player takes the pickup box and presses the pickup button.</summary>
    static void UsePickup()
    {
        Object.FindObjectOfType<BR.Multiplayer.PickupBox>().SendMessage("OnTriggerEnter", BodyOf(Local));
        var ingame = (GUIInGameMultiplayer)Current;
        Assert.True(Engine.RunUntil(() => Field<bool>(ingame, "m_buttonPickupAvailable"), 3f), "pickup button");
        ingame.ActivePickupOnClick();
        Engine.Frame();
    }

    static float[] ThreeOf(MultiplayerConsumableType type)
    {
        var stock = new float[5];
        stock[(int)type - 1] = 3;
        return stock;
    }

    /// <summary>A rocket or an orb leaves the player, passes through it, and stuns the first other racer it touches.</summary>
    [Theory]
    [InlineData(MultiplayerConsumableType.Bazooka)]
    [InlineData(MultiplayerConsumableType.UltimateOrb)]
    public void A_fired_pickup_stuns_the_racer_it_hits(MultiplayerConsumableType type)
    {
        StartRace(ThreeOf(type));
        var stunned = new List<BusRushCharacter>();
        Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.Stunned, stunned.Add);
        UsePickup();

        var shot = Object.FindObjectsOfType<MultiplayerPickup>().Single();
        Assert.Equal(type, shot.type);
        Assert.Equal(Local.id, shot.ownerId);
        shot.SendMessage("OnTriggerEnter", BodyOf(Local));
        Assert.Empty(stunned);

        var bot = Session.playerList.First(p => p.isBot);
        shot.SendMessage("OnTriggerEnter", BodyOf(bot));
        Assert.Equal(new[] { CharacterOf(bot) }, stunned);
        Assert.Equal(0f, CharacterOf(bot).currentSpeed);
        if (type == MultiplayerConsumableType.UltimateOrb)
            Assert.Single(Object.FindObjectsOfType<LightningBolt>());
        Engine.RunFor(1.5f);
        Assert.True(CharacterOf(bot).currentSpeed > 0f);
        NoErrors();
    }

    /// <summary>A speed boost puts the racer on its board at 1.5 times the speed, easing back to normal over its time.</summary>
    [Fact]
    public void A_speed_boost_speeds_the_player_up_for_a_while()
    {
        StartRace(ThreeOf(MultiplayerConsumableType.SpeedBoost));
        var player = CharacterOf(Local);
        float normal = player.currentSpeed;
        var boosts = new List<BusRushCharacter>();
        Messenger.AddListener<BusRushCharacter>((uint)MultiplayerEvents.CharacterEvents.SpeedBoostStart, boosts.Add);

        UsePickup();

        Assert.Equal(new[] { player }, boosts);
        Assert.InRange(player.currentSpeed, normal * 1.45f, normal * 1.5f);
        Assert.NotNull(player.armature.GetComponentInChildren<Board>());
        Assert.True(Engine.RunUntil(() => player.GetComponentInChildren<BR.Multiplayer.Pickup.SpeedBoost>() == null, 15f), "boost over");
        Assert.Equal(normal, player.currentSpeed, 2);
        Assert.Null(player.armature.GetComponentInChildren<Board>());
        NoErrors();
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
        StartRace(ThreeOf(bubble ? MultiplayerConsumableType.Bubble : MultiplayerConsumableType.Mine));
        var player = CharacterOf(Local);
        if (bubble)
        {
            UsePickup();
            Assert.NotNull(player.GetComponentInChildren<Bubble>());
        }
        Engine.RunFor(0.5f);
        float normal = player.currentSpeed;

        var obstacle = Engine.Build(() =>
        {
            var go = new GameObject("Obstacle");
            go.AddComponent<ObstacleController>();
            return go.AddComponent<BoxCollider>();
        });
        var body = BodyOf(Local);
        player.SendMessage("OnCollisionEnter", new Collision(obstacle, Vector3.back,
            new ContactPoint(player.transform.position, Vector3.back, body, obstacle)));
        Engine.Frame();

        Assert.True(obstacle == null);
        Assert.Null(player.GetComponentInChildren<Bubble>());
        if (bubble)
            Assert.Equal(normal, player.currentSpeed, 2);
        else
        {
            Assert.Equal(normal * 0.5f, player.currentSpeed, 0);
            Engine.RunFor(1.5f);
            Assert.Equal(normal, player.currentSpeed, 2);
        }
        NoErrors();
    }

    /// <summary>
    /// Quick match needs the three slots filled and a connection; otherwise the error popup says why (0: slots empty but
    /// enough stock to fill them, 2: not enough stock, 1: no connection, where the popup is told not to load a scene)
    /// and no scene is loaded.
    /// </summary>
    [Theory]
    [InlineData(3f, false, true, 0)]
    [InlineData(2f, false, true, 2)]
    [InlineData(3f, true, false, 1)]
    public void Quick_match_without_three_pickups_or_a_connection_shows_why(float stock, bool firstVisit, bool online, int errorIndex)
    {
        if (!firstVisit) FilePlayerPrefs.SetInt("firstEntryToMultiplayer", 1);
        if (!online) Engine.InternetReachability = NetworkReachability.NotReachable;
        MultiplayerScenes.RegisterScenes();
        MultiplayerScenes.BuildApp(new float[] { stock, 0, 0, 0, 0 });
        GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome);
        var home = Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);

        home.QuickMatch();

        var popup = Open<GUIErrorMultiplayers>(ConstGUI.error);
        Assert.Equal(errorIndex, popup.GetIntExtra("index", -1));
        Engine.Frames(2);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Assert.Equal(errorIndex != 1, popup.GetBoolExtra("is_load_scene", true));
        NoErrors();
    }

    /// <summary>
    /// A nickname needs at least four letters and no banned word: the remote list ("a;b", any case, anywhere in the
    /// name, empty entries skipped) or the shipped list (matched on the name in capitals).
    /// </summary>
    [Theory]
    [InlineData("Abe", "", false)]
    [InlineData("XxAbCxX", "zz;abc", false)]
    [InlineData("Runner", ";;", true)]
    [InlineData("Badger", "", true)]
    public void A_nickname_is_saved_only_when_allowed(string name, string remoteBans, bool saved)
    {
        if (remoteBans != "") RemoteSettings("{\"Multiplayer_nickname_banned\": \"" + remoteBans + "\"}");
        MultiplayerScenes.BuildApp(new float[] { 3, 0, 0, 0, 0 });
        Configuration.nicknameUser = "Roy42";
        GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome);
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome).ChangeUserNameButtonOnClick();
        var screen = Open<GUINickNameMultiplayer>(ConstGUI.nicknameMultiplayer);

        Field<InputField>(screen, "m_nicknameInput").text = name;
        var button = Field<Button>(screen, "m_continueButton");
        Assert.Equal(name.Length >= 4, button.enabled);
        screen.ContinueButtonOnClick();
        Engine.RunFor(0.5f);

        Assert.Equal(saved ? name : "Roy42", Configuration.nicknameUser);
        int expectedScreen = saved ? ConstGUI.multiplayerHome : ConstGUI.popupGeneric;
        Assert.Equal(expectedScreen, GUIManager.instance.currentGUIId);
        NoErrors();
    }

    /// <summary>
    /// The lobby of an online match, as the multiplayer home's online branch opens it (the home itself always takes the
    /// offline branch): this device's network set as a client, the "Multiplayer Lobby" scene, then the lobby screen.
    /// </summary>
    static GUIMultiplayerLobby OpenOnlineLobby()
    {
        GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome);
        Open<GUIMultiplayerHome>(ConstGUI.multiplayerHome);
        UNetwork.current.isHost = false;
        UNetwork.current.isHostLocal = false;
        Engine.LoadSceneNow(MultiplayerScenes.Lobby);
        GUIManager.instance.ShowPopup(ConstGUI.multiplayerLobby, 0f, () => GUIManager.instance.DestroyGUI(ConstGUI.multiplayerHome), null);
        return Open<GUIMultiplayerLobby>(ConstGUI.multiplayerLobby);
    }

    [Fact]
    public void J31_OnlineMatch()
    {
        using var matchmaking = MatchmakingServer.Match(7000, "psess-1");
        RemoteSettings("{\"multiplayer_matchmaking_url\": \"" + matchmaking.Url + "\", \"multiplayer_queue_name\": \"TEST-QUEUE\"}");
        MultiplayerScenes.RegisterScenes();
        MultiplayerScenes.BuildApp(ThreeOf(MultiplayerConsumableType.Mine));
        var device = UNetwork.current;
        var server = MultiplayerScenes.BuildGameServer(7000);

        OpenOnlineLobby();
        Assert.True(MultiplayerScenes.RunUntilAnswered(() => GUIManager.instance.currentGUIId == ConstGUI.error), "refused");

        // The lobby checked the connection against the matchmaking URL, then asked to join or create a match on the
        // queue from remote config, for this build's version.
        Assert.Equal(new[] { "HEAD", "GET" }, matchmaking.Requests.Select(r => r.method));
        var query = matchmaking.Requests[1].query;
        Assert.Equal("TEST-QUEUE", query["queue_name"]);
        Assert.Equal("us-east-1", query["region"]);
        Assert.Equal("br2test", query["build_name"]);
        Assert.Equal("15", query["max_results"]);
        Assert.Equal("3", query["capacity"]);
        Assert.Equal(Globals.MULTIPLAYER_LOCAL_VERSION.ToString(), query["name"]);
        Assert.Equal("desc", query["sort_by_player_count"]);
        Assert.Equal("us-east-1", MultiplayerGameRules.current.ServerCountry);

        // The client session connected to the game server over the transport with the player session it was given…
        Assert.Equal("psess-1", Session.localClientSessionId);
        Assert.Single(server.network.connectedClients);
        Assert.Equal(server.network.connectedClients[0], device.localClientId);
        // …and the server refused it (it accepts no player session), so the lobby shows the connection error.
        Assert.Equal(0, server.session.playerCount);
        Assert.Equal(0, Session.playerCount);
        var error = (GUIErrorMultiplayers)Current;
        Assert.Equal(ConstGUI.Error.ConnectionError, error.GetIntExtra("index", -1));
        Assert.Equal("Not Set", error.GetStringExtra("errorMessage"));
        Engine.Frame();
        Assert.Equal("guiconnectionerror_description_lbl", error.GetComponentInChildren<GUIErrorHostDisconnected>().GetComponentInChildren<StringTMSettings>().stringId);
        NoErrors();
    }

    /// <summary>
    /// Without a match the lobby either falls back to a race against bots (remote "use_connection_multiplayer_offline"
    /// 1, the default: Home, then the offline server scene with this device as host) or shows the connection error and
    /// reports the disconnection.
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void Without_a_match_the_lobby_falls_back_to_bots_or_shows_the_error(int useOffline)
    {
        using var matchmaking = MatchmakingServer.NoMatch("NoAvailableGameSession");
        RemoteSettings("{\"multiplayer_matchmaking_url\": \"" + matchmaking.Url + "\", \"use_connection_multiplayer_offline\": " + useOffline + "}");
        MultiplayerScenes.RegisterScenes();
        MultiplayerScenes.BuildApp(ThreeOf(MultiplayerConsumableType.Mine));
        var disconnected = new List<string>();
        Messenger.AddListener<string>((uint)MultiplayerEvents.GameRulesEvents.PlayerDisconnected, disconnected.Add);

        var lobby = OpenOnlineLobby();

        if (useOffline == 1)
        {
            Assert.True(MultiplayerScenes.RunUntilAnswered(() => Session != null && Session.playerCount == 3), "race against bots");
            Assert.Equal(MultiplayerScenes.ServerOffline, SceneManager.GetActiveScene().name);
            Assert.True(UNetwork.current.isHost && UNetwork.current.isHostLocal);
            Assert.Equal(2, Session.playerList.Count(p => p.isBot));
            Assert.Same(lobby, Current);
            Assert.Empty(disconnected);
        }
        else
        {
            Assert.True(MultiplayerScenes.RunUntilAnswered(() => GUIManager.instance.currentGUIId == ConstGUI.error), "error shown");
            Assert.Equal(ConstGUI.Error.ConnectionError, Current.GetIntExtra("index", -1));
            Assert.Equal(new[] { "NoAvailableGameSession" }, disconnected);
            Assert.Null(Session);
            Assert.Equal(MultiplayerScenes.Lobby, SceneManager.GetActiveScene().name);
        }
        NoErrors();
    }

    /// <summary>
    /// The dedicated server: the online rules read "server.cfg" from the server's folder (defaults without it), start
    /// GameLift and wait for the game session; once it is open, a player's device connects with its player session and
    /// is refused, as the server accepts no player session; nothing starts.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J31_GameServer(bool withConfig)
    {
        string workingDirectory = System.IO.Directory.GetCurrentDirectory();
        try
        {
            System.IO.Directory.SetCurrentDirectory(Application.persistentDataPath);
            if (withConfig) System.IO.File.WriteAllText("server.cfg", MultiplayerScenes.ServerConfig(true, 5, 2));
            MultiplayerScenes.BuildApp(ThreeOf(MultiplayerConsumableType.Mine));
            var rules = MultiplayerScenes.BuildServerScene();
            Engine.Frames(2);

            Assert.Equal(withConfig, GameLiftServerConfig.playerCollisionEnabled);
            Assert.Equal(withConfig ? 5 : 17, GameLiftServerConfig.secondsToAddBot);
            Assert.Equal(withConfig ? 2 : 1, GameLiftServerConfig.secondsToStartLoading);
            Assert.Null(Session);

            // GameLift opens the game session: the host session on the server's port.
            MultiplayerSessionManager.CreateHostSession(7000, null);
            Engine.Frames(2);
            Assert.Equal(withConfig, Session.networkGameInfo.playerCollisionEnabled);

            string answer = null;
            var device = MultiplayerScenes.BuildClient("psess-2", (ok, message) => answer = ok + ": " + message);
            device.network.Connect("127.0.0.1", UNetwork.current.port);
            Assert.True(Engine.RunUntil(() => answer != null, 5f), "server answered");

            Assert.Equal("False: Not Set", answer);
            Assert.Single(UNetwork.current.connectedClients);
            Assert.Equal(0, Session.playerCount);
            Assert.Equal(NetworkGameState.Initializing, Session.networkGameInfo.state);
            Assert.Empty(rules.playerInfoToCharacter);
            NoErrors();
        }
        finally
        {
            System.IO.Directory.SetCurrentDirectory(workingDirectory);
        }
    }
}
