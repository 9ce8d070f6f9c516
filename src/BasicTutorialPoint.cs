using BR;
using UnityEngine;

/// <summary>
/// A point of the basic tutorial's street. Once, when the character passes it along the path, it broadcasts the start
/// of its tutorial phase, and completes the phase once the character makes the move the phase teaches (Board: a board
/// equipped); any other move completes nothing. MovementTutorial, the last point, completes as it starts. Points do
/// nothing once the movement tutorial is completed.
/// </summary>
public class BasicTutorialPoint : MonoBehaviour
{
    [SerializeField] private TutorialPhase m_TutorialPhase;

    private float m_PointDistance;
    private BusRushCharacter m_BusRushCharacter;
    private bool m_BroadcastSended;
    private ID m_MoveEvent;

    void Start()
    {
        // The point's distance along the path is read once, so this object is assumed not to move
        // afterwards.
        m_PointDistance = PathController.Instance.GetDistance(transform.position);
        m_BusRushCharacter = OfflineGameRules.current.character;
    }

    void Update()
    {
        if (m_BroadcastSended || Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
            return;

        // Nothing happens until the character is strictly past the point.
        if (PathController.Instance.GetDistance(m_BusRushCharacter.transform.position) <= m_PointDistance)
            return;

        m_BroadcastSended = true;
        Messenger.Broadcast<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseStarted, m_TutorialPhase);
        switch (m_TutorialPhase)
        {
            case TutorialPhase.Crouch:
                m_MoveEvent = BusEvent.CharacterEvents.Crouched;
                break;
            case TutorialPhase.Jump:
                m_MoveEvent = BusEvent.CharacterEvents.Jumped;
                break;
            case TutorialPhase.MoveLeft:
                m_MoveEvent = BusEvent.CharacterEvents.MovedLeft;
                break;
            case TutorialPhase.MoveRight:
                m_MoveEvent = BusEvent.CharacterEvents.MovedRight;
                break;
            case TutorialPhase.Board:
                m_MoveEvent = BusEvent.PowerUpEvents.BoardEquipped;
                break;
            default:
                OnMoveMade();
                return;
        }
        Messenger.AddListener(m_MoveEvent, OnMoveMade);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener(m_MoveEvent, OnMoveMade);
    }

    void OnMoveMade()
    {
        Messenger.RemoveListener(m_MoveEvent, OnMoveMade);
        Messenger.Broadcast<TutorialPhase>((uint)BusEvent.TutorialEvents.BasicPhaseCompleted, m_TutorialPhase);
    }
}
