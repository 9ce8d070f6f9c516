/*
 * Mini-game states; MainMenu is 0 and None, the last, is 11.
 */
namespace BusRush.MiniGame
{
	public enum GameState 
	{
		MainMenu = 0,
		InGame,
		Paused,
		PreGameOver,
		GameOver,

		WorldSelection,
		Config,
		CharaSelection,
		CharaSpin,
		CharaWon,
		Tutorial,
		None
	}
}
