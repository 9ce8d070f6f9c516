/*
 * Runs the magnet power-up. The first pickup creates the magnet attachment and starts
 * MagnetRoutine. MagnetRoutine attaches it, adds a CoinMagnet with the configured radius and
 * counts the remaining time down each frame. A pickup while that countdown runs only resets it to
 * the full duration. When the time reaches zero, through the countdown or through StopMagnet on
 * Lose, the routine waits for the CoinMagnet to stop. It then removes the attachment and
 * broadcasts MagnetOver and a zero timer.
 */
using UnityEngine;

using System.Collections;

public class MagnetHandler : PowerupHandler, IPowerUp {

	private bool m_isActive = false;
	public bool isActive { get { return m_isActive; } }

	[SerializeField]    private float m_magnetDuration;
	[SerializeField]    private float m_magnetRadius;

	private float m_remainingMagnetTime;
    public float time { get { return m_remainingMagnetTime; } }

    public CollectableType powerUpType { get { return CollectableType.Magnet; } }

    #region Monobehaviour API

    protected override void Awake() {
		base.Awake ();
		collectableEventId = BusEvent.CollectableEvents.Magnet;
		Messenger.AddListener( BusEvent.GameStateEvents.Lose, OnLose );
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener(BusEvent.GameStateEvents.Lose, OnLose);
    }

    private void OnLose() {
		StopMagnet ();
	}

	public void StopMagnet() {
		// Setting the time to zero makes MagnetRoutine leave its loop on the next frame and run
		// its normal shutdown.
		m_remainingMagnetTime = 0f;
	}

	#endregion

	public void Initialize(float magnetDuration, float magnetRadius) {
		m_magnetDuration = magnetDuration;
		m_magnetRadius = magnetRadius;
	}

	#region PowerupHandler binding

	protected override void OnCollectableEvent( Collectable collectable ) {
		AttachableCollectable magnetCollectable = (AttachableCollectable) collectable;
		m_isActive = true;
		// Time above zero means a routine is already counting down, so only its time is refreshed
		// instead of starting a second magnet.
		if( m_remainingMagnetTime <= 0 ) {
			BR.Attachment.CharacterAttachment magnetAttachment = Instantiate( magnetCollectable.attachmentPrefabProvider.SolvePrefab( m_character ) );
			StartCoroutine( MagnetRoutine( m_magnetDuration, m_magnetRadius, magnetAttachment ) );
		}
		else {
			m_remainingMagnetTime = m_magnetDuration;
		}

		Messenger.Broadcast( BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.Magnet, m_magnetDuration );

		// The pickup is destroyed here, before the base call plays the grab effect.
		Destroy( collectable.gameObject );

		base.OnCollectableEvent( collectable );
	}

	public virtual IEnumerator MagnetRoutine( float duration, float radius, BR.Attachment.CharacterAttachment magnetAttachment ) {
		Messenger.Broadcast( BusEvent.PowerUpEvents.MagnetEquipped );
		magnetAttachment.Attach( m_character.armature );
		CoinMagnet magnet = gameObject.AddComponent<CoinMagnet>();
		magnet.StartMagnet( radius, 0.25f, magnetAttachment.transform );
		m_remainingMagnetTime = duration;
		while( m_remainingMagnetTime > 0f ) {
			yield return null;
			// Counts down per rendered frame. A 10 second magnet at 60 fps lasts about 600 frames.
			m_remainingMagnetTime -= Time.deltaTime;
		}

		m_remainingMagnetTime = 0f;
		// Waits for the CoinMagnet's own stop routine to finish before detaching and destroying
		// the attachment.
		yield return StartCoroutine( magnet.StopMagnet() );
		magnetAttachment.Dettach( m_character.armature );
		Destroy( magnetAttachment.gameObject );
		m_isActive = false;
		Messenger.Broadcast( BusEvent.PowerUpEvents.MagnetOver );
		Messenger.Broadcast( BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.Magnet, 0f );
	}

	#endregion

}
