/// <summary>
/// Upgradable durations 0 to 6; Max, 7, follows them.
/// </summary>
public enum PowerUpUpgradeType {
	JetpackTime,
	BootsTime,
	MagnetTime,
	MultiplierTime,
	BoardTime,
	PunchTime,
	SuperBoardTime,
	Max
}
