/// <summary>
/// Handlers change speed in place; chained handlers each see prior changes.
/// </summary>
public delegate void GetSpeedMultiplierDelegate (ref float speed);
