/*
 * Adds an Animator to BusController that plays the "impacto" state on demand.
 */
using UnityEngine;

public class CocoController : BusController {
    [SerializeField]
    private Animator m_animator;

	public void PlayEatAnimation() {
        m_animator.Play("impacto");
    }

}
