/// <summary>
/// Top-level game states 0 to 4; Initialize is the default.
/// </summary>
public enum GameState {
	Initialize = 0,
	MainMenu,
	InGame,
	Paused,
	GameOver
}
