/*
 * Mode flags, one bit each; All is 7, the three modes.
 */
using System;

[Flags]
public enum GameModeFlags
{
    None = 0,
	Endless = 1<<0, 
	Missions = 1<<1,
    Multiplayer = 1 << 2,
	All = (1<<0)|(1<<1)|(1<<2)
}
