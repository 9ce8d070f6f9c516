/// <summary>
/// Nine power-of-two part values, 1 to 256, combinable as a mask.
/// </summary>
public enum CharacterAttachmentReplacePart
{
	Hair = 1,
	Head = 2,
	Chest = 4,
	Arm = 8,
	Leg = 16,
	Boots = 32,
	RightHand = 64,
	LeftHand = 128,
	Face = 256
}
