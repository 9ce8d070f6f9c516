/*
 * Value 2 is unused, so Back, Up and Down match the global Direction.
 */
namespace BusRush.MiniGame
{
    public enum Direction
	{
		Left = 0,
		Right,
		Back = 3,
		Up,
		Down,
		TurnLeft,
		TurnRight,
		None
	}
}
