/// <summary>
/// Prize kinds 0 to 4, with VirtualCoin as the default.
/// </summary>
public enum PrizeType {
	VirtualCoin = 0,
	PremiumCoin,
	Jetpack,
	Board,
	MultiplayerPickup
}
