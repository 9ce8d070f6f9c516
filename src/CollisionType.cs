/// <summary>
/// Handler for a Unity collision tagged as front, 0, or side, 1.
/// </summary>
public delegate void CollisionEventHandler (UnityEngine.Collision c, CollisionType s );

public enum CollisionType
{
	Front = 0,
	Side
}
