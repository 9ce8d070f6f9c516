/*
 * Lane layout flags, one bit each: five widths, then left-right, left-only and right-only
 * variants, then three special three-lane layouts.
 */
using System;

[Flags]
public enum EnviromentLaneWidth
{
	None = 0,
	One = 1 << 0,
	Two = 1 << 1,
	Three = 1 << 2,
	Four = 1 << 3,
	Five = 1 << 4,
	
	OneLR = 1 << 5,
	TwoLR = 1 << 6,
	ThreeLR = 1 << 7,
	FourLR = 1 << 8,
	FiveLR = 1 << 9,

	OneL = 1 << 10,
	TwoL = 1 << 11,
	ThreeL = 1 << 12,
	FourL = 1 << 13,
	FiveL = 1 << 14,

	OneR = 1 << 15,
	TwoR = 1 << 16,
	ThreeR = 1 << 17,
	FourR = 1 << 18,
	FiveR = 1 << 19,

	ThreeBifurcation = 1 << 20,
	ThreeTurnLeft = 1 << 21,
	ThreeTurnRight = 1 << 22,

	/// <summary>
	/// Sets bits 0 to 22, value 8388607; None is excluded.
	/// </summary>
	All = One | Two | Three | Four | Five | OneLR | TwoLR | ThreeLR | FourLR | FiveLR | OneL | TwoL | ThreeL | FourL | FiveL | OneR | TwoR | ThreeR | FourR | FiveR | ThreeBifurcation | ThreeTurnLeft | ThreeTurnRight
}
