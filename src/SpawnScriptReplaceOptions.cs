/*
 * Spawn replace flags; only PreserveLast, bit 0, exists beyond None.
 */
using System;

[Flags]
public enum SpawnScriptReplaceOptions
{
	None = 0,
	PreserveLast = 1 << 0,
}
