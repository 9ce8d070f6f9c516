/*
 * On scene start, initializes the sibling GameRules first, so its event handlers are registered,
 * then broadcasts GameStart and InGame in that order.
 */
using UnityEngine;

namespace BR
{
    [RequireComponent(typeof(GameRules))]
    public class GameStarter : MonoBehaviour
    {
        private void Start()
        {
            GameRules gameRules = GetComponent<GameRules>();
            gameRules.Initialize();
            Messenger.Broadcast(BusEvent.GameStateEvents.GameStart);
            Messenger.Broadcast(BusEvent.GameStateEvents.InGame);
        }
    }
}
