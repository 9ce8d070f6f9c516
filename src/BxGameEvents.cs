/// <summary>
/// Game event codes from ON_LOADED, 0, to NONE, 11.
/// </summary>
public enum BxGameEvents
{
	ON_LOADED = 0,
	ON_WIN,
	ON_DIE,
	ON_EXIT,
	ON_MORE_GAME,
	ON_CUSTOMEVENT,
	ON_REWARDED,
	ON_GETCOINS,
	ON_TIMER,
	ON_ENTER_SCENE,
	ON_EXIT_SCENE,
	NONE
}
