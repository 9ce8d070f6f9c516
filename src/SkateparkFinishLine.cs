/*
 * Ends a skatepark run with a bonus chest. When the player enters the trigger, the pause button is
 * hidden, BonusChest is broadcast with a callback that starts raising the box, and the character's
 * speed hook is swapped so speed eases to zero. Once risen, the box fades in, a weighted prize
 * tier fills the GUI slots and the box opens. Exiting the trigger stops the character and restores
 * its hook.
 */
using System.Collections;
using System.Collections.Generic;
using BR;
using UnityEngine;

public class SkateparkFinishLine : MonoBehaviour
{
    [SerializeField] private GameObject m_bonusBox;
    [SerializeField] private List<PrizesChances> m_prizesData;
    [SerializeField] private List<GUIPrizeObjects> m_objectPrizes;
    [Header("Animations")]
    [SerializeField] private string m_openBoxAnim;
    [SerializeField] private string m_fadeInAnim;
    [SerializeField] private string m_idleAnim;
    [SerializeField]private float m_slowDownTime = 2f;
    [SerializeField] private float m_moveBoxSpeed = 1f;
    [SerializeField] private float m_targetHeightBox = 13f;
    [SerializeField] private float offset = 1f;
    [SerializeField] private float m_beginFadeBg = 9f;
    [SerializeField] private float m_timeExitPrizes = 5f;

    private BusRushCharacter m_character;
    private System.Action m_saveCallback;
    private float m_time;
    private float m_currentSpeed;
    private bool m_isFadingIn;

    private Animator m_boxAnimator;

    private GetSpeedMultiplierDelegate m_lastSpeedMultiplier;

    private int m_frames;

    private void OnTriggerEnter(Collider col)
    {
        if (col.tag.Equals("Player"))
        {
            m_character = GameRules.current.character;
            
            FindObjectOfType<BR.UI.GUIInGameOffline>().pauseButton.SetActive(false);
            m_boxAnimator = m_bonusBox.GetComponent<Animator>();
            m_currentSpeed = m_character.currentSpeed;
            var action = new System.Action(() =>
            {
                StartCoroutine(LerpBoxPosition());
            });
            Messenger.Broadcast<System.Action, float>((uint)BusEvent.BonusEvents.BonusChest, action, offset);
            
            // Saved before the slowdown replaces it, so OnTriggerExit can put the original hook
            // back.
            m_lastSpeedMultiplier = m_character.SpeedGetter;
            
            StartCoroutine(SlowDownCoroutine());
        }
    }

    private IEnumerator SlowDownCoroutine()
    {
        while (GameRules.current.character.motor.velocity.z > 0)
        {
            // Assignment, not +=, so any other speed hooks are dropped; it is repeated each fixed
            // step until forward velocity reaches zero.
            m_character.SpeedGetter = GetSpeedMultiplier;
            yield return new WaitForFixedUpdate();
        }
    }
    private IEnumerator LerpBoxPosition()
    {
        while (m_bonusBox.transform.position.y <= m_targetHeightBox)
        {
            if (m_bonusBox.transform.position.y >= m_beginFadeBg && !m_isFadingIn)
            {
                m_isFadingIn = true;
                m_boxAnimator.Play(m_fadeInAnim);
            }
            // With t = sin(deltaTime), the box rises about m_moveBoxSpeed * deltaTime per step,
            // e.g. 0.02 units at speed 1 and deltaTime 0.02.
            m_bonusBox.transform.position = Vector3.Lerp(m_bonusBox.transform.position, m_bonusBox.transform.position + (Vector3.up * m_moveBoxSpeed), Mathf.Sin(Time.deltaTime));
            yield return new WaitForFixedUpdate();
        }

        SetPrizes();
        m_boxAnimator.Play(m_openBoxAnim);
        // m_saveCallback is read when the action runs, so it holds the tier chosen by SetPrizes
        // just above.
        this.WaitAndCall(() =>
        {
            ((SkateParkBonusRules) BR.OfflineGameRules.current.bonusRules).OnCharacterChestAcquired(m_saveCallback);
            
        }, m_timeExitPrizes);


    }

    public void GetSpeedMultiplier(ref float speed)
    {
        // Advances only once per frame, so repeated calls in one frame pass speed through
        // unchanged; t grows by deltaTime, so speed falls from the entry speed to zero in one
        // second, e.g. 20 becomes 15 at t = 0.25.
        if (m_frames < Time.frameCount)
        {
            m_frames = Time.frameCount;

            m_time += Time.deltaTime;
            speed = Mathf.Lerp(m_currentSpeed, 0f, m_time);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.tag.Equals("Player"))
        {
            m_character.StopMovement();
            m_character.SpeedGetter = m_lastSpeedMultiplier;
        }
    }

    public void SetPrizes()
    {
        // Walks cumulative percentages from the last tier down against Random.value; for 0.5, 0.3,
        // 0.2 and a roll of 0.6, sums are 0.2, 0.5, then 1.0, so tier 0 wins. If the sum stays
        // below the roll, nothing changes.
        var RNG = Random.value;
        var amount = 0f;
        for (var i = m_prizesData.Count - 1; i >= 0; i--)
        {
            amount += m_prizesData[i].m_percentage;
            if (RNG <= amount)
            {
                // Each GUI slot j shows prize j of the tier, so a tier needs at least as many
                // prizes as slots.
                for (var j = m_objectPrizes.Count-1; j >= 0; j--)
                {
                    var currentPrizeChance = m_prizesData[i];
                    var currentPrize = currentPrizeChance.m_prizes;
                    var priceSprite = currentPrize[j].m_sprite;
                    var quantity = currentPrize[j].m_amount;
                    m_objectPrizes[j].elemSprite.sprite = priceSprite;
                    m_objectPrizes[j].elemText.text = quantity.ToString();
                }

                m_saveCallback = () =>
                {
                    // The lambda captures i; break stops the loop right after, so i still holds
                    // the chosen tier when the callback runs later.
                    SavePrizeData(m_prizesData[i].m_prizes);
                };
                
                break;
            }


        }
    }

    /// <summary>
    /// Board, jetpack (the start boost) and pickup prizes set the stock to the amount, while coins
    /// are added to the current balance.
    /// </summary>
    private void SavePrizeData(List<BoxPrizes> prizes)
    {
        // Stock-setting types overwrite, so with two Board entries the one at the lower index,
        // processed last, wins; unlisted types are ignored.
        for (var i = prizes.Count - 1; i >= 0; i--)
        {
            switch (prizes[i].m_type)
            {
                case PrizeType.Board:
                    BR.Store.BusInventory.Instance.GetConsumableProduct(ConsumableType.Board).stock = prizes[i].m_amount;
                    break;
                case PrizeType.Jetpack:
                    BR.Store.BusInventory.Instance.GetConsumableProduct(ConsumableType.StartBoost).stock = prizes[i].m_amount;
                    break;
                case PrizeType.PremiumCoin:
                    BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.premiumCoin, prizes[i].m_amount);
                    break;
                case PrizeType.VirtualCoin:
                    BR.Store.BusInventory.Instance.AddCurrencyStock(BR.Store.CurrencyType.virtualCoin, prizes[i].m_amount);
                    break;
                case PrizeType.MultiplayerPickup:
                    BR.Store.BusInventory.Instance.GetConsumableProduct(ConsumableType.PickupBox).stock = prizes[i].m_amount;
                    break;

            }
        }
    }

}
