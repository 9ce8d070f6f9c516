/// <summary>
/// Spline walk modes: once, loop, or ping-pong, with Once as default.
/// </summary>
public enum SplineWalkerMode
{
	Once,
	Loop,
	PingPong
}
