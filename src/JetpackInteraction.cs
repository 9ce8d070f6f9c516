/// <summary>
/// Four spawn rules relative to jetpack use, with Normal as default 0.
/// </summary>
public enum JetpackInteraction
{
	Normal,
	OnlyJetpackLand, 
	NormalAndJetpackLand,
	DontSpawnWhileOnJetpack
}
