// The snake mini game's scene ("MiniGame"), as its scene file holds it, and the prefabs it spawns.
using UnityEngine;

public static class MiniGameScene
{
    /// <summary>Registers the mini game's scene.</summary>
    public static void Register()
    {
        Engine.RegisterScene(Scenes.MiniGame, 9, () => { });
    }
}
