/// <summary>
/// Values 1, 2 and 4 can be combined bitwise into one mask.
/// </summary>
public enum CharacterAttachmentRemove
{
	Eyelids = 1,
	Eyes = 2,
	HeadBase = 4
}
