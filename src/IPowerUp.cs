/*
 * Read-only power-up state; its type uses CollectableType, not PowerUpType.
 */
using UnityEngine;

public interface IPowerUp
{
    bool isActive { get; }
    float time { get; }

    CollectableType powerUpType { get; }
}
