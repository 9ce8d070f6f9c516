/// <summary>
/// Revive payment kinds; NotSet is 0, the default value.
/// </summary>
public enum ReviveType
{
	NotSet = 0,
	Coins,
	RewardedAd,
	InApp
}
