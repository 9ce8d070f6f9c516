/// <summary>
/// Pickup kinds numbered from 1; no member has the default 0.
/// </summary>
public enum CollectableType {
	Coin = 1,
	Board = 2,
	Magnet = 3,
	Boots = 4,
	Jetpack = 5,
	Spring = 6,
	CoinMultiplier = 7,
	DistanceMultiplier = 8,
	PowerPunch = 9,
    SuperBoard = 10,
    Ticket = 11
}
