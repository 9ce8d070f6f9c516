// The debug tools: the overlay a debug build's boot scene holds, and the test scenes ("testAds", "AvatarTest").
using UnityEngine;

public static class DebugScenes
{
    /// <summary>Registers the test scenes.</summary>
    public static void Register()
    {
        Engine.RegisterScene("testAds", 2, () => { });
    }

    /// <summary>The debug overlay of a debug build's boot scene (it keeps itself across loads).</summary>
    public static void AddOverlay()
    {
    }
}
