/*
 * Hides the character by zero-scaling its armature and restores scale one after effectDuration
 * seconds.
 */
using UnityEngine;


public class EffectDisappear : Effect {

    public float effectDuration;
    private BusRushCharacter m_character;

    public override void Execute(BusRushCharacter character)
    {
        m_character = character;
        character.armature.transform.localScale = Vector3.zero;
        // Invoke finds Appear by name, so renaming it breaks the restore.
        Invoke("Appear", effectDuration);
        base.Execute(character);
    }

    public void Appear()
    {
        m_character.armature.transform.localScale = Vector3.one;
    }
}
