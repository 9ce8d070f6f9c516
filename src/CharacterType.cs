/*
 * Character bit flags, one bit each, so a mask can hold several.
 */
using System;

[Flags]
public enum CharacterType {
	Roy = 1 << 0,
	Darryl = 1 << 1,
    Katie = 1 << 2,
	Zoey = 1 << 3,
	Shen = 1 << 4,
    Ada = 1 << 5
}
