// The product catalogue: what the Main scene's BusInventory holds in its serialized fields (currencies,
// characters, outfit parts, boards, consumables, upgrades, premium packs, IAP packs, the subscription), built with
// the game's own constructors as the inspector would have filled them.
using System.Collections.Generic;
using System.Linq;
using AlbeTix.Store;
using BR.Store;
using UnityEngine;
using UnityEngine.Purchasing;

public static class Catalogue
{
    const int Stack = 99;

    /// <summary>Adds a BusInventory with the whole catalogue to go (call inside Engine.Build or a scene builder).</summary>
    public static BusInventory AddBusInventory(GameObject go)
    {
        var inventory = go.AddComponent<BusInventory>();
        Engine.SetField(inventory, "m_currency", System.Enum.GetValues(typeof(CurrencyType)).Cast<CurrencyType>()
            .Where(t => t != CurrencyType.max).Select(t => new BusCurrency(t, t.ToString(), 0, t.ToString())).ToArray());

        var roy = new BusCharacterProduct("chrRoy", "Roy", "", 1, Price(CurrencyType.virtualCoin, 0), CharacterType.Roy) { equipped = true };
        Engine.SetField(inventory, "m_characters", new[] { roy }.Concat(new[] { CharacterType.Darryl, CharacterType.Katie,
            CharacterType.Zoey, CharacterType.Shen, CharacterType.Ada }.Select(t =>
            new BusCharacterProduct("chr" + t, t.ToString(), "", 0, Price(CurrencyType.virtualCoin, 10000), t))).ToArray());

        Engine.SetField(inventory, "m_charactersCustomizationHead", Parts(CustomizationPart.H));
        Engine.SetField(inventory, "m_charactersCustomizationChest", Parts(CustomizationPart.C));
        Engine.SetField(inventory, "m_charactersCustomizationLegs", Parts(CustomizationPart.L));
        Engine.SetField(inventory, "m_charactersCustomizationBoots", Parts(CustomizationPart.B));

        Engine.SetField(inventory, "m_boards", System.Enum.GetValues(typeof(BoardType)).Cast<BoardType>().Where(t => t != BoardType.Max)
            .Select(t => new BusBoardProduct("brd" + t, t.ToString(), "", t == BoardType.DefaultBoard ? 1 : 0,
                Price(CurrencyType.virtualCoin, t == BoardType.DefaultBoard ? 0 : 5000), t) { equipped = t == BoardType.DefaultBoard }).ToArray());

        Engine.SetField(inventory, "m_consumables", new[]
        {
            new BusConsumableProduct("csmStartBoost", "Start boost", "", 0, Price(CurrencyType.virtualCoin, 2000), Stack, ConsumableType.StartBoost),
            new BusConsumableProduct("csmBoard", "Hoverboard", "", 3, Price(CurrencyType.virtualCoin, 300), Stack, ConsumableType.Board),
            new BusConsumableProduct("csmPrizeTicket", "Prize ticket", "", 0, Price(CurrencyType.virtualCoin, 1000), Stack, ConsumableType.PrizeTicket),
            new BusConsumableProduct("csmPickupBox", "Pickup box", "", 0, Price(CurrencyType.virtualCoin, 500), Stack, ConsumableType.PickupBox),
        });
        Engine.SetField(inventory, "m_multiplayerConsumables", System.Enum.GetValues(typeof(MultiplayerConsumableType)).Cast<MultiplayerConsumableType>()
            .Where(t => t != MultiplayerConsumableType.None && t != MultiplayerConsumableType.Max)
            .Select(t => new BusMultiplayerConsumableProduct("mcsm" + t, t.ToString(), "", 0, Price(CurrencyType.virtualCoin, 200), Stack, t)).ToArray());
        Engine.SetField(inventory, "m_upgrades", System.Enum.GetValues(typeof(PowerUpUpgradeType)).Cast<PowerUpUpgradeType>()
            .Where(t => t != PowerUpUpgradeType.Max)
            .Select(t => new BusUpgradeProduct("upg" + t, t.ToString(), "", 0, Price(CurrencyType.virtualCoin, 500), t, 5)).ToArray());

        var boardsPack = new BusPremiumProduct("premiumBoardsPack", "Boards pack", "", 0, Price(CurrencyType.premiumCoin, 20), Stack);
        Engine.SetField(boardsPack, "m_currencies", new[] { new BusPremiumProduct.Currency { type = CurrencyType.virtualCoin, value = 2000 } });
        Engine.SetField(boardsPack, "m_products", new[] { new BusPremiumProduct.Product { productId = "csmBoard", value = 5 } });
        Engine.SetField(inventory, "m_premiumProducts", new[] { boardsPack });

        Engine.SetField(inventory, "m_packCoinsIAP", new[] { ("coinspack1", 5000), ("coinspack2", 15000), ("coinspack3", 40000) }
            .Select(p => Pack(new BusPackCoinsProduct(p.Item1, p.Item1, "", 0, ProductType.Consumable, Ids(p.Item1)), p.Item2)).ToArray());
        Engine.SetField(inventory, "m_starterPacksIAP", new[]
        {
            StarterPack("starterpack1", 10000, 30, 1, ("csmBoard", 3), ("csmStartBoost", 3)),
            StarterPack("onetimeofferpack", 20000, 60, 0, ("csmBoard", 5), ("csmPrizeTicket", 3)),
        });
        // The second gem pack has a discounted offer (its own product, 80 gems for the price of 60) that the push popups offer.
        var gemPacks = new[] { ("premiumpack1", 20), ("premiumpack2", 60), ("premiumpack3", 150), ("premiumpack2offer", 80) }
            .Select(p => Pack(new BusPremiumCoinsPackProduct(p.Item1, p.Item1, "", 0, ProductType.Consumable, Ids(p.Item1)), p.Item2)).ToArray();
        Engine.SetField(gemPacks[1], "m_offerId", "premiumpack2offer");
        Engine.SetField(inventory, "m_premiumCoinsIAP", gemPacks);

        var premiumCoinMultiplier = new BusIAPProduct("premiumCoinMultiplier", "Premium coin multiplier", "", 0, ProductType.NonConsumable, Ids("premiumcoinmultiplier"));
        Engine.SetField(premiumCoinMultiplier, "m_hours", 72f);
        Engine.SetField(inventory, "m_iapProducts", new[]
        {
            new BusIAPProduct("removeads", "Remove ads", "", 0, ProductType.NonConsumable, Ids("removeads")),
            premiumCoinMultiplier,
            new BusIAPProduct("coinsMultiplier", "Coins multiplier", "", 0, ProductType.NonConsumable, Ids("coinsmultiplier")),
        });
        Engine.SetField(inventory, "m_SubcriptionProducts", new[]
        {
            new BusSubscriptionProduct("subscrip1", "Subscription", "", 0, ProductType.Subscription, Ids("subscrip1"))
            {
                iapIds = new List<string> { "removeads", "coinsMultiplier" },
                productIdsDaily = new List<string> { "csmPrizeTicket" },
            },
        });
        return inventory;
    }

    /// <summary>Mission levels of city 1 in Resources ("Levels/City1/Level0".., ids "A001"..): the levels Level.Load finds.</summary>
    public const int LevelCount = 10;

    /// <summary>
    /// The levels map in order: the level ids ButtonLevelSL loads ("City1/Level&lt;n&gt;") and, after levels 2 and 6, a bus
    /// station of city 1 ("City1/BS00&lt;n&gt;", Resources "BusStations/City1/BS00&lt;n&gt;", where the debug tools count them).
    /// </summary>
    public static readonly string[] LevelsMap = Enumerable.Range(0, LevelCount)
        .SelectMany(i => i == 1 || i == 5 ? new[] { "City1/Level" + i, "City1/BS" + (i / 4 + 1).ToString("000") } : new[] { "City1/Level" + i }).ToArray();

    /// <summary>
    /// Registers the mission level prefabs at "Levels/City1/Level&lt;n&gt;" (level number n + 1, id "A00&lt;n + 1&gt;") and the
    /// bus stations of the map, as the project ships them under Resources. A level's objective is to collect coins (an
    /// ObjectiveCounter that the coin event feeds through its MessageSubscriber); level n gives its stars at n, 2n and
    /// 3n coins.
    /// </summary>
    public static void RegisterLevels()
    {
        var coins = Engine.CreatePrefab("CollectCoins", go =>
        {
            var counter = go.AddComponent<ObjectiveCounter>();
            Engine.SetField(counter, "m_description", "levelobjective_coins_lbl");
            var subscriber = go.AddComponent<MessageSubscriber>();
            Engine.SetField(subscriber, "m_targetComponent", counter);
            Engine.SetField(subscriber, "m_targetGameObject", go);
            Engine.SetField(subscriber, "m_methodToCallName", "AddOne");
            Engine.SetField(subscriber, "m_paramTypes", new[] { typeof(Collectable).ToString() });
            subscriber.m_eventId = (uint)BusEvent.CollectableEvents.Coin;
        }).GetComponent<ObjectiveCounter>();
        for (int i = 0; i < LevelCount; i++)
        {
            int number = i + 1;
            Engine.RegisterResource("Levels/City1/Level" + i, Engine.CreatePrefab("Level" + i, go =>
            {
                var level = go.AddComponent<Level>();
                Engine.SetField(level, "m_levelNumber", number);
                Engine.SetField(level, "m_levelName", "Level " + number);
                Engine.SetField(level, "m_levelId", "A" + number.ToString("000"));
                Engine.SetField(level, "m_firstStarQuantity", number);
                Engine.SetField(level, "m_secondStarQuantity", 2 * number);
                Engine.SetField(level, "m_thirdStarQuantity", 3 * number);
                Engine.SetField(level, "m_minToComplete", number);
                Engine.SetField(level, "m_objectiveCounter", coins);
            }));
        }
        foreach (var id in LevelsMap.Where(id => id.StartsWith("City1/BS"))) RegisterBusStation(id, 500);
    }

    /// <summary>A bus station prefab (Resources "BusStations/&lt;path&gt;", id its last part) whose one prize is that many coins.</summary>
    static void RegisterBusStation(string path, int coins)
    {
        string id = path.Substring(path.LastIndexOf('/') + 1);
        var prize = Engine.CreatePrefab("PrizeCoins", go =>
        {
            var busPrize = go.AddComponent<BusPrize>();
            Engine.SetField(busPrize, "m_storeId", CurrencyType.virtualCoin.ToString());
            Engine.SetField(busPrize, "m_quantity", coins);
            Engine.SetField(busPrize, "m_description", "busstation_prize_coins_lbl");
            Engine.SetField(busPrize, "m_scaleLocal", Vector3.one);
            Engine.SetField(busPrize, "m_gObject", Engine.CreatePrefab("CoinsModel"));
        });
        Engine.RegisterResource("BusStations/" + path, Engine.CreatePrefab(id, go =>
        {
            var station = go.AddComponent<BusStation>();
            Engine.SetField(station, "m_busStationId", id);
            Engine.SetField(station, "m_busStationNumber", int.Parse(id.Substring("BS".Length)));
            Engine.SetField(station, "m_busStationName", "busstation_" + id + "_lbl");
            var prizes = new RandomGameObjectGetter();
            var element = new RandomGameObjectGetter.GameObjectChanceElement();
            Engine.SetField(element, "m_gameObject", prize);
            Engine.SetField(element, "m_chance", 1f);
            Engine.SetField(prizes, "m_elements", new List<RandomGameObjectGetter.GameObjectChanceElement> { element });
            Engine.SetField(prizes, "m_globalChance", 1f);
            Engine.SetField(station, "m_prizes", prizes);
        }));
    }

    /// <summary>The outfit slots and their resource folders (CharacterCustomization loads the parts from them).</summary>
    public static readonly (CustomizationPart slot, string folder)[] OutfitSlots =
        { (CustomizationPart.H, "Head"), (CustomizationPart.C, "Chest"), (CustomizationPart.L, "Legs"), (CustomizationPart.B, "Boots") };

    /// <summary>
    /// The outfit parts and themed sets of the catalogue under Resources, as the project ships them: a part at
    /// "Customization/&lt;slot folder&gt;/&lt;id&gt;" is a cloth attachment that replaces the other parts of its slot on the
    /// armature; a set at "Customization/Sets/&lt;set&gt;" is its SetController.
    /// </summary>
    public static void RegisterOutfits()
    {
        for (int s = 0; s < OutfitSlots.Length; s++)
            for (int n = 0; n < 3; n++)
            {
                string id = OutfitSlots[s].slot + n.ToString("000");
                int mask = 1 << s;
                Engine.RegisterResource("Customization/" + OutfitSlots[s].folder + "/" + id, Engine.CreatePrefab(id, go =>
                {
                    var part = go.AddComponent<BR.Attachment.ClothCharacterAttachment>();
                    part.attachmentId = id;
                    Engine.SetField(part, "m_replaceBitmask", mask);
                    Engine.SetField(part, "m_destroyOnDettach", true);
                }));
            }
        foreach (var set in new[] { CharacterCustomizationSet.Loro, CharacterCustomizationSet.Ninja })
            Engine.RegisterResource("Customization/Sets/" + set, Engine.CreatePrefab(set + "Set", go => go.AddComponent<SetController>().setType = set));
    }

    static BusPriceDefinition[] Price(CurrencyType currency, float price) => new[] { new BusPriceDefinition(currency, price) };

    static IAPIdProvider Ids(string storeId) => new IAPIdProvider(storeId, storeId, null, null, null);

    /// <summary>A pack of that many coins (or gems), by default with no discounted offer: the inspector leaves its offer id "".</summary>
    static T Pack<T>(T pack, int coins) where T : BusPackCoinsProduct
    {
        pack.quantityCoins = coins;
        Engine.SetField(pack, "m_offerId", "");
        return pack;
    }

    /// <summary>
    /// One slot's parts, ids "&lt;slot&gt;NNN" as CharacterCustomization builds them: 000 the base part every
    /// character owns, then two sets (coins or gems): the Loro set of Roy and the Ninja set of Darryl.
    /// </summary>
    static BusCharacterCustomizationPartProduct[] Parts(CustomizationPart slot)
    {
        var all = CharacterType.Roy | CharacterType.Darryl | CharacterType.Katie | CharacterType.Zoey | CharacterType.Shen | CharacterType.Ada;
        return new[]
        {
            Part(slot, 0, CharacterCustomizationType.BoyBase, CharacterCustomizationSet.None, all, 1, 0),
            Part(slot, 1, CharacterCustomizationType.Loro, CharacterCustomizationSet.Loro, CharacterType.Roy, 0, 3000),
            Part(slot, 2, CharacterCustomizationType.Ninja, CharacterCustomizationSet.Ninja, CharacterType.Darryl, 0, 3000),
        };
    }

    static BusCharacterCustomizationPartProduct Part(CustomizationPart slot, int number, CharacterCustomizationType type,
        CharacterCustomizationSet set, CharacterType characters, float stock, float coins)
    {
        string id = slot + number.ToString("000");
        return new BusCharacterCustomizationPartProduct(id, id, "", stock,
            new[] { new BusPriceDefinition(CurrencyType.virtualCoin, coins), new BusPriceDefinition(CurrencyType.premiumCoin, coins / 100) }, type)
        {
            set = set, characterType = characters, customizationPart = slot,
        };
    }

    /// <summary>A starter pack: coins, gems, part coins (pants; its purchase popup tells them, where it has any) and products.</summary>
    static BusStarterPackProduct StarterPack(string id, float coins, float gems, float pants, params (string id, float quantity)[] products)
    {
        var pack = new BusStarterPackProduct(id, id, "", 0, ProductType.Consumable, Ids(id));
        Engine.SetField(pack, "m_currencies", new[]
        {
            new BusStarterPackProduct.Currency { type = CurrencyType.virtualCoin, value = coins },
            new BusStarterPackProduct.Currency { type = CurrencyType.premiumCoin, value = gems },
            new BusStarterPackProduct.Currency { type = CurrencyType.pantCoin, value = pants },
        }.Where(c => c.value > 0).ToArray());
        Engine.SetField(pack, "m_products", products.Select(p => new BusStarterPackProduct.Product { productId = p.id, value = p.quantity }).ToArray());
        return pack;
    }
}
