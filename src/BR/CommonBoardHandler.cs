/*
 * Implements the standard consumable board. A use-board input spends one board from the inventory
 * and broadcasts BoardEquipped; the BoardEquipped handler then starts the base timer, spawns and
 * attaches the selected board and sets the UI timer. While the board is on, a front hit on an
 * obstacle ends the board and either clears nearby obstacles or moves the character past an
 * indestructible one. A side hit crashes the character back to its last lane.
 */
using UnityEngine;
using BR.Store;

namespace BR
{
    public class CommonBoardHandler : BoardHandler
    {
        #region IPowerUp Implementation
        public override CollectableType powerUpType
        {
            get { return CollectableType.Board; }
        }
        #endregion

        public override void Awake()
        {
            base.Awake();
            // These subscriptions are removed in OnDestroy before the base class removes its own.
            Messenger.AddListener(BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
            Messenger.AddListener(BusEvent.InputEvents.UseBoard, OnUseBoard);
        }

        public override void OnDestroy()
        {
            Messenger.RemoveListener(BusEvent.PowerUpEvents.BoardEquipped, OnBoardEquipped);
            Messenger.RemoveListener(BusEvent.InputEvents.UseBoard, OnUseBoard);
            base.OnDestroy();
        }

        // #########################################  Input events
        protected override void OnUseBoard()
        {
            //If no other board is activated and this character is not dead, check if there's a consumable board
            if (!m_boardInstance && m_character && !m_character.isDead && BusInventory.Instance.GetConsumableProduct(ConsumableType.Board).Consume(1))
            {
                // The board is equipped through a broadcast rather than a direct call, so every
                // listener to BoardEquipped reacts, this handler included. Because of the && order
                // in the check above, a board is consumed from the inventory only when the earlier
                // checks pass.
                Messenger.Broadcast(BusEvent.PowerUpEvents.BoardEquipped);
            }
        }

        // #########################################  PowerUp events
        protected override void OnBoardEquipped()
        {
            base.OnBoardEquipped();
            // Runs after the base call, so the timer and UI still start even when EquipBoard
            // creates nothing because a board already exists.
            EquipBoard(m_prefabList.GetBoard(BusInventory.Instance.selectedBoard));
            Messenger.Broadcast(BusEvent.CollectableEvents.CollectableTimerSet, powerUpType, m_boardTime);
        }

        // #########################################  Board Handling
        public override void EquipBoard(Board boardPrefab)
        {
            // Does nothing when a board already exists.
            if (m_boardInstance == null)
            {
                m_boardInstance = Instantiate<Board>(boardPrefab);

                // The collision and grounded listeners are added before attaching, and
                // UnequipBoard removes them.
                Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
                Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
                Messenger.AddListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);

                // If the board cannot attach to the armature, it is destroyed and the static
                // reference is cleared.
                if (!m_boardInstance.characterAttachment.Attach(m_character.armature))
                {
                    Destroy(m_boardInstance.gameObject);
                    m_boardInstance = null;
                }
            }
        }

        protected override void OnCharacterSideCollision(Collision col)
        {
            m_character.Crash(0, 1.0f);
            m_character.MoveToLastLane();
        }

        protected override void OnCharacterFrontCollision(Collision col)
        {
            // A collider with no ObstacleController in its parents is ignored.
            ObstacleController obstacle = col.collider.GetComponentInParent<ObstacleController>();
            if (obstacle)
            {
                SmokeCurtain.Instance.Play(obstacle.transform.position);
                // The board ends before the BoardCollision broadcast and before the character is
                // moved or any obstacles are cleared.
                UnequipBoard();

                Messenger.Broadcast(BusEvent.PowerUpEvents.BoardCollision, col);

                if (obstacle.indestructible)
                {
                    // An indestructible obstacle cannot be removed, so the character is moved to
                    // its respawn point, its path distance is recomputed from there, and it snaps
                    // to the nearest lane.
                    m_character.transform.position = obstacle.GetRespawnPosition(m_character.transform.position);
                    m_character.currentDistance = PathController.Instance.GetDistance(m_character.transform.position);
                    m_character.MoveToNearestLane();
                }
                else
                {
                    // Otherwise every destructible obstacle within the radius around the character
                    // is removed.
                    DeleteObstacles();
                }
            }
        }
    }
}
