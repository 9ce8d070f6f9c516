/// <summary>
/// Messenger events of multiplayer races, numbered like BusEvent ((group << 16) | member, members
/// from 1) in groups 0x101 and up, so they never clash with BusEvent values in the Messenger table.
/// Add new groups and members at the end and never reorder.
/// </summary>
public class MultiplayerEvents
{
    private const uint CharacterGroup = 0x101u << 16;
    private const uint GUIGroup = 0x102u << 16;
    private const uint GameRulesGroup = 0x103u << 16;
    private const uint PickupGroup = 0x104u << 16;

    public enum CharacterEvents : uint
    {
        Stunned = CharacterGroup + 1, SpeedBoostStart, SpeedBoostEnd
    }

    public enum GUIEvents : uint
    {
        ShowTargetIndicator = GUIGroup + 1, ShowWarningIndicator
    }

    public enum GameRulesEvents : uint
    {
        CharacterReachedFinishLine = GameRulesGroup + 1, GameStart, PlayerDisconnected,
        RemoteCharacterSpawned
    }

    public enum PickupEvents : uint
    {
        PickupEquipped = PickupGroup + 1, PickupGrabbed, PickupUsed
    }
}
