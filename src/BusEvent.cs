/// <summary>
/// The game's Messenger events, one nested enum per group. An event's value is
/// (group << 16) | member, members counting from 1 and member 0 standing for the group itself, so
/// values are unique across groups (MultiplayerEvents uses groups 0x101 and up) and
/// <c>id.isa(BusEvent.CollectableEvent)</c> tells collectable events apart. Values are serialized
/// in scenes and prefabs (Collectable, CollectableHandler, MessageSubscriber): add new groups and
/// members at the end and never reorder.
/// </summary>
public class BusEvent
{
    /// <summary>
    /// Each group number is shifted into the upper 16 bits, leaving the lower 16 for members:
    /// AdsGroup is 1 &lt;&lt; 16 = 0x10000, so its first member is 0x10001. A group number must
    /// stay below 0x10000, because the shift silently drops higher bits (0x10000u &lt;&lt; 16 is
    /// 0). Each group holds at most 0xFFFF members before its values run into the next group's.
    /// </summary>
    private const uint AdsGroup = 1u << 16;
    private const uint BalanceSectionGroup = 2u << 16;
    private const uint BonusGroup = 3u << 16;
    private const uint CharacterGroup = 4u << 16;
    private const uint CloudGroup = 5u << 16;
    private const uint CollectableGroup = 6u << 16;
    private const uint CollisionGroup = 7u << 16;
    private const uint ConfigurationGroup = 8u << 16;
    private const uint CustomizationGroup = 9u << 16;
    private const uint DailyGiftsGroup = 10u << 16;
    private const uint EndlessGameModeGroup = 11u << 16;
    private const uint FacebookGroup = 12u << 16;
    private const uint GUIManagerGroup = 13u << 16;
    private const uint GameDataGroup = 14u << 16;
    private const uint GameStateGroup = 15u << 16;
    private const uint InputGroup = 16u << 16;
    private const uint InventoryGroup = 17u << 16;
    private const uint MissionModeGroup = 18u << 16;
    private const uint NotificationGroup = 19u << 16;
    private const uint OfferGroup = 20u << 16;
    private const uint PowerUpGroup = 21u << 16;
    private const uint SocialGroup = 22u << 16;
    private const uint SpawnerGroup = 23u << 16;
    /// <summary>
    /// TutorialGroup is the last group, 24 &lt;&lt; 16 = 0x180000; a new group goes below it with
    /// the next number, 25u &lt;&lt; 16.
    /// </summary>
    private const uint TutorialGroup = 24u << 16;

    /// <summary>
    /// Group id of CollectableEvents: every CollectableEvents value isa CollectableEvent.
    /// </summary>
    public static readonly ID CollectableEvent = CollectableGroup;

    public enum AdsEvents : uint
    {
        RewardedAd = AdsGroup + 1
    }

    public enum BalanceSectionEvents : uint
    {
        /// <summary>
        /// BalanceStart is 0x20000 + 1 = 0x20001, and BalanceEnd, with no value of its own, follows
        /// as 0x20002; every enum below numbers its later members the same way, in the order they
        /// are written.
        /// </summary>
        BalanceStart = BalanceSectionGroup + 1, BalanceEnd
    }

    public enum BonusEvents : uint
    {
        BonusChest = BonusGroup + 1, EnterBonus, ExitBonus, PrepareEnter, PrepareExit
    }

    public enum CharacterEvents : uint
    {
        /// <summary>
        /// Members are listed in alphabetical order, but a new one still goes after the last
        /// (MovedRight, 0x4000B): slotting it in alphabetically would raise every later member's
        /// value by one and change what serialized values mean.
        /// </summary>
        AttemptToJump = CharacterGroup + 1, ChangedPlatform, Crouched, CrouchedUnder,
        DistanceUpdated, Fall, Grounded, JumpOver, Jumped, MovedLeft, MovedRight
    }

    public enum CloudEvents : uint
    {
        DeleteSavedCloud = CloudGroup + 1, LoadFromCloud, SaveOnCloud
    }

    public enum CollectableEvents : uint
    {
        /// <summary>
        /// Boots = 0x60001 up to SuperBoard = 0x6000A, all with group 6 in the upper 16 bits.
        /// </summary>
        Boots = CollectableGroup + 1, Coin, CoinMultiplier, CollectableTimerSet, DistanceMultiplier,
        Jetpack, Magnet, PowerPunch, Spring, SuperBoard
    }

    public enum CollisionEvents : uint
    {
        Front = CollisionGroup + 1, Side
    }

    public enum ConfigurationEvents : uint
    {
        CurrentMissionUpdated = ConfigurationGroup + 1, GameModeChanged, PlayCountUpdated
    }

    public enum CustomizationEvents : uint
    {
        ChangeEquippedSet = CustomizationGroup + 1, ChangePart, RemoveEquippedSet,
        SavedCustomizationChanged
    }

    public enum DailyGifts : uint
    {
        DailyGiftClaimed = DailyGiftsGroup + 1
    }

    public enum EndlessGameModeEvents : uint
    {
        HighScoreUpdated = EndlessGameModeGroup + 1, RestartEndless
    }

    public enum FacebookEvents : uint
    {
        Share = FacebookGroup + 1
    }

    public enum GUIManagerEvents : uint
    {
        FocusUI = GUIManagerGroup + 1
    }

    public enum GameDataEvents : uint
    {
        CoinValueUpdated = GameDataGroup + 1, DistanceValueUpdated
    }

    public enum GameStateEvents : uint
    {
        /// <summary>
        /// Twelve members, CharacterInstanceChanged = 0xF0001 through Revive = 0xF000C.
        /// </summary>
        CharacterInstanceChanged = GameStateGroup + 1, GameAborted, GameOver, GamePaused,
        GameResumed, GameStart, InGame, Lose, MainInitialized, MainInitializing, Reset, Revive
    }

    public enum InputEvents : uint
    {
        UseBoard = InputGroup + 1
    }

    public enum InventoryEvents : uint
    {
        /// <summary>
        /// Eleven members, ConsumableUsed = 0x110001 through SelectedCharacterChanged = 0x11000B
        /// (InventoryGroup is 17 = 0x11).
        /// </summary>
        ConsumableUsed = InventoryGroup + 1, CurrencyGifted, CurrencyStockChanged,
        IapPriceProductUpdated, IapTryBuyProduct, MultiplayerConsumableUsed, ProductGifted,
        ProductPurchased, ProductStockChanged, SelectedBoardChanged, SelectedCharacterChanged
    }

    public enum MissionModeEvents : uint
    {
        MissionCompleted = MissionModeGroup + 1, MissionProgressUpdated, MissionStarsUpdated,
        MissionUnlocked
    }

    public enum NotificationEvents : uint
    {
        AccessByNotification = NotificationGroup + 1, DailyGift, StarterPack
    }

    public enum OfferEvents : uint
    {
        OfferEnds = OfferGroup + 1
    }

    public enum PowerUpEvents : uint
    {
        BoardCollision = PowerUpGroup + 1, BoardEquipped, BoardOver, BootsEquipped, BootsOver,
        JetpackEquipped, JetpackOver, MagnetEquipped, MagnetOver, SuperBoardEquipped
    }

    public enum SocialEvents : uint
    {
        /// <summary>
        /// Member names start in lower case here, yet the values follow the same scheme:
        /// achievementUnlock = 0x160001 through signout = 0x160004.
        /// </summary>
        achievementUnlock = SocialGroup + 1, initialize, logged, signout
    }

    public enum SpawnerEvents : uint
    {
        ObstacleSpawned = SpawnerGroup + 1, RestorePreviousSpawner, SetRandomSpawner, StreetSpawned
    }

    public enum TutorialEvents : uint
    {
        BasicPhaseCompleted = TutorialGroup + 1, BasicPhaseStarted, SkateParkPhaseCompleted,
        SkateParkPhaseStarted
    }
}
