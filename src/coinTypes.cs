/// <summary>
/// Coin kinds 0 to 4, with Common as the default value.
/// </summary>
public enum coinTypes
{
	Common = 0,
	Premium = 1,
	Obstacle = 2,
	Jetpack = 3,
	JetpackPremium = 4
}
