/// <summary>
/// Consumable kinds 0 to 3; Max, 4, follows them.
/// </summary>
public enum ConsumableType
{
	StartBoost = 0,
	Board,
	PrizeTicket,
	PickupBox,
	Max
}
