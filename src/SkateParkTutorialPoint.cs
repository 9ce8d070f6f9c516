/*
 * Fires the SkateParkPhaseStarted broadcast once, carrying this point's phase. It fires when the
 * character's distance along the path passes the point's own distance and the bonus rules' current
 * tutorial phase is the one just before it.
 */
using BR;
using UnityEngine;

public class SkateParkTutorialPoint : MonoBehaviour
{
    [SerializeField] private SkateParkTutorialPhase m_TutorialPhase;
    
    private float m_PointDistance;
    private BusRushCharacter m_BusRushCharacter;
    private SkateParkBonusRules m_SkateParkBonusRules;
    private bool m_BroadcastSended;
    
    // Start is called before the first frame update
    void Start()
    {
        m_PointDistance = PathController.Instance.GetDistance(transform.position);
        m_BusRushCharacter = OfflineGameRules.current.character;
        m_SkateParkBonusRules = (SkateParkBonusRules)OfflineGameRules.current.bonusRules;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_BroadcastSended)
            return;
        
        // Enum arithmetic: the point waits until the current phase plus one equals its own phase.
        if (m_SkateParkBonusRules.tutorialPhase + 1 != m_TutorialPhase)
            return;

        if (PathController.Instance.GetDistance(m_BusRushCharacter.transform.position) <= m_PointDistance) 
            return;
        
        Messenger.Broadcast<SkateParkTutorialPhase>((uint)BusEvent.TutorialEvents.SkateParkPhaseStarted, m_TutorialPhase);
        m_BroadcastSended = true;
    }
}
