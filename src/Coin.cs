/*
 * Pooled coin. Activation re-enables its renderers, collider, animator and particles, and
 * deactivation resets and disables them so an idle coin is hidden and cannot be collected.
 */
using UnityEngine;

public class Coin : MonoBehaviour, IPooleable
{
    #region Inspector Variables

    [SerializeField]
    private bool m_isPremium;

    [SerializeField]
    private int m_value = 1;

    [SerializeField]
    public bool m_obstacleSpawn;

    [SerializeField]
    private Renderer[] m_renderers;

    [SerializeField]
    private Collider m_collider;

    [SerializeField]
    private Rigidbody m_rb;

    [SerializeField]
    private Animator m_animator;

    public ParticleSystem particles;

    #endregion

    #region Properties

    public int value
    {
        get { return m_value; }
        set { m_value = value; }
    }

    public bool isPremium
    {
        get { return m_isPremium; }
        set { m_isPremium = value; }
    }

    #endregion

    #region Public Methods

    public void OnPoolActivate()
    {
        for (int i = m_renderers.Length - 1; i >= 0; --i)
            m_renderers[i].enabled = true;

        m_collider.enabled = true;
               
            m_animator.enabled = true;
       
        if (particles)
        {
                     
            particles.Play(true);
        }

            AnimatorStateInfo anim = m_animator.GetCurrentAnimatorStateInfo(0);
        // The animation restarts at a phase taken from the coin's local z so coins along the track
        // don't bob in step. For example, z 30 gives PingPong(30, 25) = 20 and a normalized time
        // of 0.8.
        m_animator.Play(anim.fullPathHash, -1, Mathf.PingPong(transform.localPosition.z, 25) / 25);
    }

    public void OnPoolDeactivate()
    {
        // Rebind returns the animator to its default state before it is disabled.
        m_animator.Rebind();

        for (int i = m_renderers.Length - 1; i >= 0; --i)
            m_renderers[i].enabled = false;

        m_collider.enabled = false;
        m_animator.enabled = false;
   
        if (particles)
        {
            particles.Clear(true);
            particles.Stop(true);            
        }
    }

    #endregion
}
