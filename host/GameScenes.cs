// The game scenes of the endless and missions modes ("Endless", "Missions"), as their scene files hold them, and the
// prefabs and resources a run loads.
using UnityEngine;

public static class GameScenes
{
    /// <summary>Registers the game scenes of the endless and missions modes.</summary>
    public static void Register()
    {
        Engine.RegisterScene(Scenes.Endless, 5, () => Scenes.AddPrefabManager(new GameObject("PrefabManager")));
        Engine.RegisterScene(Scenes.Missions, 6, () => Scenes.AddPrefabManager(new GameObject("PrefabManager")));
    }
}
