// The multiplayer scenes ("Multiplayer Lobby", "Multiplayer Server Offline") and the race map, as their scene files
// hold them, and the prefabs a race loads.
using UnityEngine;

public static class RaceScenes
{
    /// <summary>Registers the multiplayer scenes and the race map.</summary>
    public static void Register()
    {
        Engine.RegisterScene(Scenes.MultiplayerLobby, 7, () => { });
        Engine.RegisterScene(Scenes.MultiplayerOffline, 8, () => { });
    }
}
