/*
 * Inspector-serializable pair linking a multiplayer pickup type to a chance value.
 */
using System;

namespace BR.Multiplayer
{
    [Serializable]
    public struct PickupChanceConfig
    {
        public MultiplayerConsumableType pickupType;
        public float chance;
    }
}
