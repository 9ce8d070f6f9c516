/*
 * Provides the shared timing, unequip, landing and obstacle-clearing behaviour for a board
 * power-up on a character, and leaves input handling and equipping to subclasses. A subclass calls
 * Initialize first. OnBoardEquipped then fills m_remainingTime and starts DiscountTimer, which
 * counts it down each frame and calls UnequipBoard at zero. UnequipBoard tears down the board
 * instance, the listeners and the UI timer, and its early return makes repeated calls harmless.
 * While a board is on, landing on a kill-on-walk-over obstacle moves the character to a respawn
 * point and ends the board one frame later.
 */
using System.Collections;
using UnityEngine;
using BR.Store;
using BR.Attachment;

namespace BR
{
    public abstract class BoardHandler : MonoBehaviour, IPowerUp
    {
        protected float m_boardTime;
        protected PrefabManager m_prefabList;

        /// <summary>
        /// Static, so one board instance is shared by every handler, and a subclass checks it
        /// before creating another.
        /// </summary>
        public static Board m_boardInstance;
        protected Coroutine m_unequipBoardCoroutine;
        protected BusRushCharacter m_character;
        protected Coroutine m_repositionCoroutine;

        /// <summary>
        /// Radius in world units used by DeleteObstacles; Initialize replaces this default.
        /// </summary>
        protected float m_obstacleDestroyRadius = 10.0f;

        #region IPowerUp Implementation
        protected bool m_isActive;
        protected float m_remainingTime;

        public bool isBoardEquipped
        {
            // Uses Unity's object-to-bool conversion, so a board that has been destroyed also
            // reads as not equipped.
            get { return m_boardInstance; }
        }
        public bool isActive
        {
            get { return m_isActive; }
        }
        public float time
        {
            get { return m_remainingTime; }
        }
        public virtual CollectableType powerUpType
        {
            get { return CollectableType.Board; }
        }
        #endregion

        /// <summary>
        /// Must run before a board is equipped, because the countdown length comes from boardTime
        /// and subclasses pick the prefab from prefabList.
        /// </summary>
        public void Initialize(float boardTime, float obstacleDestroyRadius, PrefabManager prefabList)
        {
            this.m_boardTime = boardTime;
            this.m_obstacleDestroyRadius = obstacleDestroyRadius;
            this.m_prefabList = prefabList;
        }

        public virtual void Awake()
        {
            m_character = GetComponent<BusRushCharacter>();
        }

        public virtual void OnDestroy()
        {
            // Unsubscribes the collision callbacks so the messenger keeps no delegate to this
            // destroyed handler.
            Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
            Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
        }

        // #########################################  Input events
        protected virtual void OnUseBoard()
        { }

        // #########################################  PowerUp events
        protected virtual void OnBoardEquipped()
        {
            // Equipping while a board is active refills the time to the full m_boardTime instead
            // of adding to it, and the running timer continues with the new value.
            m_remainingTime = m_boardTime;

            m_isActive = true;

            if (m_unequipBoardCoroutine == null)
                m_unequipBoardCoroutine = StartCoroutine(DiscountTimer(UnequipBoard));
        }

        // #########################################  Board Handling
        public virtual void EquipBoard(Board boardPrefab) { }
        public virtual void UnequipBoard()
        {
            // This guard makes a second call do nothing, for example when both the timer and a
            // collision end the board.
            if (!m_isActive)
                return;

            m_isActive = false;
            m_remainingTime = 0.0f;

            if (m_boardInstance != null)
            {
                // The board is destroyed and the static reference cleared only when detaching from
                // the armature succeeds.
                if (m_boardInstance.characterAttachment.Dettach(m_character.armature))
                {
                    Destroy(m_boardInstance.gameObject);
                    m_boardInstance = null;
                }
                // Listeners are removed whether or not the detach succeeded, so collisions and
                // landings stop reaching this handler.
                Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
                Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
                Messenger.RemoveListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
                Messenger.Broadcast(BusEvent.PowerUpEvents.BoardOver);
            }

            // When reached from DiscountTimer's callback, this stops the coroutine that is already
            // finishing; clearing the field lets the next equip start a new timer.
            if (m_unequipBoardCoroutine != null)
            {
                StopCoroutine(m_unequipBoardCoroutine);
                m_unequipBoardCoroutine = null;
            }
            // Resets the UI timer for this power-up type to zero.
            Messenger.Broadcast(BusEvent.CollectableEvents.CollectableTimerSet, powerUpType, 0f);
        }

        protected virtual void OnCharacterSideCollision(Collision col) { }
        protected virtual void OnCharacterFrontCollision(Collision col) { }

        protected virtual void OnCharacterGrounded(GameObject floor)
        {
            // A dead character is never repositioned.
            if (m_character.isDead)
                return;

            ObstacleController obst = floor.GetComponentInParent<ObstacleController>();
            // A non-null m_repositionCoroutine means a respawn is pending, so repeated grounded
            // events start only one.
            if (obst != null && obst.killOnWalkOver && m_repositionCoroutine == null)
            {
                m_repositionCoroutine = StartCoroutine(WaitToReposition(obst));
            }
        }

        IEnumerator WaitToReposition(ObstacleController obstacle)
        {
            // Waits one frame, then moves the character to the obstacle's respawn point and
            // recomputes its path distance from that new position so the two agree.
            yield return null;
            m_character.transform.position = obstacle.GetRespawnPosition(m_character.transform.position);
            m_character.currentDistance = PathController.Instance.GetDistance(m_character.transform.position);
            m_character.MoveToNearestLane();
            SmokeCurtain.Instance.Play(m_character.transform.position);
            // The board ends only after the move, and the field is cleared last so a later landing
            // can start another respawn.
            UnequipBoard();
            m_repositionCoroutine = null;
        }

        public void DeleteObstacles()
        {
            // Each layer index becomes a single bit; OR-ing the two masks below matches either
            // layer, e.g. layers 8 and 0 give 0x101.
            int obstacleLayer = 1 << LayerMask.NameToLayer("Obstacle");
            int defaultLayer = 1 << LayerMask.NameToLayer("Default");

            // Trigger colliders are ignored, so only solid colliders within
            // m_obstacleDestroyRadius of this object are found.
            Collider[] obstacles = Physics.OverlapSphere(transform.position, m_obstacleDestroyRadius, obstacleLayer | defaultLayer, QueryTriggerInteraction.Ignore);

            for (int i = obstacles.Length - 1; i >= 0; i--)
            {
                if (obstacles[i] == null)
                    continue;

                // The controller may sit on a parent of the hit collider, and its whole GameObject
                // is destroyed; indestructible obstacles are left alone.
                ObstacleController obstacleController = obstacles[i].GetComponentInParent<ObstacleController>();
                if (obstacleController != null && !obstacleController.indestructible)
                {
                    Destroy(obstacleController.gameObject);
                }
            }
        }

        /// <summary>
        /// Subtracts frame time until the remaining time is no longer positive: with 0.5 s left and
        /// 0.3 s frames it goes to 0.2, then -0.1, and calls the callback on the next frame.
        /// Zeroing m_remainingTime elsewhere ends it on its next check.
        /// </summary>
        IEnumerator DiscountTimer(System.Action callbackFinished)
        {
            while (m_remainingTime > 0f)
            {
                m_remainingTime -= Time.deltaTime;
                yield return null;
            }
            if (callbackFinished != null)
                callbackFinished();
        }
    }
}
