/*
 * Handles the boots power-up: a pickup attaches a boots model, raises the character's jump speed,
 * adds a coin magnet and starts a countdown. Further pickups while the boots are active refill the
 * time to the full duration without creating a second model. When the countdown reaches zero, or
 * after a loss zeroes it, UnequipBoots detaches the model, stops the magnet, restores the saved
 * jump speed and clears the UI timer.
 */
using System.Collections;
using UnityEngine;
using BR.Attachment;

public class BootsHandler : PowerupHandler, IPowerUp
{
    [SerializeField]
    float m_bootsTime;
    [SerializeField]
    private float m_bootsJumpForce;

    private CharacterAttachment m_bootsInstance;
    private Coroutine m_disableBootsCorroutine;

    /// <summary>
    /// Jump speed to restore when the boots end; it is captured in Start and again when boots are
    /// equipped.
    /// </summary>
    private float m_prevJumpForce;

    #region IPowerUp Implementation
    private bool m_isActive;
    private float m_remainingTime;
    public bool isActive
    {
        get { return m_isActive; }
    }
    public float time
    {
        get { return m_remainingTime; }
    }
    public CollectableType powerUpType
    {
        get { return CollectableType.Boots; }
    }
    #endregion

    public void Initialize(float duration, float jumpForce)
    {
        this.m_bootsTime = duration;
        this.m_bootsJumpForce = jumpForce;
    }

    protected override void Awake()
    {
        base.Awake();
        // Selects which collectable event this handler reacts to.
        collectableEventId = BusEvent.CollectableEvents.Boots;
        Messenger.AddListener(BusEvent.GameStateEvents.Lose, OnLose);
    }

    void Start()
    {
        m_prevJumpForce = m_character.jumpSpeed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener(BusEvent.GameStateEvents.Lose, OnLose);
    }

    void OnLose()
    {
        // Zeroing the time makes a running DiscountTimer exit on its next frame and call
        // UnequipBoots.
        m_remainingTime = 0.0f;
    }

    protected override void OnCollectableEvent(Collectable collectable)
    {
        AttachableCollectable ac = collectable as AttachableCollectable;

        // A model is created only for the first pickup; later pickups just refresh the timer and
        // repeat the broadcasts.
        if (m_bootsInstance == null)
        {
            // The collectable's provider picks the prefab for this character before it is
            // instantiated.
            CharacterAttachment itemInstance = Instantiate<CharacterAttachment>(ac.attachmentPrefabProvider.SolvePrefab(m_character));
            EquipBoots(itemInstance);
        }

        m_isActive = true;

        m_remainingTime = m_bootsTime;
        // Only one countdown runs at a time; a repeat pickup resets m_remainingTime, and the
        // running loop picks up the new value.
        if (m_disableBootsCorroutine == null)
            m_disableBootsCorroutine = StartCoroutine(DiscountTimer(UnequipBoots));

        Messenger.Broadcast(BusEvent.PowerUpEvents.BootsEquipped);
        Messenger.Broadcast(BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.Boots, m_bootsTime);

        Destroy(collectable.gameObject);

        base.OnCollectableEvent(collectable);
    }

    public virtual void EquipBoots(CharacterAttachment bootsObject)
    {
        if (m_bootsInstance == null)
        {
            m_bootsInstance = bootsObject;
            // Saving the jump speed just before overriding it makes UnequipBoots restore the value
            // that was in use at equip time.
            m_prevJumpForce = m_character.jumpSpeed;
            m_character.jumpSpeed = m_bootsJumpForce;

            //magnet
            CoinMagnetBoots m = m_character.gameObject.AddComponent<CoinMagnetBoots>();
            // The magnet component is added before the attach check, so it remains even if the
            // model fails to attach and is destroyed.
            m.StartMagnet(m_character, 0.15f);
            if (!m_bootsInstance.Attach(m_character.armature))
            {
                Destroy(m_bootsInstance.gameObject);
                m_bootsInstance = null;
            }
        }
    }

    public virtual void UnequipBoots()
    {
        if (!m_isActive)
            return;

        m_isActive = false;
        m_remainingTime = 0.0f;

        // The model is destroyed only when it detaches successfully.
        if (m_bootsInstance != null && m_bootsInstance.Dettach(m_character.armature))
        {
            Destroy(m_bootsInstance.gameObject);
            m_bootsInstance = null;
        }

        CoinMagnetBoots m = m_character.gameObject.GetComponent<CoinMagnetBoots>();
        // StopMagnet runs as a coroutine on the magnet component itself, so its lifetime is tied
        // to that component rather than to this handler.
        if (m)
            m.StartCoroutine(m.StopMagnet());

        m_character.jumpSpeed = m_prevJumpForce;
        Messenger.Broadcast(BusEvent.PowerUpEvents.BootsOver);
        Messenger.Broadcast(BusEvent.CollectableEvents.CollectableTimerSet, CollectableType.Boots, 0f);

        if (m_disableBootsCorroutine != null)
        {
            StopCoroutine(m_disableBootsCorroutine);
            m_disableBootsCorroutine = null;
        }
    }

    IEnumerator DiscountTimer(System.Action callbackFinished)
    {
        // Starts from the full duration each time the coroutine begins.
        m_remainingTime = m_bootsTime;
        while (m_remainingTime > 0f)
        {
            m_remainingTime -= Time.deltaTime;
            yield return null;
        }
        if (callbackFinished != null)
            callbackFinished();
    }
}
