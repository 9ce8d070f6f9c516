/*
 * Runs a named effect chain on the owning character. The character is found among parent
 * components and cached. Each lookup swaps in the current set's effect list, and the last list
 * seen is kept when no set is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimatorEvents : MonoBehaviour
{

    protected BusRushCharacter m_character;
    protected Animator m_animator;
    protected List<FX> effects = new List<FX>();

    private BusRushCharacter character
    {
        get
        {
            if (m_character == null)
            {
                m_character = GetComponentInParent<BusRushCharacter>();
            }
            return m_character;
        }
    }
    private Animator animator
    {
        get
        {
            if (m_animator == null && character != null)
            {
                m_animator = character.armature.animator;
            }
            return m_animator;
        }
    }

    protected FX GetEffectById(string id)
    {
        SetController setController = character.setCustomization.currentSetObj;
        if (setController != null)
        {
            effects = setController.effects;
        }
        return effects.FirstOrDefault(x => x.id == id);
    }

    protected void PlayEffect(string id)
    {
        FX fx = GetEffectById(id);
        if (fx != null)
        {
            // m_character is non-null here because GetEffectById went through the character
            // getter, which caches it.
            fx.effect.Execute(m_character);
        }
    }
}
