/*
 * Bit-flag environment styles: each member sets a single bit from 0 to 31, so styles combine with
 * bitwise OR and are tested with AND or HasFlag.
 */
using System;

[Flags]
public enum EnviromentStyleGeneric
{
    None = 0,
    City = 1 << 0,
    Beach = 1 << 1,
    Forest = 1 << 2,
    BeachForest = 1 << 3,
    Park = 1 << 4,
    FullBridge = 1 << 5,
    BridgeStart = 1 << 6,
    BridgeMiddle = 1 << 7,
    BridgeEnd = 1 << 8,
    ModernoTruck = 1 << 9,
    ColonialTruck = 1 << 10,
    ColonialInicial = 1 << 11,
    JunglaInicial = 1 << 12,

    ForestInicial = 1 << 13,
    Colonialcopa2 = 1 << 14,
    Modernocopa2 = 1 << 15,
    E17 = 1 << 16,
    E18 = 1 << 17,
    E19 = 1 << 18,
    E20 = 1 << 19,
    E21 = 1 << 20,
    E22 = 1 << 21,
    E23 = 1 << 22,
    E24 = 1 << 23,
    E25 = 1 << 24,
    E26 = 1 << 25,
    E27 = 1 << 26,
    E28 = 1 << 27,
    E29 = 1 << 28,
    E30 = 1 << 29,
    E31 = 1 << 30,
    /// <summary>
    /// Bit 31 is the sign bit of the int, so this value is negative (int.MinValue).
    /// </summary>
    Unclassified = 1 << 31,

    /// <summary>
    /// All 32 bits are set, which reads as -1 as an int.
    /// </summary>
    All = ~0
}
