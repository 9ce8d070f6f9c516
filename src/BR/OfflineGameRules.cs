/*
 * Runs an offline run of the game: on game start it takes the current character from the set
 * manager, attaches the power-up handlers, and hands the character to the spawner. Power-up
 * durations grow with the upgrade stock in the inventory. Initialize subscribes to the Messenger
 * for collision, grounding, board, tutorial, balance and bonus events, and Stop removes them
 * again. Which collision handlers are used, tutorial or normal, depends on whether the last
 * completed tutorial phase has reached MovementTutorial. Crash handlers store a revive position
 * behind indestructible obstacles and broadcast Lose, which OnRevive later reads. A bonus pauses
 * the main spawner and swaps in its own spawner and speed curve until DisableBonus restores them.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;
using BR.Store;
using UI;

namespace BR
{
	/// <summary>
	/// Parent class for any no network game rules.
	/// This class controls the character instantiation, reset, and send all signals to restart, revive and game over.
	/// </summary>
	public class OfflineGameRules : GameRules
	{
		/// <summary>
		/// Returns the shared GameRules.current cast to this type, or null when there is none or it
		/// is another rules type.
		/// </summary>
		public static new OfflineGameRules current
		{
			get
			{
				return (GameRules.current != null && GameRules.current is OfflineGameRules) ? (OfflineGameRules)GameRules.current : null;
			}
		}

		/// <summary>
		/// Counts side hits inside the reset window; the second one loses. Tutorial start sets it
		/// to int.MinValue so increments cannot reach 2 until something sets it back to 0.
		/// </summary>
		protected int m_sideCrashCount;
		/// <summary>
		/// Vector3.zero means no revive point is stored, so OnRevive skips the teleport; a stored
		/// point exactly at the origin is treated the same way.
		/// </summary>
		protected Vector3 m_revivePosition = Vector3.zero;
		[SerializeField]
		private float m_sideCrashResetTime = 2.0f;
		private float m_timeUntilCrashReset;

		protected BusInventory m_inventory;

		[SerializeField]
		private float m_jetpackUpSpeed;
		[SerializeField]
		private float m_jetpackBaseTime;
		[SerializeField]
		private float m_jetpackTimePerLevel;
		[SerializeField]
		private float m_jetpackVelocityMultiplier;
		[SerializeField]
		private float m_jetpackHeight;
		public float jetpackHeight
		{
			get { return m_jetpackHeight; }
		}
		[SerializeField]
		private float m_magnetDuration;
		[SerializeField]
		private float m_magnetTimePerLevel;
		[SerializeField]
		private float m_magnetRadius;
		[SerializeField]
		private float m_coinMultiplierTime;
		[SerializeField]
		private float m_coinMultiplierTimePerLevel;
		[SerializeField]
		private float m_bootsDuration;
		[SerializeField]
		private float m_bootsTimePerLevel;
		[SerializeField]
		private float m_bootsJumpForce;

		/// <summary>
		/// Kept so ActiveBonus and DisableBonus can swap the speed curve on the live character.
		/// </summary>
		private DistanceSpeedMultiplier m_speedMultiplier;

		[SerializeField]
		private Spawner m_SpawnerPrefab;

		[SerializeField]
		private AnimationCurve m_characterSpeedCurve;

		[SerializeField]
		public PowerUpProbability m_powerUpChanceExtra;

		[SerializeField]
		private float m_accelerationPerUnit;

		public float accelerationPerUnit
		{
			get { return m_accelerationPerUnit; }
		}

		[SerializeField]
		private float m_springJumpForce;
		public float springJumpForce
		{
			get { return m_springJumpForce; }
			set { m_springJumpForce = value; }
		}

		[SerializeField]
		private float m_boardTime;
		public float boardTime
		{
			get { return m_boardTime; }
			set { m_boardTime = value; }
		}
		[SerializeField]
		private float m_SuperboardTime;
		public float SuperboardTime
		{
			get { return m_SuperboardTime; }
			set { m_SuperboardTime = value; }
		}
		[SerializeField]
		private float m_boardTimePerLevel;
		[SerializeField]
		private float m_SuperboardTimePerLevel;
		[SerializeField]
		private float m_boardDestroyRadius;
		public float boardDestroyRadius
		{
			get { return m_boardDestroyRadius; }
			set { m_boardDestroyRadius = value; }
		}
		[SerializeField]
		private float m_projectileTime;
		public float projectileTime
		{
			get { return m_projectileTime; }
			set { m_projectileTime = value; }
		}

		private BusRushCharacter m_character;
		public override BusRushCharacter character
		{
			get { return m_character; }
			set { m_character = value; }
		}

		private ABonusRules m_BonusRules;

		/// <summary>
		/// Method used to instantiate a new character.
		/// </summary>
		protected virtual void InitializeCharacter()
		{
			// Destroys the previous character so a restart does not leave two characters in the
			// scene.
			if (m_character)
			{
				Destroy(m_character.gameObject);
			}

			m_character = Singleton<SetManager>.Instance.GetCurrentCharacter();
			m_character.gameObject.AddComponent<InputListener>();
			m_character.gameObject.AddComponent<DistanceCounter>();
			m_character.gameObject.AddComponent<CoinHandler>().Initialize();

			m_speedMultiplier = m_character.gameObject.AddComponent<DistanceSpeedMultiplier>();
			m_speedMultiplier.Initialize(m_characterSpeedCurve);

			// Each upgraded duration is base + perLevel * stock. For example, with base 5, per
			// level 1 and stock 3 the jetpack lasts 8 seconds.
			m_character.gameObject.AddComponent<JetpackHandler>().Initialize(m_jetpackUpSpeed,
				m_jetpackBaseTime + m_jetpackTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.JetpackTime).stock,
				m_jetpackVelocityMultiplier, m_jetpackHeight
			);
			m_character.gameObject.AddComponent<BootsHandler>().Initialize(
				m_bootsDuration + m_bootsTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.BootsTime).stock,
				m_bootsJumpForce
			);
			m_character.gameObject.AddComponent<MagnetHandler>().Initialize(
				m_magnetDuration + m_magnetTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.MagnetTime).stock,
				m_magnetRadius
			);
			m_character.gameObject.AddComponent<CoinMultiplierHandler>().Initialize(
				m_coinMultiplierTime + m_coinMultiplierTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.MultiplierTime).stock
			);
			// The distance multiplier has no upgrade; it lasts the handler's own 10 seconds.
			m_character.gameObject.AddComponent<DistanceMultiplierHandler>().Initialize(10f);

			m_character.gameObject.AddComponent<SpringHandler>();
			// The boomerang handler receives the upgrade product itself and computes its own time
			// from it.
			m_character.gameObject.AddComponent<BoomerangHandler>().Initialize(BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.PunchTime), projectileTime);
			m_character.gameObject.AddComponent<SuperBoardHandler>().Initialize(
				m_SuperboardTime + m_SuperboardTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.SuperBoardTime).stock,
				m_boardDestroyRadius,
				m_prefabList
			);
			// Check because reset character is called every time the game restarts
			if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
			{
				// During the basic tutorial no common board is attached here; OnTutorialPhaseStart
				// attaches one when the Board phase begins.
				m_character.gameObject.AddComponent<CommonBoardHandler>().Initialize(
					m_boardTime + m_boardTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.BoardTime).stock,
					m_boardDestroyRadius,
					m_prefabList
				);
			}

			m_character.transform.position = Vector3.zero;

			// Runs after the components are added so the character starts the run with cleared
			// crash state and base jump speed.
			ResetCharacterState();

			// Listeners holding the old character reference rely on this broadcast to pick up the
			// new instance.
			Messenger.Broadcast(BusEvent.GameStateEvents.CharacterInstanceChanged, m_character);
		}

		/// <summary>
		/// Clears the character's runtime state, restores the jump speed to the inherited
		/// m_baseJumpSpeed, clears crash state and zeroes the side crash counter.
		/// </summary>
		protected void ResetCharacterState()
		{
			m_character.Reset();
			m_character.jumpSpeed = m_baseJumpSpeed;
			m_character.ResetCrashState();
			m_sideCrashCount = 0;
		}

		/// <summary>
		/// Set Callback for every game event.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			m_inventory = BusInventory.Instance;

			// A phase that compares at or beyond MovementTutorial selects the normal collision
			// handlers; an earlier phase selects the tutorial ones, which never broadcast Lose.
			if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
			{
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
			}
			else
			{
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial);
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial);
			}

			Messenger.AddListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
			Messenger.AddListener(BusEvent.PowerUpEvents.BoardOver, OnBoardOver);
			Messenger.AddListener<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, OnCharacterChanged);
			Messenger.AddListener<BoardType>(BusEvent.InventoryEvents.SelectedBoardChanged, OnBoardChanged);
			Messenger.AddListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseStarted, OnTutorialPhaseStart);
			Messenger.AddListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseCompleted, OnTutorialPhaseEnd);
			Messenger.AddListener (BusEvent.BalanceSectionEvents.BalanceStart, OnBalanceStart);
			Messenger.AddListener (BusEvent.BalanceSectionEvents.BalanceEnd, OnBalanceEnd);
			Messenger.AddListener (BusEvent.BonusEvents.ExitBonus, OnExitBonus);

			// Only the spawner is created here; the character is built later in OnGameStart, which
			// then assigns it to the spawner.
			InitializeSpawner(m_SpawnerPrefab);
		}

		public override void Stop()
		{
			base.Stop();
			// Remove observer
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial);
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial);

			Messenger.RemoveListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
			Messenger.RemoveListener(BusEvent.PowerUpEvents.BoardOver, OnBoardOver);

			Messenger.RemoveListener<CharacterType>(BusEvent.InventoryEvents.SelectedCharacterChanged, OnCharacterChanged);
			Messenger.RemoveListener<BoardType>(BusEvent.InventoryEvents.SelectedBoardChanged, OnBoardChanged);
			Messenger.RemoveListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseStarted, OnTutorialPhaseStart);
			Messenger.RemoveListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseCompleted, OnTutorialPhaseEnd);
			Messenger.RemoveListener (BusEvent.BalanceSectionEvents.BalanceStart, OnBalanceStart);
			Messenger.RemoveListener (BusEvent.BalanceSectionEvents.BalanceEnd, OnBalanceEnd);
			Messenger.RemoveListener (BusEvent.BonusEvents.ExitBonus, OnExitBonus);
		}

		/// <summary>
		/// Re-enables a single event id for this rules object, picking the tutorial or normal
		/// collision variant with the same phase check as Initialize. Ids other than the three
		/// handled here only reach the base class.
		/// </summary>
		public override void AddListener(ID id)
		{
			base.AddListener(id);

			if (id == BusEvent.CollisionEvents.Front)
			{
				if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
				{
					Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
				}
				else
				{
					Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial);
				}
			}
			else if (id == BusEvent.CollisionEvents.Side)
			{
				if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
				{
					Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
				}
				else
				{
					Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial);
				}
			}
			else if (id == BusEvent.CharacterEvents.Grounded)
			{
				Messenger.AddListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
			}
		}

		/// <summary>
		/// Mirror of AddListener. It removes the variant chosen by the current phase check, so the
		/// phase should not change between a matching add and remove.
		/// </summary>
		public override void RemoveListener(ID id)
		{
			base.RemoveListener(id);

			if (id == BusEvent.CollisionEvents.Front)
			{
				if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
				{
					Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
				}
				else
				{
					Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial);
				}
			}
			else if (id == BusEvent.CollisionEvents.Side)
			{
				if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
				{
					Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
				}
				else
				{
					Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial);
				}
			}
			else if (id == BusEvent.CharacterEvents.Grounded)
			{
				Messenger.RemoveListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
			}
		}

		/// <summary>
		/// Initializes the map spawner.
		/// </summary>
		/// <param name="spawner">Spawner.</param>
		public virtual void InitializeSpawner(Spawner spawner)
		{
			// Replaces any earlier spawner so only one is driven by these rules.
			if (spawnerInstance != null)
			{
				Destroy(spawnerInstance.gameObject);
			}

			spawnerInstance = Instantiate(spawner);
			spawnerInstance.transform.parent = this.transform;
			// The character passed here is null before the first OnGameStart; OnGameStart fills in
			// checkTransform and characterController afterwards.
			spawnerInstance.Initialize(m_prefabList, character);
		}

		protected virtual void Update()
		{
			// Counts down only while a side hit is recent. When it crosses zero the counter
			// resets, so a second side hit after the window only bounces.
			if (m_timeUntilCrashReset > 0)
			{
				m_timeUntilCrashReset -= Time.deltaTime;
				if (m_timeUntilCrashReset <= 0)
				{
					m_sideCrashCount = 0;
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribes every Messenger callback so events after destruction do not reach this
			// object.
			Stop();
		}

		/// <summary>
		/// What happens when the game starts properly.
		/// </summary>
		public override void OnGameStart()
		{
			base.OnGameStart();
			// The character must exist before the spawner is pointed at its transform and
			// controller.
			InitializeCharacter();
			spawnerInstance.checkTransform = m_character.transform;
			spawnerInstance.characterController = m_character;
		}

		/// <summary>
		/// What happens when the game state is ingame, just start the movement.
		/// </summary>
		public override void OnIngame()
		{
			base.OnIngame();
			// A dead character is not restarted; movement resumes only through OnRevive.
			if (!m_character.isDead)
			{
				m_character.StartMovement();
			}
		}

		/// <summary>
		/// What happens when the game is resumed (ingame restarted).
		/// </summary>
		public override void OnGameResumed()
		{
			base.OnGameResumed();
			// InGame is broadcast only for a live character, so resuming after a crash keeps the
			// run in its lost state.
			if (!m_character.isDead)
			{
				Messenger.Broadcast(BusEvent.GameStateEvents.InGame);
			}
		}

		/// <summary>
		/// What happens when the player loses.
		/// </summary>
		public override void OnLose()
		{
			// Collisions are switched off so further hits after losing cannot trigger more crashes
			// or Lose broadcasts.
			base.OnLose();
			m_character.isDead = true;
			m_character.motor.SetCollisionsEnabled(false);
			m_character.StopMovement();
		}

		/// <summary>
		/// What happens when the player selected abort game from pause menu.
		/// </summary>
		public override void OnGameAborted()
		{
			base.OnGameAborted();
			// Destroys the bonus rules object so an aborted bonus does not outlive the run.
			if (IsBonus)
			{
				Destroy (m_BonusRules.gameObject);
			}

			// Add collected coins without multiplier
			BusInventory.Instance.AddCurrencyStock(CurrencyType.virtualCoin, m_coinValue);

			// Restores normal time flow, since the abort comes from the pause menu.
			Time.timeScale = 1;
			m_character.StopMovement();
			m_character.isDead = true;

			// Unsubscribes all callbacks so the aborted run receives no further events.
			Stop();
		}

		/// <summary>
		/// What happens when the player crashes.
		/// </summary>
		public override void OnGameOver()
		{
			// Same shutdown as OnLose: the character is dead, no longer collides, and stops.
			base.OnGameOver();
			m_character.isDead = true;
			m_character.motor.SetCollisionsEnabled(false);
			m_character.StopMovement();
		}

		/// <summary>
		/// Restart the game.
		/// </summary>
		public override void OnReset()
		{
			base.OnReset();
			// Replays the intro animation on the existing character instance rather than building
			// a new one.
			m_character.BeginIntroAnimation();
		}

		/// <summary>
		/// What happens when the player revives
		/// </summary>
		public override void OnRevive(ReviveType reviveType)
		{
			base.OnRevive(reviveType);

			// First send character to last position after crash
			if (m_revivePosition != Vector3.zero)
			{
				m_character.transform.position = m_revivePosition;
				m_character.currentDistance = PathController.Instance.GetDistance(m_revivePosition);
			}

			// Send him back until he reach a position free of obstacle
			bool loop = false;
			int counter = 0;
			// Runs at most 101 passes. Each pass calls DeleteObstacles with 50 and casts a 35-unit
			// ray forward; a hit on an indestructible obstacle moves the character to that
			// obstacle's respawn point and the loop tries again. The loop ends on the first pass
			// that finds none.
			while (!loop && counter <= 100)
			{
				// Uses the shared current rules' spawner, which is this object's spawner while
				// these rules are current.
				GameRules.current.spawnerInstance.DeleteObstacles(50f);

				var rayShot = Physics.RaycastAll(m_character.transform.position, m_character.transform.TransformDirection(Vector3.forward), 35f);

				bool foundSomething = false;
				for (int i = 0; i < rayShot.Length; i++)
				{
					// RaycastAll does not return hits sorted by distance, so the first
					// indestructible obstacle in array order decides the new position.
					var veri = rayShot[i].collider.GetComponentInParent<ObstacleController>();
					if (veri != null && veri.indestructible)
					{
						foundSomething = true;
						m_revivePosition = veri.GetRespawnPosition(m_character.transform.position);
						m_character.transform.position = m_revivePosition;
						// Distance along the path is recomputed so distance-based systems match
						// the moved position.
						m_character.currentDistance = PathController.Instance.GetDistance(m_revivePosition);
						break;
					}
				}

				// Check if everything is OK
				if (!foundSomething)
				{
					loop = true;
				}
				counter++;
			}

			// Snaps to a lane only after the final position is settled.
			m_character.MoveToNearestLane();
			// Clears the stored point so a later revive without a new crash point does not reuse
			// it.
			m_revivePosition = Vector3.zero;

			SmokeCurtain.Instance.Play(m_character.transform.position);
			m_character.isDead = false;
			m_character.motor.SetCollisionsEnabled(true);
			m_character.ResetCrashState();
			// The side crash counter restarts so the first side hit after reviving only bounces.
			m_sideCrashCount = 0;

			Messenger.Broadcast(BusEvent.GameStateEvents.InGame);
		}

		#region Inventory

		/// <summary>
		/// What happens when equiping another character.
		/// </summary>
		/// <param name="selectedCharType">Selected char type.</param>
		protected virtual void OnCharacterChanged(CharacterType selectedCharType)
		{
			// The old character is kept alive until its animation state has been copied to the new
			// one.
			BusRushCharacter old = m_character;

			m_character = Instantiate(m_prefabList.GetCharacter(selectedCharType));
			ResetCharacterPosition();
			ResetCharacterState();

			// The callback runs two frames later. It destroys the old character, attaches handlers
			// with the base durations (no upgrade terms) and a BoardHandler, then announces the
			// new instance.
			StartCoroutine(CopyCharacterAnimationState(old, m_character, (BusRushCharacter c1, BusRushCharacter c2) =>
			   {
				   Destroy(old.gameObject);
				   c2.gameObject.AddComponent<JetpackHandler>().Initialize(m_jetpackUpSpeed, m_jetpackBaseTime, m_jetpackVelocityMultiplier, m_jetpackHeight);
				   c2.gameObject.AddComponent<BootsHandler>().Initialize(m_bootsDuration, m_bootsJumpForce);
				   c2.gameObject.AddComponent<MagnetHandler>().Initialize(m_magnetDuration, m_magnetRadius);
				   c2.gameObject.AddComponent<BoardHandler>().Initialize(m_boardTime, m_boardDestroyRadius, m_prefabList);
				   c2.gameObject.AddComponent<SpringHandler>();
				   c2.gameObject.AddComponent<CoinHandler>().Initialize();
				   c2.gameObject.AddComponent<DistanceCounter>();

				   Messenger.Broadcast(BusEvent.GameStateEvents.CharacterInstanceChanged, m_character);
			   }));
		}

		/// <summary>
		/// What happens when changing another board.
		/// </summary>
		/// <param name="selectedBoardType">Selected board type.</param>
		protected virtual void OnBoardChanged(BoardType selectedBoardType)
		{
		}

		/// <summary>
		/// Method triggered when the player uses a board.
		/// Change collision callbacks.		 
		/// </summary>
		public override void OnBoardEquipped()
		{
			// While a board is active, every collision and grounding callback is removed so hits
			// and killing floors cannot end the run; OnBoardOver re-adds them.
			base.OnBoardEquipped();
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial);
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial);
			Messenger.RemoveListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
		}

		/// <summary>
		/// Method called when the player stop using the board.
		/// Change callbacks.		 
		/// </summary>
		protected virtual void OnBoardOver()
		{
			// Re-adds the collision pair chosen by the tutorial phase at the moment the board
			// ends, plus grounding.
			if (Configuration.lastCompletedBasicTutorialPhase.CompareTo(TutorialPhase.MovementTutorial) >= 0)
			{
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollision);
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
			}
			else
			{
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial);
				Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial);
			}

			Messenger.AddListener<GameObject>(BusEvent.CharacterEvents.Grounded, OnCharacterGrounded);
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Base front tutorial event.
		/// </summary>
		/// <param name="col">Col.</param>
		protected virtual void OnCharacterFrontCollisionTutorial(Collision col)
		{
		}

		/// <summary>
		/// What happens when hits an obstacle front.
		/// </summary>
		/// <param name="col">Col.</param>
		protected virtual void OnCharacterFrontCollision(Collision col)
		{
			// Colliders without an ObstacleController in their parents are ignored: no crash and
			// no Lose.
			var obstacle = col.collider.GetComponentInParent<ObstacleController>();
			var bus = obstacle ? obstacle.GetComponentInParent<BusController> () : null;
			if (obstacle)
			{
				// Indestructible obstacles cannot be cleared on revive, so the respawn point they
				// give is stored for OnRevive.
				if (obstacle.indestructible)
				{
					// Store last revive position
					m_revivePosition = obstacle.GetRespawnPosition(m_character.transform.position);
				}
				// Eat crashes with -5.5 and FrontCollision with -1.5. Any other collision type
				// plays the plant animation without a crash, yet Lose is still broadcast below.
				if (obstacle.GetComponentInParent<CarnivorousPlantController>() != null)
				{
					var plant = obstacle.GetComponentInParent<CarnivorousPlantController>();
					var collision = plant.GetCollisionType(m_character.transform.position);
					switch (collision)
					{
						case CarnivorousPlantController.CollisionTypes.Eat:
							m_character.Crash(-5.5f);
							break;
						case CarnivorousPlantController.CollisionTypes.FrontCollision:
							m_character.Crash(-1.5f);
							break;
					}
					plant.PlayAnimation(collision);
				}
				else if (obstacle.GetComponentInParent<CocoController>() != null)
				{
					m_character.Crash(-4.5f);
					// The character is moved onto the coconut object before its eat animation
					// plays.
					m_character.transform.position = obstacle.GetComponentInParent<CocoController>().transform.position;
					obstacle.GetComponentInParent<CocoController>().PlayEatAnimation();
				}
				else
				{
					// A bus whose speed is not approximately zero and whose name contains "Bus" or
					// "Subway" in any case gives a -1.5 crash.
					if (bus != null && ! Mathf.Approximately (bus.speed, 0f)
						&& (bus.name.Contains("Bus", StringComparison.OrdinalIgnoreCase) 
							|| bus.name.Contains ("Subway", StringComparison.OrdinalIgnoreCase)))
					{
						m_character.Crash (-1.5f);
					}
					else
					{
						// The default strength is -0.5. The collider's bounds max and extents are
						// transformed as points into character space. If the transformed extents
						// have a positive y and the rounded top is below the motor height, the
						// strength becomes -2.5; for example, a top of 1.3 rounds to 1, under a
						// height of 2.
						var crashStrength = -0.5f;
						var max = m_character.transform.InverseTransformPoint (col.collider.bounds.max);
						var extents = m_character.transform.InverseTransformPoint (col.collider.bounds.extents);
						if (Mathf.Sign (extents.y) == 1f && extents.y != 0f && Mathf.Round (max.y) < m_character.motor.height)
						{
							crashStrength = -2.5f;
						}
						m_character.Crash (crashStrength);
					}
				}

				// Every obstacle front hit loses the run, whichever crash branch ran.
				Messenger.Broadcast(BusEvent.GameStateEvents.Lose);
			}
		}

		/// <summary>
		/// Tutorial Side collision event.
		/// </summary>
		/// <param name="col">Col.</param>
		protected virtual void OnCharacterSideCollisionTutorial(Collision col)
		{
			// Tutorial side hits only bounce the character back to its last lane and never lose.
			m_character.Crash(0, Mathf.Sign(col.relativeVelocity.x));
			m_character.MoveToLastLane();
		}

		/// <summary>
		/// What hapens when hits an obstacle in the side.
		/// </summary>
		/// <param name="col">Col.</param>
		protected virtual void OnCharacterSideCollision(Collision col)
		{
			var obstacle = col.collider.GetComponentInParent<ObstacleController>();
			if (obstacle)
			{
				// With a 2-second window: a hit at t=0 gives count 1 and bounces, and a hit at
				// t=1.5 gives count 2 and loses. If the second hit comes at t=2.5, Update has
				// reset the count at t=2, so it only bounces.
				m_timeUntilCrashReset = m_sideCrashResetTime;
				m_sideCrashCount++;
				if (m_sideCrashCount < 2)
				{
					m_character.Crash(0, Mathf.Sign(col.relativeVelocity.x));
					m_character.MoveToLastLane();
				}
				else
				{
					if (obstacle.indestructible)
					{
						m_revivePosition = obstacle.GetRespawnPosition(m_character.transform.position);
					}
					// The losing side crash uses twice the sideways strength of a bounce.
					m_character.Crash(0, 2 * Mathf.Sign(col.relativeVelocity.x));
					Messenger.Broadcast(BusEvent.GameStateEvents.Lose);
				}
			}
			else
			{
				// Side hits on non-obstacles bounce without counting toward a loss.
				m_character.Crash(0, Mathf.Sign(col.relativeVelocity.x));
				m_character.MoveToLastLane();
			}
		}	

		/// <summary>
		/// What happens when the player is grounded.
		/// Check if floor is death dealer like hole or puddle.
		/// </summary>
		/// <param name="floor">Floor.</param>
		public virtual void OnCharacterGrounded(GameObject floor)
		{
            // Grounding events after death are ignored so a fall onto a killing floor cannot
            // broadcast Lose twice.
            if (m_character.isDead)
            {
                return;
            }
			var floorObject = floor.GetComponentInParent<ObstacleController>();
			if (floorObject != null && floorObject.killOnWalkOver)
			{
				if (floorObject.indestructible)
				{
					m_revivePosition = floorObject.GetRespawnPosition(m_character.transform.position);
				}
				// The crash goes through the armature with its own parameters instead of the
				// character's Crash.
				m_character.armature.Crash( 0, -3.5f);

				Messenger.Broadcast(BusEvent.GameStateEvents.Lose);
			}
		}

		#endregion

		#region Tutorial

		public virtual void OnTutorialPhaseStart(TutorialPhase phase)
		{
			// int.MinValue stops side hits from reaching the losing count of 2 during tutorial
			// phases. Update sets it back to 0 when a side-hit countdown expires, and so do
			// ResetCharacterState, OnRevive and the end of MovementTutorial.
			m_sideCrashCount = int.MinValue;
			// The board phase needs a common board; one is added only when missing because
			// InitializeCharacter skips it before the movement tutorial is complete.
			if (phase == TutorialPhase.Board && m_character.gameObject.GetComponent<CommonBoardHandler>() == null)
			{
				m_character.gameObject.AddComponent<CommonBoardHandler>()
					.Initialize(m_boardTime, m_boardDestroyRadius, m_prefabList);
			}
		}

		public virtual void OnTutorialPhaseEnd(TutorialPhase phase)
		{
			// After the movement tutorial, the tutorial collision handlers are swapped for the
			// normal ones in place and side hits start counting from 0.
			if (phase == TutorialPhase.MovementTutorial)
			{
				// Replace tutorial callbacks
				Messenger.ReplaceListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollisionTutorial, OnCharacterSideCollision);
				Messenger.ReplaceListener<Collision>(BusEvent.CollisionEvents.Front, OnCharacterFrontCollisionTutorial, OnCharacterFrontCollision);
				m_sideCrashCount = 0;
			}
		}

		#endregion

		#region PowerUps

		/// <summary>
		/// Gets the power up chance increment.
		/// </summary>
		/// <returns>The power up chance increment.</returns>
		public virtual PowerUpProbability GetPowerUpChanceExtra()
		{
			return m_powerUpChanceExtra;
		}

		#endregion

		#region Aux Methods

		/// <summary>
		/// The way we implemented the animators does not allow us to instantiate the character in the moment, so
		/// we must wait at least until the animation update method. We wait 2 frames, so the animation is transfered
		/// to the new character. Just after we call the callback.
		/// </summary>
		/// <returns>The copy animation.</returns>
		/// <param name="source">Source.</param>
		/// <param name="destination">Destination.</param>
		protected IEnumerator CopyCharacterAnimationState(BusRushCharacter source, BusRushCharacter destination, Action<BusRushCharacter, BusRushCharacter> callback)
		{
			// Waits two frames so the new character's animator has updated before its state is
			// copied.
			yield return null;
			yield return null;
			destination.armature.CopyFromAnimationState(source.armature);
			// The callback is optional; with null only the animation state is copied.
			if (callback != null)
			{
				callback.Invoke(source, destination);
			}
		}

		/// <summary>
		/// Stops the character at the origin and clears its state without rebuilding it.
		/// </summary>
		public virtual void ResetRules()
		{
			ResetCharacterPosition();
			ResetCharacterState();
		}

		protected virtual void ResetCharacterPosition()
		{
			m_character.StopMovement();
			m_character.transform.position = Vector3.zero;
		}

		/// <summary>
		/// Waits two frames before the intro animation, matching the delay used for animation
		/// copying.
		/// </summary>
		protected virtual IEnumerator BeginIntroAnimationDelayed()
		{
			yield return null;
			yield return null;
			m_character.BeginIntroAnimation();
		}

		#endregion

		#region Balance

		/// <summary>
		/// Used as a SpeedGetter delegate that scales the speed through the ref argument; for
		/// example, 20 becomes 15.
		/// </summary>
		public virtual void GetBalanceSpeedMultiplier(ref float speed)
		{
			speed = speed * 0.75f;
		}

		protected virtual void OnBalanceStart()
		{
			// During a balance section side hits are ignored entirely, and the speed is cut by the
			// multiplier above.
			m_character.SpeedGetter += GetBalanceSpeedMultiplier;
			Messenger.RemoveListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
		}

		protected virtual void OnBalanceEnd()
		{
			m_character.SpeedGetter -= GetBalanceSpeedMultiplier;
			// Re-adds the normal side handler, whatever the tutorial phase.
			Messenger.AddListener<Collision>(BusEvent.CollisionEvents.Side, OnCharacterSideCollision);
		}

		#endregion

		#region Bonus

		protected virtual void OnExitBonus()
		{
			// Attaches a fresh common board with the upgraded duration whenever a bonus is exited.
			m_character.gameObject.AddComponent<CommonBoardHandler>().Initialize(
				m_boardTime + m_boardTimePerLevel * BusInventory.Instance.GetUpgradeProduct(PowerUpUpgradeType.BoardTime).stock,
				m_boardDestroyRadius,
				m_prefabList
			);
		}

		public ABonusRules bonusRules
		{
			get { return m_BonusRules; }
			protected set { m_BonusRules = value; }
		}

		public bool IsBonus
		{
			// True exactly while a bonus rules object is held.
			get { return bonusRules != null; }
		}

		public virtual void ActiveBonus(ABonusSetting bonusSetting)
		{
			// The gradient gets two callbacks. One starts the bonus. The other deletes
			// obstacle-layer children of the paused main spawner's last street, prepares the bonus
			// entry and places the character.
			GUIGradient.ShowGradient (1, 0.5f, 1, false, false,
				() => { 
					bonusRules.OnStartBonus();
				}, 
				() => {					        
					var streetPartTransform = m_LastSpawnerInstance.lastStreet.transform;
					var obstacleLayer = LayerMask.NameToLayer("Obstacle");
					var objectList = new List<GameObject>();
					for (int i = 0; i < streetPartTransform.childCount; i++)
					{
						var obj = streetPartTransform.GetChild(i);
						if (obj.gameObject.layer == obstacleLayer)
						{
							objectList.Add(obj.gameObject);
						}
					}
					// The obstacles are collected into a list first and then destroyed, so the
					// child list is not walked while it is being changed.
					for (int index = objectList.Count - 1; index >= 0; index--)
					{
						GameObject.Destroy(objectList[index]);
					}
					bonusRules.OnPrepareEnter();
					PositionCharacterLastStreet();
				});

			// The main spawner is kept and paused rather than destroyed, so DisableBonus can
			// resume it.
			m_LastSpawnerInstance = spawnerInstance;
			m_LastSpawnerInstance.Pause();
			m_BonusRules = Instantiate (bonusSetting.bonusRules);
			spawnerInstance = Instantiate (bonusSetting.spawner);
			spawnerInstance.transform.parent = this.transform;
			// The bonus spawner is parented and initialized like the main one in
			// InitializeSpawner.
			spawnerInstance.Initialize(m_prefabList, character);
			bonusRules.Initialize (this, bonusSetting);

			// Shifts every key's time by PathController's maxLength minus the bonus spawner's last
			// street length. For example, key time 0 with maxLength 500 and street length 40
			// becomes 460.
			AnimationCurve curve = new AnimationCurve ();
			for (int index = 0; index < bonusSetting.m_speedCurve.keys.Length; index++)
			{
				Keyframe key = new Keyframe(
					bonusSetting.m_speedCurve.keys[index].time + PathController.Instance.maxLength - spawnerInstance.lastStreet.streetLength, 
					bonusSetting.m_speedCurve.keys[index].value, 
					bonusSetting.m_speedCurve.keys[index].inTangent, 
					bonusSetting.m_speedCurve.keys[index].outTangent);
				
				curve.AddKey (key);
			}
			// The character now follows the bonus speed curve until DisableBonus restores
			// m_characterSpeedCurve.
			m_speedMultiplier.Initialize (curve);
		}

		/// <summary>
		/// Destroys the bonus spawner, restores the normal speed curve and resumes the paused main
		/// spawner. The gradient callbacks reposition the character, clear obstacles with 60, end
		/// the bonus, destroy its rules object, null the field and run the optional callback.
		/// </summary>
		public virtual ABonusRules DisableBonus(Action callback = null)
		{
			GUIGradient.ShowGradient (2, 0.5f, 1, false, false, 
				() => { 					
					bonusRules.OnExitBonus ();
					Destroy (bonusRules.gameObject);
					bonusRules = null;
					if(callback != null)
					{
						callback();
					}
				}, 
				() => {
					PositionCharacterLastStreet();
					bonusRules.OnPrepareExit();
					m_LastSpawnerInstance.DeleteObstacles(60);
				});

			if (spawnerInstance != null)
			{
				Destroy(spawnerInstance.gameObject);
			}

			m_speedMultiplier.Initialize (m_characterSpeedCurve);
			spawnerInstance = m_LastSpawnerInstance;
			spawnerInstance.Continue ();

			// Returns whatever bonusRules holds at the moment this line runs.
			var currentBonus = bonusRules;

			return currentBonus;
		}

		/// <summary>
		/// Stops the character, places it 2 units forward and 2 units up from the current spawner's
		/// last street, and sets lane 0. It sets the path distance from that street plus 2, then
		/// makes the character alive and colliding again.
		/// </summary>
		private void PositionCharacterLastStreet()
		{
			m_character.motor.SetVelocity(Vector3.zero);
			m_character.transform.position = spawnerInstance.lastStreet.transform.position + spawnerInstance.lastStreet.transform.forward * 2f + Vector3.up * 2f;
			m_character.motor.targetLane = 0;
			m_character.currentDistance = PathController.Instance.GetDistance(spawnerInstance.lastStreet.transform.localPosition) + 2f;
			m_character.isDead = false;
			m_character.ResetCrashState();
			m_character.motor.SetCollisionsEnabled(true);
		}

		/// <summary>
		/// Holds the main spawner while a bonus spawner is active, so DisableBonus can resume it.
		/// </summary>
		private Spawner m_LastSpawnerInstance;

		#endregion
	}
}
