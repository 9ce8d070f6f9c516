/// <summary>
/// Four part keys with explicit consecutive values 0 through 3.
/// </summary>
public enum CustomizationPart
{
	H = 0,
	C = 1,
	L = 2,
	B = 3
}
