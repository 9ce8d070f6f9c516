/*
 * Byte-backed pickup kinds; None is 0, and Max, 6, follows five pickups.
 */
using UnityEngine;

public enum MultiplayerConsumableType: byte
{
	None = 0,
	Mine,
	Bubble,
	Bazooka,
	SpeedBoost,
	UltimateOrb,
	Max
}
