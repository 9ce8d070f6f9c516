namespace BusRush.MiniGame
{
    /// <summary>
    /// Tipo de consumibles que pueden spawnear en el juego
    /// </summary>
    public enum CollectableType
    {
		/// <summary>
		/// Inside this namespace, unqualified CollectableType resolves here, not to the global one;
		/// max is 4.
		/// </summary>
		premiumCoin	= 0,
        board,
		pickupBox,
		ticketRandom,
		max    
    }
}
