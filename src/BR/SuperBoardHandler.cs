/*
 * Runs the super board power-up. Picking up a SuperBoard collectable plays the grab effect and
 * destroys the pickup. If the character is alive, it unequips any other board type and broadcasts
 * SuperBoardEquipped, which comes back here to OnBoardEquipped to create and attach the board and
 * start the collectable timer. While the board is held, front and side hits on obstacles play
 * smoke and either teleport the character past indestructible obstacles or delete obstacles.
 * Landing on a killOnWalkOver obstacle moves the character one frame later. m_boardInstance,
 * m_character, m_prefabList and m_boardTime come from the BoardHandler base.
 */
#region Using Statements

using UnityEngine;

using System.Collections;
using BR.Attachment;



#endregion
namespace BR {
    public class SuperBoardHandler : BoardHandler {
        #region implemented abstract members of BoardHandler

        public override CollectableType powerUpType { get { return CollectableType.SuperBoard; } }

        public override void Awake() {
            base.Awake();

            // These two listeners are added here and removed in OnDestroy in the same pairs. The
            // collision and grounding listeners are only added once a board is created in
            // EquipBoard.
            Messenger.AddListener(BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
            Messenger.AddListener<Collectable>(BusEvent.CollectableEvents.SuperBoard, UseBoard);
        }

        public override void OnDestroy() {
            Messenger.RemoveListener(BusEvent.PowerUpEvents.SuperBoardEquipped, OnBoardEquipped);
            Messenger.RemoveListener<Collectable>(BusEvent.CollectableEvents.SuperBoard, UseBoard);

            base.OnDestroy();
        }



        public override void EquipBoard(Board boardPrefab) {
            // Acts only when no board is held, so a second equip while a board exists neither
            // makes a second instance nor adds its listeners again.
            if (m_boardInstance == null) {
                m_boardInstance = Instantiate(boardPrefab);

                Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
                Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
                Messenger.AddListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);

                // If the board cannot attach to the character's armature, the new instance is
                // destroyed and the field reset to null, so a later equip can try again.
                if (!m_boardInstance.characterAttachment.Attach(m_character.armature)) {
                    Destroy(m_boardInstance.gameObject);
                    m_boardInstance = null;
                }
            }
        }

        private void UseBoard(Collectable board) {
            // Reuses a grab effect already under the character, or loads and parents one from
            // Resources the first time.
            var grabEffect = m_character.GetComponentInChildren<PowerupGrabEffect>();
            if (grabEffect == null) {
                grabEffect = (Instantiate(Resources.Load("Effects/PowerupGrabEffect"), m_character.transform, false) as GameObject).GetComponent<PowerupGrabEffect>();
            }
            // The pickup is destroyed and the effect played even when the character is dead; only
            // the equip below depends on the character being alive.
            Destroy(board.gameObject);
            grabEffect.Play();

            if (m_character && !m_character.isDead) {

                // A held board of another type is handed to the CommonBoardHandler on this same
                // object to unequip before the super board is equipped.
                if (m_boardInstance && m_boardInstance.boardType != BoardType.SuperBoard) {
                    GetComponent<CommonBoardHandler>().UnequipBoard();
                }

                // Reaches OnBoardEquipped through the listener added in Awake, rather than
                // equipping directly.
                Messenger.Broadcast(BusEvent.PowerUpEvents.SuperBoardEquipped);
            }

        }

        protected override void OnBoardEquipped() {
            EquipBoard(m_prefabList.GetBoard(BoardType.SuperBoard));
            // Tells listeners how long the super board lasts, using this handler's powerUpType and
            // the base class's m_boardTime.
            Messenger.Broadcast(BusEvent.CollectableEvents.CollectableTimerSet, powerUpType, m_boardTime);
            base.OnBoardEquipped();
        }



        protected override void OnCharacterSideCollision(Collision col) {
            // Side hits are treated exactly like front hits.
            OnCharacterFrontCollision(col);
        }

        protected override void OnCharacterFrontCollision(Collision col) {
            ObstacleController obstacle = col.collider.GetComponentInParent<ObstacleController>();
            if (obstacle) {
                SmokeCurtain.Instance.Play(obstacle.transform.position);
                Messenger.Broadcast<Collision>(BusEvent.PowerUpEvents.BoardCollision, col);

                // An indestructible obstacle cannot be removed, so the character is moved to the
                // obstacle's respawn position instead.
                if (obstacle.indestructible) {
                    
                    m_character.transform.position = obstacle.GetRespawnPosition(m_character.transform.position);
                    
                    // currentDistance is recomputed from the new position and the character
                    // snapped to a lane, so distance tracking and lane state match where it now
                    // stands. DistanceCounter adds the resulting jump in distance, scaled by its
                    // ratio.
                    m_character.currentDistance = PathController.Instance.GetDistance(m_character.transform.position);
                    m_character.MoveToNearestLane();
                }
                else {
                    DeleteObstacles();
                }
            }
        }

        protected override void OnCharacterGrounded(GameObject floor) {
            if (m_character.isDead) {
                return;
            }
            ObstacleController obstacle = floor.GetComponentInParent<ObstacleController>();
            // Only obstacles flagged killOnWalkOver cause a reposition; landing on other floors
            // does nothing.
            if (obstacle != null && obstacle.killOnWalkOver) {
                StartCoroutine(WaitToReposition(obstacle));
            }
        }

        private IEnumerator WaitToReposition(ObstacleController obstacle)
        {
            // Waits one frame before moving the character, then repositions it the same way as an
            // indestructible hit and plays smoke at the new spot.
            yield return null;
            m_character.transform.position = obstacle.GetRespawnPosition(m_character.transform.position);
            m_character.currentDistance = PathController.Instance.GetDistance(m_character.transform.position);
            m_character.MoveToNearestLane();
            SmokeCurtain.Instance.Play(m_character.transform.position);
        }
        #endregion

    }
}
