// Forwarders for the tests of other parts that have not yet moved onto host/'s game scenes and tests/RunInput.cs
// (the builders now live in host/GameScenes.cs and host/GameScreens.cs). Remove once no test calls them.
using BR;

public static class GameplayScenes
{
    public static EndlessGameRules StartEndlessRun() => RunInput.StartEndlessRun();

    public static Collectable PowerUpPrefab(CollectableType type) =>
        GameScenes.PowerUpPrefab(type == CollectableType.Jetpack ? PowerUpType.Jetpack : PowerUpType.Magnet).GetComponent<Collectable>();

    public static void SwipeLeft() => RunInput.SwipeLeft();

    /// <summary>The levels map from the main menu (the map is host's catalogue; the ids given are not used).</summary>
    public static void OpenLevelsMenu(params string[] map) => RunInput.OpenLevelsMenu();
}

public static class GameplayScreens
{
    public static void Press(string button) => ScreenInput.Press(button);

    public static UnityEngine.GameObject PauseEndless() => GameScreens.PauseEndless();

    public static UnityEngine.GameObject PauseMissions() => GameScreens.PauseMissions();
}
