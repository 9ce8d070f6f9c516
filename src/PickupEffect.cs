/*
 * Base class whose virtual ApplyEffect does nothing; subclasses may override it.
 */
using UnityEngine;

public class PickupEffect : MonoBehaviour
{
    public virtual void ApplyEffect(BR.Multiplayer.MultiplayerPickup pickup, GameObject hitObject)
    {
    }
}
