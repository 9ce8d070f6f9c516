using UnityEngine;

//Variables y componentes de setting comunes para un bonus, existira uno por cada bonus en el juego
public class ABonusSetting : MonoBehaviour
{
    [SerializeField] protected Spawner m_Spawner;
    public Spawner spawner { get { return m_Spawner; } }
    [SerializeField]
    private ABonusRules m_BonusRules;
    public ABonusRules bonusRules { get { return m_BonusRules; } }

    /// Velocity curve for the character
    [Header("Character")]
    [SerializeField]
    public AnimationCurve m_speedCurve;

    /// <summary>
    /// Registers this bonus as the active one on the current offline game rules.
    /// </summary>
    public virtual void Initialize()
    {
       BR.OfflineGameRules.current.ActiveBonus(this);
    }
}
