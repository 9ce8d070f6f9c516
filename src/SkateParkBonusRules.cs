/*
 * Runs the skate park bonus: it swaps the character's animator, sounds and music, attaches a
 * skateboard with spark and trail effects, and replaces the game rules' collision and grounded
 * handlers with its own through the Messenger. Initialize caches the replacement assets and
 * subscribes. OnPrepareEnter applies the customization, plays the timeline and starts coroutines
 * that wait for it before movement begins, and OnPrepareExit undoes these steps. Every front
 * collision, and any side collision with an obstacle, ends the bonus through OnLose, while landing
 * on "Fistable" floors toggles the grind state. Until the saved phase reaches Completed, a
 * tutorial slows time to a stop and allows one input per phase.
 */
using UnityEngine;
using static BusEvent;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.Playables;
using BR.UI;

public class SkateParkBonusRules : ABonusRules
{

	Vector3 m_revivePosition = Vector3.zero;
	GameRules m_GameRules;
	int m_sideCrashCount = 0;
	BusRushCharacter m_character;
	Board skate;

	/// <summary>
	/// Holds the running FallingCoroutine so that a later lane change or jump in the air can stop
	/// it before starting another.
	/// </summary>
	private IEnumerator m_fallingCoroutine;

	/// <summary>
	/// Spark effect parented to the board's root bone in AttachSkate and shown only while grounded
	/// on a Fistable floor.
	/// </summary>
	private GameObject m_fistParticles;
	/// <summary>
	/// Trail effect parented to the board and switched through InRamp.
	/// </summary>
	private GameObject m_trailRamp;
	private PowerupGrabEffect m_grabEffect;
	private SkyboxLightingController m_SkyboxLightingController;
	private float m_gameOverTime = 0f;
	private bool m_isFisting = false;
	private PlayableDirector m_PlayableDirector;

	private GUIInGameOffline m_GUIIngameOffline;
	/// <summary>
	/// Durations in unscaled seconds that StopTimeScale uses to ramp Time.timeScale; lane-change
	/// phases use the shortest, the other phases and the Tutorial* handlers the middle one.
	/// </summary>
	private float m_TimeChangeScaleShoot = 0.2f;
	private float m_TimeChangeScaleMid = 0.4f;
	private float m_TimeChangeScaleBig = 0.6f;

	#region Tutorial
	/// <summary>
	/// Guards OnAddListener and OnRemoveListener so that subscriptions are made and undone once,
	/// whichever of OnPrepareExit or OnDestroy runs first.
	/// </summary>
	private bool m_IsListenerAdded = false;
	/// <summary>
	/// Last tutorial phase this instance entered; OnTutorialPhaseStart ignores a repeat of it, and
	/// the Tutorial* handlers report it as completed.
	/// </summary>
	private SkateParkTutorialPhase m_TutorialPhase = SkateParkTutorialPhase.Step0;
	#endregion Tutorial

	#region Audio
	/// <summary>
	/// Captured in AttackCustomatization so that DeattachCustomatization can restore them; the two
	/// sound databases are copies made with Instantiate.
	/// </summary>
	private RuntimeAnimatorController m_LastRuntimeAnimatorController;
	private Bus.DAO.SoundDataBase m_PlayerSoundDataBase;
	private Bus.DAO.SoundDataBase m_SkateParkMusicDataBase;

	/// <summary>
	/// Replacement assets read from SkateParkBonusSetting in Initialize and applied in
	/// AttackCustomatization.
	/// </summary>
	private RuntimeAnimatorController m_NewSkateParkRuntimeAnimatorController;
	private Bus.DAO.SoundDataBase m_NewPlayerSoundDataBase;
	private Bus.DAO.SoundDataBase m_NewMusicDataBase;
	#endregion

	/// <summary>
	/// True while grounded on a Fistable floor, as set by OnCharacterGrounded.
	/// </summary>
	public bool Fisting
	{
		get
		{
			return m_isFisting;
		}
	}

	/// <summary>
	/// Write-only switch for the ramp trail; it does nothing before AttachSkate creates the trail
	/// or after an attach fails.
	/// </summary>
	public bool InRamp
	{
		set
		{
			if (m_trailRamp != null)
				m_trailRamp.SetActive (value);
		}
	}

	/// <summary>
	/// Finds the scene's PlayableDirector on first use and caches it; the lookup runs again once
	/// Unity reports the cached object as destroyed.
	/// </summary>
	protected PlayableDirector playableDirector
	{
		get
		{
			if (m_PlayableDirector == null)
			{
				m_PlayableDirector = FindObjectOfType<PlayableDirector>();
			}
			return m_PlayableDirector;
		}
	}

	/// <summary>
	/// Widens the lane limits to -1..1 and strips the boots, magnet, multiplier and boards the
	/// character had before calling base, subscribing and announcing EnterBonus. bonusSetting must
	/// be a SkateParkBonusSetting, or the cast below throws.
	/// </summary>
	override public void Initialize(GameRules gameRules,ABonusSetting bonusSetting)
	{
		m_GameRules = gameRules;
		m_character = m_GameRules.character;
		m_character.motor.minLaneRestraint = -1;
		m_character.motor.maxLaneRestraint = 1;

		m_character.GetComponentInChildren<BootsHandler>().UnequipBoots();
		m_character.GetComponentInChildren<MagnetHandler>().StopMagnet();

		m_character.GetComponentInChildren<CoinMultiplierHandler>().StopMultiplier();//Matando bug do multiplicador

		BR.CommonBoardHandler commonBoardHandler = m_character.GetComponentInChildren<BR.CommonBoardHandler>(); 
		if (commonBoardHandler != null)
		{
			commonBoardHandler.UnequipBoard();
			// The common board handler is destroyed as well as unequipped, while the super board
			// handler below is only unequipped.
			Destroy(commonBoardHandler);
		}
			

		BR.SuperBoardHandler superBoardHandler = m_character.GetComponentInChildren<BR.SuperBoardHandler> ();
		if (superBoardHandler != null)
			superBoardHandler.UnequipBoard ();

		SkateParkBonusSetting skateParkSetting = (SkateParkBonusSetting)bonusSetting;

		m_NewSkateParkRuntimeAnimatorController = skateParkSetting.playerAnimator;
		m_NewPlayerSoundDataBase = skateParkSetting.playerSoundDataBase;
		m_NewMusicDataBase = skateParkSetting.musicDataBase;

		base.Initialize (gameRules,bonusSetting);

		OnAddListener();

		Messenger.Broadcast((uint)BonusEvents.EnterBonus);

		// Input stays blocked until WaitStopDirectorTutorial or a tutorial phase enables it again.
		ReadControls.InputCheck = ReadControls.InputFlag.None;

		// CompareTo orders the phases by enum value, so any saved phase before Completed inserts
		// UI element 45.
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo (SkateParkTutorialPhase.Completed) < 0)
			UI.GUIManager.instance.InsertIntoUI(45);

		AnalyticsEventSender.Instance.LogEvent("bonus_initialized");
	}

	void OnAddListener()
	{
		if (m_IsListenerAdded)
			return;
		else
			m_IsListenerAdded = true;

		// The game rules' own handlers for these three events are removed so that only this class
		// reacts to collisions and landing during the bonus; OnRemoveListener adds them back.
		m_GameRules.RemoveListener(CollisionEvents.Front);
		m_GameRules.RemoveListener(CollisionEvents.Side);
		m_GameRules.RemoveListener(CharacterEvents.Grounded);
		Messenger.AddListener<Collision>((uint)CollisionEvents.Front,OnCharacterFrontCollision);
		Messenger.AddListener<Collision>((uint)CollisionEvents.Side, OnCharacterSideCollision);
		Messenger.AddListener<GameObject>((uint)CharacterEvents.Grounded, OnCharacterGrounded);
		Messenger.AddListener((uint)CharacterEvents.MovedLeft, OnMovedLeft);
		Messenger.AddListener((uint)CharacterEvents.MovedRight, OnMovedRight);
		Messenger.AddListener((uint)CharacterEvents.Crouched, OnCharacterCrouched);
		Messenger.AddListener((uint)CharacterEvents.Jumped, OnCharacterJumped);

		Messenger.AddListener<SkateParkTutorialPhase>((uint)TutorialEvents.SkateParkPhaseStarted, OnTutorialPhaseStart);
	}
	void OnRemoveListener()
	{
		if (!m_IsListenerAdded)
			return;
		else
			m_IsListenerAdded = false;

		// Restores the game rules' handlers before dropping this class's, mirroring OnAddListener.
		m_GameRules.AddListener(CollisionEvents.Front);
		m_GameRules.AddListener(CollisionEvents.Side);
		m_GameRules.AddListener(CharacterEvents.Grounded);
		Messenger.RemoveListener<Collision>((uint)CollisionEvents.Front, OnCharacterFrontCollision);
		Messenger.RemoveListener<Collision>((uint)CollisionEvents.Side, OnCharacterSideCollision);
		Messenger.RemoveListener<GameObject>((uint)CharacterEvents.Grounded, OnCharacterGrounded);
		Messenger.RemoveListener((uint)CharacterEvents.MovedLeft, OnMovedLeft);
		Messenger.RemoveListener((uint)CharacterEvents.MovedRight, OnMovedRight);
		Messenger.RemoveListener((uint)CharacterEvents.Crouched, OnCharacterCrouched);
		Messenger.RemoveListener((uint)CharacterEvents.Jumped, OnCharacterJumped);
	
		Messenger.RemoveListener<SkateParkTutorialPhase>((uint)TutorialEvents.SkateParkPhaseStarted, OnTutorialPhaseStart);
	}

	/// <summary>
	/// On a successful attach it also spawns the spark and trail effects, zeroes their local
	/// transforms under their parents and leaves them hidden.
	/// </summary>
	void AttachSkate()
	{
		Board _skate = m_GameRules.prefabList.GetBoard(BoardType.SkateBoard);
		skate = Instantiate(_skate);

		// If the board cannot attach it is destroyed and skate is null, so the particles below are
		// not set up.
		if(!skate.characterAttachment.Attach(m_character.armature))
		{
			Destroy(skate.gameObject);
			skate = null;
			return;
		}

		m_fistParticles = Instantiate(Resources.Load("ParticlesSystem/SkateBoardChispas")) as GameObject;

		m_trailRamp = Instantiate(Resources.Load("ParticlesSystem/TrailSkateBoard")) as GameObject;

		// The sparks follow the armature's root bone as given by the board's attachment, while the
		// trail follows the board itself.
		var bone = skate.characterAttachment.boneRootProvider.GetRootBone(m_character.armature);

		m_fistParticles.transform.parent = bone;
		m_fistParticles.transform.localPosition = Vector3.zero;
		m_fistParticles.transform.localRotation = Quaternion.identity;
		m_fistParticles.transform.localScale = Vector3.one;
		m_fistParticles.SetActive(false);

		m_trailRamp.transform.parent = skate.transform;
		m_trailRamp.transform.localPosition = Vector3.zero;
		m_trailRamp.transform.localRotation = Quaternion.identity;
		m_trailRamp.transform.localScale = Vector3.one;
		m_trailRamp.SetActive(false);
	}
		
	/// <summary>
	/// Destroys the board only when the attachment reports a successful detach; otherwise skate
	/// stays set.
	/// </summary>
	void DettachSkate()
	{
		if(skate != null)
		{
			if(skate.characterAttachment.Dettach(m_character.armature))
			{
				Destroy(skate.gameObject);
				skate = null;
			}
		}
			
	}

	/// <summary>
	/// Saves the current animator and copies of the current sound and music databases, then swaps
	/// in the skate park ones and restarts the in-game music.
	/// </summary>
	void AttackCustomatization()
	{
		m_LastRuntimeAnimatorController = m_character.armature.animator.runtimeAnimatorController;
		m_PlayerSoundDataBase = Instantiate<Bus.DAO.SoundDataBase>(m_character.soundCharacter.soundDatabase);
		m_SkateParkMusicDataBase = Instantiate<Bus.DAO.SoundDataBase>(BR.SoundManager.Instance.musicDataBase);
		m_character.armature.animator.runtimeAnimatorController = m_NewSkateParkRuntimeAnimatorController;
		m_character.soundCharacter.ReplaceSoundDataBase(m_NewPlayerSoundDataBase);
		BR.SoundManager.Instance.ReplaceMusicDataBase(m_NewMusicDataBase);
		BR.SoundManager.Instance.PlayInGame(0.5f);
	}

	/// <summary>
	/// Resets the armature transform, then restores what AttackCustomatization saved, so it relies
	/// on that method having run first.
	/// </summary>
	void DeattachCustomatization()
	{
		m_character.armature.transform.ResetTransformation();
		m_character.armature.animator.runtimeAnimatorController = m_LastRuntimeAnimatorController;
		m_character.soundCharacter.ReplaceSoundDataBase(m_PlayerSoundDataBase);
		BR.SoundManager.Instance.ReplaceMusicDataBase(m_SkateParkMusicDataBase);
		BR.SoundManager.Instance.PlayInGame(0.5f);
	}

	/// <summary>
	/// Only obstacles count on a side hit, and the crash direction is the sign of the relative
	/// velocity's x; for example -3.2 gives -1.
	/// </summary>
	protected void OnCharacterSideCollision(Collision col)
	{
		ObstacleController obstacle = col.collider.GetComponentInParent<ObstacleController>();

		if (obstacle)
		{
			m_character.Crash(0f, Mathf.Sign(col.relativeVelocity.x));
			DestroyParticles ();
			OnLose();
		}
	}

	/// <summary>
	/// Runs the callback first, then logs the win and disables the bonus, which requires
	/// m_GameRules to be an OfflineGameRules.
	/// </summary>
	public void OnCharacterChestAcquired(Action callback)
    {
	    if (callback != null) callback();

		AnalyticsEventSender.Instance.LogEvent("bonus_win");
        ((BR.OfflineGameRules)m_GameRules).DisableBonus(null);
    }

	/// <summary>
	/// Every front hit ends the bonus; only the crash strength varies. With a positive, non-zero
	/// local extent height, a rounded local top below the motor height picks the hard crash: a top
	/// of 1.4 rounds to 1, which under a height of 2 gives -2.5. Otherwise the crash is -0.5.
	/// </summary>
	protected void OnCharacterFrontCollision(Collision col)
	{
		const float SoftCollision = -0.5f;
		const float HardCollision = -2.5f;

		float charCollision = SoftCollision;

		Vector3 colliderMax = m_character.transform.InverseTransformPoint(col.collider.bounds.max);
		Vector3 colliderExtents = m_character.transform.InverseTransformPoint(col.collider.bounds.extents);

		if (Mathf.Sign(colliderExtents.y) == 1f && colliderExtents.y != 0f && Mathf.Round (colliderMax.y) < m_character.motor.height)
			charCollision = HardCollision;			

		// Tells the armature whether the floor under the current lane is Fistable before the crash
		// plays.
		m_character.armature.SkateFist = CheckFistOnLane ();
		m_character.Crash(charCollision, 0f);
		DestroyParticles ();
		OnLose();
	}

	/// <summary>
	/// The floor's tag decides the grind state: a Fistable floor turns on the fist pose, the flag
	/// and the sparks, and any other floor turns them off. Every landing hides the ramp trail.
	/// </summary>
	protected void OnCharacterGrounded(GameObject obj)
	{
		//obj->tile floor collider, check if its a fistable

		if (!obj.tag.Equals("Fistable"))
		{
			m_character.armature.SkateFist = false;
			m_isFisting = false;

			if (m_fistParticles)
				m_fistParticles.SetActive (false);
		} 
		else
		{
			m_character.armature.SkateFist = true;
			m_isFisting = true;
			
			if (m_fistParticles)
				m_fistParticles.SetActive (true);			
		}	

		InRamp = false;
	}

	/// <summary>
	/// Records the lane change on the armature and, when airborne, checks whether the landing spot
	/// in the new lane is Fistable.
	/// </summary>
	private void OnCharacterLaneChanged()
	{
		
		m_character.armature.SetLastLane (m_character.motor.nearestLane);
		m_character.armature.SetCurrentLane((int)m_character.currentLane);

		if (!m_character.motor.isGrounded)
		{
			CharacterLandingFist ();
		}
	}

	/// <summary>
	/// Casts down 10 units from a point 5 above and 13 ahead of the character, with x set to three
	/// times the lane; for example lane -1 gives x = -3. A Fistable hit restarts FallingCoroutine,
	/// any other hit clears the fist pose, and no hit changes nothing. This cast uses no layer
	/// mask.
	/// </summary>
	private void CharacterLandingFist()
	{
		Vector3 col = m_character.motor.transform.position;

		col.Set (m_character.currentLane*3, col.y + 5f, col.z + 13f);
		
		RaycastHit hit;

		if(Physics.Raycast(col, -m_character.motor.transform.up, out hit, 10f))
		{
			if (m_fallingCoroutine != null)
				StopCoroutine (m_fallingCoroutine);

			if (hit.collider.tag.Equals("Fistable"))
			{
				m_fallingCoroutine = FallingCoroutine ();
				StartCoroutine (m_fallingCoroutine);
			}
			else
			{
				m_character.armature.SkateFist = false;
			}
		}
	}

	/// <summary>
	/// Uses the same downward cast, but at the character's own z and ignoring the Character layer,
	/// so it reports the floor under the current lane.
	/// </summary>
	private bool CheckFistOnLane()
	{
		Vector3 col = m_character.motor.transform.position;

		col.Set (m_character.currentLane*3, col.y + 5f, col.z);

		RaycastHit hit;
		int layerMask = ~(1 << LayerMask.NameToLayer("Character"));


		if (Physics.Raycast (col, -m_character.motor.transform.up, out hit, 10f, layerMask)) 
		{
			return hit.collider.CompareTag ("Fistable");
		}

		return false;
	}

	private IEnumerator FallingCoroutine()
	{
		//grabbed when "rising" so we skip the frame
		yield return new WaitForEndOfFrame ();

		// Waits in fixed steps until the vertical velocity reaches -5 or lower, so the fist pose
		// is set only while descending.
		while (m_character.velocity.y > -5f) 
		{
			yield return new WaitForFixedUpdate ();	
		}

		// In the centre lane a random fist variant is picked before the pose is enabled.
		if (m_character.currentLane == 0)
		{
			m_character.armature.SetSkateRandomFist ();	
		}

		m_character.armature.SkateFist = true;
		// A null handle means no fall check is pending.
		m_fallingCoroutine = null;
	}

	/// <summary>
	/// Hides the sparks on every jump and, when already airborne, predicts the landing spot as a
	/// lane change does.
	/// </summary>
	private void OnCharacterJumpAttempt()
	{
		if (m_fistParticles)
			m_fistParticles.SetActive (false);
		
		if(!m_character.motor.isGrounded)
		{
			CharacterLandingFist ();
		}
	}

	/// <summary>
	/// Called on every losing collision; the fields keep references to the destroyed objects, which
	/// Unity compares as equal to null.
	/// </summary>
	private void DestroyParticles()
	{
		if(m_fistParticles != null)
		{
			Destroy (m_fistParticles.gameObject);
		}

		if(m_trailRamp != null)
		{
			Destroy (m_trailRamp.gameObject);
		}
	}

	#region Tutorial

	public SkateParkTutorialPhase tutorialPhase
	{
		get{ return m_TutorialPhase; }
	}

	/// <summary>
	/// Crouching only drives the tutorial, while jumps and lane changes also run the gameplay
	/// checks.
	/// </summary>
	void OnCharacterCrouched()
	{
		TutorialCrouch();
	}
	void OnCharacterJumped()
	{
		OnCharacterJumpAttempt();
		TutorialJump();
	}
	void OnMovedLeft()
	{
		OnCharacterLaneChanged ();
		TutorialMoveLeft();
	}
	void OnMovedRight()
	{
		OnCharacterLaneChanged ();
		TutorialMoveRight ();
	}

	/// <summary>
	/// All four Tutorial* handlers work the same way: while the tutorial is unfinished they report
	/// the current phase as completed, block input again and ramp the time scale back to 1 over 0.4
	/// seconds.
	/// </summary>
	void TutorialCrouch()
	{
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo(SkateParkTutorialPhase.Completed) >= 0)
			return;

		Messenger.Broadcast<SkateParkTutorialPhase>((uint)TutorialEvents.SkateParkPhaseCompleted, m_TutorialPhase);

		ReadControls.InputCheck = ReadControls.InputFlag.None;

		StartCoroutine(StopTimeScale(1f, m_TimeChangeScaleMid, null));
	}
	void TutorialJump ()
	{
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo(SkateParkTutorialPhase.Completed) >= 0)
			return;

		Messenger.Broadcast<SkateParkTutorialPhase> ((uint)TutorialEvents.SkateParkPhaseCompleted, m_TutorialPhase);

		ReadControls.InputCheck = ReadControls.InputFlag.None;

		StartCoroutine (StopTimeScale (1f, m_TimeChangeScaleMid, null));
	}
	void TutorialMoveLeft()
	{
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo(SkateParkTutorialPhase.Completed) >= 0)
			return;

		Messenger.Broadcast<SkateParkTutorialPhase>((uint)TutorialEvents.SkateParkPhaseCompleted, m_TutorialPhase);

		ReadControls.InputCheck = ReadControls.InputFlag.None;

		StartCoroutine(StopTimeScale(1f, m_TimeChangeScaleMid, null));
	}
	void TutorialMoveRight()
	{
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo(SkateParkTutorialPhase.Completed) >= 0)
			return;

		Messenger.Broadcast<SkateParkTutorialPhase>((uint)TutorialEvents.SkateParkPhaseCompleted, m_TutorialPhase);

		ReadControls.InputCheck = ReadControls.InputFlag.None;

		StartCoroutine(StopTimeScale(1f, m_TimeChangeScaleMid, null));
	}

	/// <summary>
	/// Ignored once the tutorial is finished or when the phase repeats. Otherwise it saves the
	/// phase as the last completed one, ramps time to a stop and then allows only the input that
	/// phase expects. JumpStep3 allows Up before the ramp starts, and Completed restores full input
	/// and the pause button without touching the time scale.
	/// </summary>
	public virtual void OnTutorialPhaseStart (SkateParkTutorialPhase phase)
	{
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo(SkateParkTutorialPhase.Completed) >= 0)
			return;

		if (m_TutorialPhase == phase)
			return;

		Configuration.lastCompletedSkateParkTutorialPhase = phase;
		m_TutorialPhase = phase;
		switch (phase)
		{
			case SkateParkTutorialPhase.JumpStep1:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Up; }));
				break;
			case SkateParkTutorialPhase.CrouchStep2:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Down; }));
				break;
			case SkateParkTutorialPhase.JumpStep3:
				ReadControls.InputCheck = ReadControls.InputFlag.Up;
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () =>
				{
				}));

				break;
			case SkateParkTutorialPhase.CrouchStep4:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Down; }));
				break;
			case SkateParkTutorialPhase.JumpStep5:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Up; }));
                break;

			case SkateParkTutorialPhase.MoveRightStep6:
				// Lane-change phases use the shorter 0.2-second ramp.
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleShoot, () => { ReadControls.InputCheck = ReadControls.InputFlag.Right; }));                    
                break;

			case SkateParkTutorialPhase.JumpStep7:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Up; }));
                break;
			
			case SkateParkTutorialPhase.MoveLeftStep8:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleShoot, () => { ReadControls.InputCheck = ReadControls.InputFlag.Left; }));            
                break;

			case SkateParkTutorialPhase.JumpStep9:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Up; }));                
                break;

			case SkateParkTutorialPhase.JumpStep10:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleMid, () => { ReadControls.InputCheck = ReadControls.InputFlag.Up; }));
                break;

			case SkateParkTutorialPhase.MoveRightStep11:
				StartCoroutine(StopTimeScale(0f, m_TimeChangeScaleShoot, () => { ReadControls.InputCheck = ReadControls.InputFlag.Right; }));
                break;
			
			case SkateParkTutorialPhase.Completed:
				ReadControls.InputCheck = ReadControls.InputFlag.Left | ReadControls.InputFlag.Right | ReadControls.InputFlag.Up | ReadControls.InputFlag.Down | ReadControls.InputFlag.DoubleTap;
			m_GUIIngameOffline.pauseButton.SetActive (true);
				Messenger.Broadcast((uint)TutorialEvents.SkateParkPhaseCompleted, m_TutorialPhase);
				break;
		}
	}

	/// <summary>
	/// Lerps Time.timeScale from its current value to value over time in unscaled seconds, so the
	/// ramp keeps progressing even when the scale is near zero. Lerp clamps, so the last pass sets
	/// value exactly; going from 1 to 0 over 0.4 s, the scale is 0.5 after 0.2 s. The callback runs
	/// after the ramp.
	/// </summary>
	IEnumerator StopTimeScale (float value, float time, Action callback)
	{
		float elapsed = 0;
		float percentage = 0;
		float currentTimeScale = Time.timeScale;

		WaitForFixedUpdate fixedUpdate = new WaitForFixedUpdate ();
		while (true)
		{
			elapsed += Time.unscaledDeltaTime;
			percentage = elapsed / time;
			Time.timeScale = Mathf.Lerp (currentTimeScale, value, percentage);
			if (percentage > 1f)
				break;
			else
				yield return null;
		}

		if (callback != null)
			callback ();
	}
	#endregion 
	/// <summary>
	/// Hides the pause button, disables collisions and movement and marks the character dead before
	/// disabling the bonus; OnPrepareExit reverses each of these.
	/// </summary>
	public void OnLose()
	{
		m_GUIIngameOffline.pauseButton.SetActive (false);
		m_character.motor.SetCollisionsEnabled(false);
		m_character.StopMovement();
		m_character.isDead = true;
		AnalyticsEventSender.Instance.LogEvent("bonus_lost");
		((BR.OfflineGameRules)m_GameRules).DisableBonus (null);
	}

	/// <summary>
	/// m_GUIIngameOffline is found here, so OnLose and the Completed tutorial phase rely on this
	/// method having run.
	/// </summary>
	public override void OnPrepareEnter ()
	{
		base.OnPrepareEnter ();
		m_SkyboxLightingController = GameObject.FindObjectOfType<SkyboxLightingController>();
		m_SkyboxLightingController.SetSkyboxSettingIndex(1);
		AttackCustomatization();
		playableDirector.Play();
		m_GUIIngameOffline = GameObject.FindObjectOfType<GUIInGameOffline>();
		m_GUIIngameOffline.pauseButton.SetActive (false);
		AttachSkate ();

		// The two coroutines run side by side: one waits for the timeline to finish, the other
		// freezes the character after 0.5 real seconds and moves the end camera to the current
		// view.
		StartCoroutine (WaitStopDirectorTutorial ());
		StartCoroutine (WaitSetPositionAndStopGame ());

	}

	public override void OnStartBonus()
	{
		base.OnStartBonus();
	}

	/// <summary>
	/// Restores the sky and camera, revives the character, drops the listeners and removes the
	/// board and customization, then lifts the character to y = 35 and resumes with full input.
	/// </summary>
	public override void OnPrepareExit ()
	{
		base.OnPrepareExit ();
		m_SkyboxLightingController.SetSkyboxSettingIndex(0);
		CameraController cameraController = GameObject.FindObjectOfType<CameraController>();
		cameraController.ResetCameraIndex();
		m_character.isDead = false;
		m_character.motor.SetCollisionsEnabled(true);
		m_character.ResetCrashState();
		OnRemoveListener ();
		DettachSkate ();
		DeattachCustomatization();
		m_character.StopMovement();
		var position = m_character.transform.position;
		position.y = 35;
		m_character.transform.position = position;
		ReadControls.InputCheck = ReadControls.InputFlag.Left | ReadControls.InputFlag.Right | ReadControls.InputFlag.Up | ReadControls.InputFlag.Down | ReadControls.InputFlag.DoubleTap;
		m_GUIIngameOffline.pauseButton.SetActive (true);
		m_character.StartMovement ();
	}

	public override void OnExitBonus()
	{
		base.OnExitBonus();

		// Sets both lane limits back to 0 before ExitBonus is broadcast.
		m_character.motor.minLaneRestraint = 0;
		m_character.motor.maxLaneRestraint = 0;

		Messenger.Broadcast((uint)BonusEvents.ExitBonus);
	}

	/// <summary>
	/// Resets the sky and unsubscribes in case the object is destroyed without OnPrepareExit; the
	/// listener flag makes a second OnRemoveListener call return at once.
	/// </summary>
	private void OnDestroy()
	{
		if (m_SkyboxLightingController != null)
		{
			m_SkyboxLightingController.SetSkyboxSettingIndex (0);
		}
		OnRemoveListener();
	}

	/// <summary>
	/// Waits while the director is paused and then while it plays, so it continues only once the
	/// timeline has stopped; it then destroys the director's parent object.
	/// </summary>
	IEnumerator WaitStopDirectorTutorial()
	{
		while (playableDirector.state == PlayState.Paused)
		{
			yield return null;
		}

		while (playableDirector.state == PlayState.Playing)
		{
			yield return null;
		}

		Destroy(playableDirector.transform.parent.gameObject);

		// Plays the intro animation after 0.3 s and starts movement; a second later, input and the
		// pause button come back only if the tutorial is already completed, and otherwise the
		// tutorial phases hand out input.
		UI.GUIManager.instance.InsertIntoUI(45);
		yield return new WaitForSeconds(0.3f);
		m_character.armature.PlayIntroSkateAnimation();

		m_character.StartMovement();
		yield return new WaitForSeconds(1f);
		if (Configuration.lastCompletedSkateParkTutorialPhase.CompareTo(SkateParkTutorialPhase.Completed) >= 0)
		{
			ReadControls.InputCheck = ReadControls.InputFlag.Left | ReadControls.InputFlag.Right | ReadControls.InputFlag.Up | ReadControls.InputFlag.Down | ReadControls.InputFlag.DoubleTap;
			m_GUIIngameOffline.pauseButton.SetActive (true);
		}
	}

	IEnumerator WaitSetPositionAndStopGame ()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		m_character.StopMovement();
		// The camera is found by its exact child name under the director's parent, so a child with
		// that name must exist.
		var vcamEnd = playableDirector.transform.parent.Find("CM vcam PositionFinalCamera");
		vcamEnd.position = Camera.main.transform.position;
		vcamEnd.rotation = Camera.main.transform.rotation;
	}

    /// <summary>
    /// Waits 0.3 scaled seconds, not a single frame, before running the callback.
    /// </summary>
    IEnumerator WaitOneFrame(Action callback)
    {
        yield return new WaitForSeconds(0.3f);
        if (callback != null)
            callback();
    }
}
