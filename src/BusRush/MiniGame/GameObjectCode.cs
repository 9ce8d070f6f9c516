namespace BusRush.MiniGame
{
	/// <summary>
	/// Codigo de los objetos mostrados al mundo y colocados en la matriz
	/// </summary>
	internal enum GameObjectCode
	{
		/// <summary>
		/// Empty is 0, so a default GameMatrixData cell reads as Empty.
		/// </summary>
		Empty = 0,
		SnakeHead = 1,
		SnakeBody = 2,
		Obstacle = 3,
		Food = 4,
		CollectableRandom = 5,
		Limit = 6,
		Lightning = 7,
		Bomb = 8,
		MovingTicket = 9,
		Ice = 10
	}
}
