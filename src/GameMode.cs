/// <summary>
/// Game modes 0 to 5, Endless as default and Snake_MiniGame last.
/// </summary>
public enum GameMode {
	Endless,
	Mission,
	Multiplayer,
	Tutorial,
	Test,
    Snake_MiniGame
}
