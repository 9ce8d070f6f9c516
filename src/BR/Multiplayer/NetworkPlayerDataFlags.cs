/*
 * Byte-sized states for a networked game session, and a bit mask naming which fields of a
 * networked player's data a value covers. Each field takes its own bit, from bit 0 to bit 15.
 */
namespace BR.Multiplayer
{
    public enum NetworkGameState :byte
    {
        Initializing = 0,
        Initialized,
        WaitingPlayers,
        StartingGame,
        InGame,
        GameOver,
        GameAborted
    }

    [System.Flags]
    public enum NetworkPlayerDataFlags : uint
    {
        None = 0,
        ID = 1 << 0,
        PlayerName = 1 << 1,
        PlayerIndex = 1 << 2,
        LastHeardFromTime = 1 << 3,
        LastHeardFromDeltaTime = 1 << 4,
        Status = 1 << 5,
        BoardType = 1 << 6,
        CharacterType = 1 << 7,
        EquippedPickups = 1 << 8,
        PlayerCustomization = 1 << 9,
        PlayerPosition = 1 << 10,
        GameStartTimeStamp = 1 << 11,
        ClientSessionId = 1 << 12,
        Country = 1 << 13,
        GameVersion = 1 << 14,
        IsBot = 1 << 15,
        /// <summary>
        /// Union of bits 0 through 15, so its value is 0xFFFF, or 65535; a field added later is
        /// left out unless it is also ORed in here.
        /// </summary>
        All103 = ID | PlayerName | PlayerIndex | LastHeardFromTime | LastHeardFromDeltaTime | Status | BoardType | CharacterType | EquippedPickups | PlayerCustomization | PlayerPosition | GameStartTimeStamp | ClientSessionId | Country | GameVersion | IsBot
    }
}
