/*
 * Keeps the character balanced on a tilt value, negative for left and positive for right. Screen
 * taps push the tilt toward the tapped half, and idle frames add noise that pushes it further the
 * way it already leans. Each push turns the collider at once and starts a coroutine that moves the
 * armature and indicator 0.01 per frame. Reaching -1 or 1 triggers a fall that broadcasts Lose.
 * StartBalance resets everything on Start and on every Revive, and EndBalance eases the armature
 * back to zero.
 */
using BR;
using UnityEngine;
using UI;

public class CharacterBalanceInput : MonoBehaviour
{
    /// <summary>
    /// Target tilt, clamped to [-1.1, 1.1] by MoveLeft and MoveRight; the clamp goes past ±1 so the
    /// animated value can reach the fall threshold.
    /// </summary>
    public float balanceTilt;
    public float balanceTiltStep = 0.25f;
    public CharacterArmature armature;
    public GameObject motorGO;
    public KinematicRigidbodyCharacterMotor motor;
    private string previousInput;

    /// <summary>
    /// Noise per frame is Random(0, maxBalanceNoise) * deltaTime * balanceNoiseConstant * |tilt|.
    /// At tilt 0.1 and 60 fps, the largest push is 0.25 * 0.0167 * 15 * 0.1 ≈ 0.006.
    /// </summary>
    public float maxBalanceNoise = 0.25f;
    public float balanceNoiseConstant = 15f;

    private float screenWidth;
    private float screenHalf;

    /// <summary>
    /// Once set, the coroutines keep looping but stop moving the armature and indicator until
    /// StartBalance clears it.
    /// </summary>
    private bool fall;
    private float originalTimeScale;
    private GUIBase indicator;
    private Transform indicatorHandle;

    /// <summary>
    /// While true, Update skips noise, so noise doesn't start another coroutine every frame.
    /// </summary>
    private bool m_coroutineRunning;

    public float allowTouchTime = 0.2f;
    /// <summary>
    /// Cooldown in seconds. While it is above zero, Update only counts it down and ignores touches
    /// and noise.
    /// </summary>
    private float m_allowClick;

    /// <summary>
    /// Used with tendency by GetBalanceTiltStep, which starts from balanceTiltStep.
    /// </summary>
    private float incrementBalanceTiltStep;
    private float newBalanceTiltStep;
    private bool tendency;


    private void Awake()
    {
        Messenger.AddListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnRevive);
        Messenger.AddListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseStarted, ShowTutorialB);
        Messenger.AddListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseStarted, ShowTutorialC);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener<ReviveType>(BusEvent.GameStateEvents.Revive, OnRevive);
        Messenger.RemoveListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseStarted, ShowTutorialB);
        Messenger.RemoveListener<TutorialPhase>(BusEvent.TutorialEvents.BasicPhaseStarted, ShowTutorialC);
    }

    // Use this for initialization
    private void Start()
    {
        screenWidth = Screen.width;
        screenHalf = screenWidth / 2;

        originalTimeScale = Time.timeScale;
        incrementBalanceTiltStep = balanceTiltStep;

        StartBalance();
    }

    // Update is called once per frame
    private void Update()
    {
        // The cooldown is checked once before the loop, so every touch that begins in the same
        // frame is applied.
        if (m_allowClick <= 0)
        {
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);

                    if (touch.phase == TouchPhase.Began)
                    {
                        m_allowClick = allowTouchTime;
                        if (touch.position.x < screenHalf)
                        {
                            MoveLeft(balanceTiltStep);
                        }
                        else
                        {
                            MoveRight(balanceTiltStep);
                        }
                    }
                    else
                    {
                        // Touches that are held or moving count as idle and let noise act.
                        if (!m_coroutineRunning)
                        {
                            BalanceNoise();
                        }
                    }
                }
            }
            else
            {
                if (!m_coroutineRunning)
                {
                    BalanceNoise();
                }
            }
        }
        else
        {
            m_allowClick -= Time.deltaTime;
        }
    }

    private System.Collections.IEnumerator BalanceLeft(float start, float finish)
    {
        m_coroutineRunning = true;
        // Steps 0.01 per frame down to finish. For example, going from 0.1 to -0.15 takes about 25
        // frames.
        for (float i = start; i >= finish; i -= 0.01f)
        {
            if (!fall)
            {
                UpdateIndicator(i);

                // After FallBalance sets fall, this and the other running coroutines stop reaching
                // here.
                if (i <= -1)
                {
                    FallBalance();
                }

                // The armature gets the interpolated value, so it lags behind the collider, which
                // RotateCollider has already turned to the target.
                armature.Balance(i);
            }

            yield return null;
        }
        // This clears the flag when this coroutine ends, even if another one started by a touch is
        // still running.
        m_coroutineRunning = false;
    }

    private System.Collections.IEnumerator BalanceRight(float start, float finish)
    {
        m_coroutineRunning = true;
        for (float i = start; i <= finish; i += 0.01f)
        {
            if (!fall)
            {
                UpdateIndicator(i);

                if (i >= 1)
                {
                    FallBalance();
                }

                armature.Balance(i);
            }

            yield return null;
        }
        m_coroutineRunning = false;
    }

    public void OnRevive(ReviveType type)
    {
        StartBalance();
    }

    public void StartBalance()
    {
        // Stops running tilt coroutines first, so they can't move the armature or trigger a fall
        // after the reset.
        StopAllCoroutines();
        m_coroutineRunning = false;
        fall = false;
        balanceTilt = 0f;
        RotateCollider(0f);
        armature.Balance(balanceTilt);
        ShowBalanceIndicator();
        // Sets tilt to ±0.1 without moving the armature or collider. Noise scales with |tilt|, so
        // it would stay at zero if the tilt started at 0.
        StartBalanceNoise();
    }

    public void EndBalance()
    {
        RotateCollider(0f);
        // Eases from the current tilt back to 0 in the direction that reaches it; balanceTilt
        // itself keeps its value.
        if (balanceTilt >= 0)
        {
            StartCoroutine(BalanceLeft(balanceTilt, 0));
        }
        else
        {
            StartCoroutine(BalanceRight(balanceTilt, 0));
        }
        armature.ResetBalanceState();
        HideBalanceIndicator();
    }

    public void FallBalance()
    {
        // Does nothing if the character is already dead, so Lose isn't broadcast again.
        if (!GameRules.current.character.isDead)
        {
            Debug.Log("EJECUTA FALL " + balanceTilt);
            fall = true;
            HideBalanceIndicator();
            Messenger.Broadcast(BusEvent.GameStateEvents.Lose);
        }
    }

    private void MoveLeft(float balance_tilt_step)
    {
        float start = balanceTilt;
        balanceTilt -= balance_tilt_step;
        balanceTilt = Mathf.Max(-1.1f, balanceTilt);

        RotateCollider(balanceTilt);
        StartCoroutine(BalanceLeft(start, balanceTilt));
    }

    private void MoveRight(float balance_tilt_step)
    {
        float start = balanceTilt;
        balanceTilt += balance_tilt_step;
        balanceTilt = Mathf.Min(1.1f, balanceTilt);

        RotateCollider(balanceTilt);
        StartCoroutine(BalanceRight(start, balanceTilt));
    }

    /// <summary>
    /// Pressing the same side again grows the step by 0.15, and switching sides resets it. With
    /// base 0.25, presses right, right, right give 0.25, 0.40, 0.55; a left press after that gives
    /// 0.25.
    /// </summary>
    private float GetBalanceTiltStep(bool right)
    {
        if (tendency)
        {
            if (right)
            {
                incrementBalanceTiltStep += 0.15f;
                tendency = true;
            }
            else
            {
                incrementBalanceTiltStep = balanceTiltStep;
                tendency = false;
            }
        }
        else
        {
            if (right)
            {
                incrementBalanceTiltStep = balanceTiltStep;
                tendency = true;
            }
            else
            {
                incrementBalanceTiltStep += 0.15f;
                tendency = false;
            }
        }

        return incrementBalanceTiltStep;
    }

    private void RotateCollider(float balance_tilt)
    {
        // Tilt 1 turns the collider -40° about local z, and tilt -0.5 turns it +20°.
        float angle = -40 * balance_tilt;
        motorGO.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void BalanceNoise()
    {
        float val = UnityEngine.Random.Range(0, maxBalanceNoise) * Time.deltaTime * balanceNoiseConstant * Mathf.Abs(balanceTilt);
        // Unity's Sign(0) returns 1, but at tilt 0 val is 0, so nothing moves.
        if (Mathf.Sign(balanceTilt) == 1)
        {
            MoveRight(val);
        }
        else
        {
            MoveLeft(val);
        }
    }

    private void StartBalanceNoise()
    {
        int option =  UnityEngine.Random.Range(0, 2);

        if(option ==0)
        {
            balanceTilt = -0.1f;
        }
        else
        {
            balanceTilt = 0.1f;
        }
    }

    private void ShowTutorialC(TutorialPhase phase)
    {
    }

    private void ShowTutorialB(TutorialPhase phase)
    {
    }

    private void ShowBalanceIndicator()
    {
        if (indicator != null)
        {
            indicatorHandle = indicator.transform.Find("Handle");
        }
    }

    private void HideBalanceIndicator()
    {
        if (indicator != null)
        {
            // After Destroy, Unity's null check treats indicatorHandle as null, so UpdateIndicator
            // stops rotating it.
            Destroy(indicator.gameObject);
        }

    }

    private void UpdateIndicator(float value)
    {
        if (indicatorHandle != null)
        {
            // Sets a world rotation of -43° per unit of tilt about z, so ±1 shows as ∓43°.
            indicatorHandle.rotation = Quaternion.Euler(new Vector3(0, 0, value * -43));
        }

    }

    public void SetPreviousInput(string previous_input)
    {
        previousInput = previous_input;
    }

    public string GetPreviousInput()
    {
        return previousInput;
    }

}
