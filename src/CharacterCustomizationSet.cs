/// <summary>
/// Outfit sets; None is 0, and Max, 9, follows eight sets.
/// </summary>
public enum CharacterCustomizationSet
{
	None = 0,
	Loro,
	Geisha,
	Corso,
	Ninja,
	Disco,
	Bruja,
	RobotMan,
	RobotWoman,

	Max
}
