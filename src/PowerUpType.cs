/// <summary>
/// Power-up kinds 0 to 8, Board first and SkaterPackBonus last.
/// </summary>
public enum PowerUpType {
	Board = 0,
	Magnet,
	Boots,
	Jetpack,
	CoinMultiplier,
	DistanceMultiplier,
	PowerPunch,
	SuperBoard,
	SkaterPackBonus
}
