/// <summary>
/// Values shared across the game.
/// </summary>
public static class Globals
{
	/// <summary>
	/// Multiplayer version of this build, sent with each player and used to name the matches the
	/// lobby creates. A game server may override it from its config file (GameLiftServerConfig).
	/// </summary>
	public static int MULTIPLAYER_LOCAL_VERSION = 1;

	/// <summary>
	/// Height of the UI in canvas units; widths follow the screen's aspect ratio (720 high on a
	/// 1920x1080 screen gives 1280 wide).
	/// </summary>
	public const float SCREEN_HEIGHT = 720f;
}
