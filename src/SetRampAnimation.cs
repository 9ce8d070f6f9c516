using UnityEngine;

/// <summary>
/// <para> This script just turns on the ramp animation when the player is entered in the RampTrigger. </para>
/// </summary>
public class SetRampAnimation : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        if (col.tag.Equals("Player"))
        {
            // Needs OfflineGameRules with SkateParkBonusRules as bonus rules, or the casts below
            // throw.
            GameRules.current.character.armature.OnEnterRamp();
            GameRules.current.character.armature.SetSkateRandomJump();
            ((SkateParkBonusRules)(((BR.OfflineGameRules)GameRules.current).bonusRules)).InRamp = true;
        }
    }
}
