/*
 * Base for chained effects. Execute, Stop and Destroy each pass on to nextEffect, so overrides
 * call base to keep the chain going.
 */
using UnityEngine;

public abstract class Effect : MonoBehaviour
{
    public Effect nextEffect;

    public virtual void Execute(BusRushCharacter character)
    {
        if (nextEffect != null)
        {
            nextEffect.Execute(character);
        }
    }

    public virtual void Stop()
    {
        if (nextEffect != null)
        {
            nextEffect.Stop();
        }
    }

    public virtual void Destroy() {
        if (nextEffect != null)
        {
            nextEffect.Destroy();
        }
    }
}
