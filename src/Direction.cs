/// <summary>
/// Six movement directions, Left 0 through Down 5, consecutive.
/// </summary>
public enum Direction
{
	Left = 0,
	Right,
	Front,
	Back,
	Up,
	Down
}
