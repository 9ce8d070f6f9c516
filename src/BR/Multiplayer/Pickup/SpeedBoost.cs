/*
 * Gives a player a timed speed boost, with a board attached to their character while it lasts.
 * ActivatePickup runs on the equipped prefab. It asks the game rules to scale the player's speed,
 * then either restarts the timer of a boost already under the character or spawns a new copy. A
 * new copy gets its network ids, timer and board, and is parented to the character. The copy
 * counts down in Update and destroys itself, and OnDestroy detaches and removes the board. Start
 * and OnDestroy broadcast SpeedBoostStart and SpeedBoostEnd for the character.
 */
using PrinoNex;
using PrinoNex.UNet;
using UnityEngine;

namespace BR.Multiplayer.Pickup
{
    public class SpeedBoost : MultiplayerPickup
    {

        private Board m_boardInstance;
        private BusRushCharacter m_character;

        private enum SpeedBoostPickupMessage
        {
            ActivateOnCharacter = 101
        }

        [SerializeField]
        private float m_startVelocityMultiplier = 1f;
        [SerializeField]
        private float m_endVelocityMultiplier = 1f;
        [SerializeField]
        private float m_effectDuration = 10f;

        /// <summary>
        /// Indexed by player position 0, 1 or 2, and multiplied into the base duration, so 10
        /// seconds becomes 5, 7.5 or 5 seconds.
        /// </summary>
        [SerializeField]
        private float[] m_effectDurationModifiers = new float[] { 0.5f, 0.75f, 0.5f }; //For 1st, 2nd and 3rd position

        private float m_timerEffectDuration;
        private bool isActive;

        protected override void Start()
        {
            base.Start();
            // Restarts the countdown from zero. On a spawned copy, m_effectDuration already holds
            // the scaled value from ActivatePickup, so the duration is kept.
            SetTime(m_effectDuration);
            // m_character is already set here because Unity runs Start after the code that
            // instantiated the copy has called AttachBoard.
            Messenger.Broadcast(MultiplayerEvents.CharacterEvents.SpeedBoostStart, m_character);
        }

        void Update()
        {
            if (!isActive) return;

            // Example: with a 7.5 second duration, the copy is destroyed on the first frame where
            // the accumulated time reaches 7.5.
            m_timerEffectDuration += Time.deltaTime;

            if (m_timerEffectDuration >= m_effectDuration)
            {
                isActive = false;
                DestroySpeedBoost();
            }
        }

        public void SetTime(float time)
        {
            isActive = true;
            m_timerEffectDuration = 0;
            m_effectDuration = time;
        }

        private void DestroySpeedBoost()
        {
            Destroy(this.gameObject);
        }

        public override void OnDestroy()
        {
            // Null when no board was made, or when attaching failed in AttachBoard.
            if (m_boardInstance != null)
            {
                m_boardInstance.characterAttachment.Dettach(m_character.armature);
                Destroy(m_boardInstance.gameObject);
            }
            Messenger.Broadcast(MultiplayerEvents.CharacterEvents.SpeedBoostEnd, m_character);
            base.OnDestroy();
        }

        public void AttachEffect(BusRushCharacter character)
        {

        }

        public void AttachBoard(BusRushCharacter character)
        {
            NetworkPlayerInfo npi = MultiplayerGameRules.current.characterToPlayerInfo[character];

            Board boardPrefab = MultiplayerGameRules.current.prefabList.GetBoard(npi.boardType);
            m_boardInstance = Instantiate(boardPrefab) as Board;
            bool attached = m_boardInstance.characterAttachment.Attach(character.armature);

            // A board that could not attach is removed and the field cleared, so OnDestroy does
            // not try to detach it.
            if (!attached)
            {
                Destroy(m_boardInstance.gameObject);
                m_boardInstance = null;
            }
            m_character = character;
        }

        public override MultiplayerPickup ActivatePickup(PickupHandler handler, string pickupId)
        {
            // Returns before any effect on a host that is not also a local player.
            if (UNetwork.current.isHost && !UNetwork.current.isHostLocal)
            {
                return null;
            }

            MultiplayerGameRules mgr = MultiplayerGameRules.current;
            BusRushCharacter character = mgr.idToCharacter[handler.clientId];
            NetworkPlayerInfo npi = mgr.characterToPlayerInfo[character];
            // The game rules apply the speed multiplier under the key "smBoost" plus the player
            // id, with the duration scaled by the player's position.
            mgr.ApplySpeedMultiplier(npi.id, "smBoost" + npi.id, m_startVelocityMultiplier, m_endVelocityMultiplier, m_effectDuration * m_effectDurationModifiers[(int)npi.playerPosition], true, "host", -1);

            SpeedBoost instance = character.GetComponentInChildren<SpeedBoost>();

            // A second boost on a character that already has one only restarts that instance's
            // timer with the new duration; no second board is made.
            if (instance != null)
            {
                instance.SetTime(m_effectDuration * m_effectDurationModifiers[(int)npi.playerPosition]);
            }
            else
            {
                instance = Instantiate(this);
                instance.sharedMessageId = pickupId;
                instance.ownerId = handler.clientId;
                instance.clientId = handler.clientId;
                instance.SetTime(m_effectDuration * m_effectDurationModifiers[(int)npi.playerPosition]);
                instance.AttachBoard(character);
                // Parenting to the character and resetting the transform keeps the boost object on
                // the character; the speed change itself lives in the game rules.
                instance.transform.parent = character.transform;
                instance.transform.ResetTransformation();
            }

            return instance;
        }
    }
}
