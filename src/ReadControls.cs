/*
 * Turns touch input into runner actions. A swipe longer than MinTouchDesplazamiento pixels becomes
 * left, right, jump or crouch, and two taps within MaxTouchDoubleTapTimer seconds become a double
 * tap; each action is forwarded to the character's InputListener only if its InputFlag is set in
 * the current mask. Start registers the instance in a static field, and the static InputCheck
 * reads and writes the mask through it. Until then the getter reports every action as allowed and
 * the setter does nothing.
 */
using UnityEngine;
using System;

public class ReadControls : MonoBehaviour
{
    [SerializeField]
    int MinTouchDesplazamiento = 50;
    [SerializeField]
    float MaxTouchDoubleTapTimer = 0.5f;

    static ReadControls m_ReadControls;

    public static InputFlag InputCheck
    {
        get 
        { 
            if (m_ReadControls != null)
                return m_ReadControls._InputChecked;
            return InputFlag.Left | InputFlag.Right | InputFlag.Up | InputFlag.Down | InputFlag.DoubleTap;
        }
        set 
        {
            if (m_ReadControls != null)
            {
                Debug.LogFormat("ReadControls.SetInputCheck {0}", value);
                m_ReadControls._InputChecked = value;
                // Resets the swipe and double-tap tracking to the state Start sets up.
                if (value.HasFlag(InputFlag.None))
                {
                    m_ReadControls._doubleTapAvailable = true;
                    m_ReadControls._doubleTapTimer = 0;
                    m_ReadControls._firstX = 0;
                    m_ReadControls._firstY = 0;
                    m_ReadControls._firstTouched = false;
                }
            }
        }  
    }
    /// <summary>
    /// Mask of allowed actions; each action method checks its own bit before calling InputListener.
    /// </summary>
    protected InputFlag _InputChecked = InputFlag.Left | InputFlag.Right | InputFlag.Up | InputFlag.Down | InputFlag.DoubleTap;

    float _firstX;
    float _firstY;
    float _doubleTapTimer;
    /// <summary>
    /// Cleared when a touch turns into a swipe, so the release of that touch does not count as a
    /// tap.
    /// </summary>
    bool _doubleTapAvailable;
    bool _firstTouched;
    InputListener m_inputListener;

    void Start()
    {
        m_ReadControls = this;
        m_inputListener = GameRules.current.character.GetComponent<InputListener>();
        _firstTouched = false;
        _doubleTapTimer = 0;
        _doubleTapAvailable = true;
    }
    void Update()
    {
        // A None mask freezes all handling, including the double-tap countdown.
        if (InputCheck == InputFlag.None)
            return;

        // Counts the double-tap window down; an overshoot below zero is set back to 0 on the next
        // frame.
        if (_doubleTapTimer > 0)
            _doubleTapTimer -= Time.deltaTime;
        else _doubleTapTimer = 0;

        ReadKeyboard();
        LeerTouch();
    }
    void ReadKeyboard()
    {
    }
    void LeerTouch()
    {
        // Every touch also runs the swipe check on every frame, so a swipe fires as soon as it
        // passes the distance threshold rather than on release; all touches share one start point.
        for (int i = Input.touches.Length - 1; i > -1; --i)
        {
            if (Input.touches[i].phase == TouchPhase.Began)
                OnPointerBegan(Input.touches[i].position);
            if (Input.touches[i].phase == TouchPhase.Ended)
                OnPointerEnded(Input.touches[i].position);
            OnPointerDown(Input.touches[i].position);
        }
    }

    void OnPointerBegan(Vector3 position)
    {
        _firstX = position.x;
        _firstY = position.y;
        _firstTouched = true;
    }
    void OnPointerEnded(Vector3 position)
    {
        // The first release opens a window of MaxTouchDoubleTapTimer seconds; a release while the
        // timer is non-zero fires DoubleTap and closes the window.
        if (_doubleTapTimer == 0 && _doubleTapAvailable)
        {
            _doubleTapTimer = MaxTouchDoubleTapTimer;
        }
        else
        if (_doubleTapAvailable)
        {
            _doubleTapTimer = 0;
            DoubleTap();
        }
        _doubleTapAvailable = true;
        OnPointerDown(position);
        _firstTouched = false;
    }

    void OnPointerDown(Vector3 position)
    {
        // Needs a recorded start and movement of more than MinTouchDesplazamiento screen pixels;
        // clearing _firstTouched then limits each touch to one swipe. From (100,100) to (180,130)
        // the distance is about 85 and |dx| 80 beats |dy| 30, so the result is MoveRight. Equal
        // axes count as vertical, and upward movement (larger y) is a jump.
        if (_firstTouched && Vector3.Distance(new Vector3(_firstX, _firstY, 0), position) > MinTouchDesplazamiento)
        {
            _firstTouched = false;
            _doubleTapAvailable = false;
            if (Mathf.Abs(_firstX - position.x) > Mathf.Abs(_firstY - position.y))
            {
                if (_firstX < position.x)
                    MoveRight();
                else MoveLeft();
            }
            else
            {
                if (_firstY < position.y)
                    Jump();
                else
                if (_firstY >= position.y)
                    Crouch();
            }
        }
    }

    /// <summary>
    /// Bit 0 is unused: Left is 2, Right 4, Up 8, Down 16 and DoubleTap 32, while None is 0.
    /// </summary>
    [Flags]
    public enum InputFlag
    {
        None = 0,
        Left = 1 << 1,
        Right = 1 << 2,
        Up = 1 << 3,
        Down = 1 << 4,
        DoubleTap = 1 << 5
    }

    private void Jump()
    {
        if (_InputChecked.HasFlag(InputFlag.Up))
            m_inputListener.Jump();
    }

    private void Crouch()
    {
        if (_InputChecked.HasFlag(InputFlag.Down))
            m_inputListener.Crouch();
    }
    
    private void MoveLeft()
    {
        if (_InputChecked.HasFlag(InputFlag.Left))
            m_inputListener.MoveLeft();
    }

    private void MoveRight()
    {
        if (_InputChecked.HasFlag(InputFlag.Right))
            m_inputListener.MoveRight();
    }

    void DoubleTap()
    {
        if (_InputChecked.HasFlag(InputFlag.DoubleTap))
            m_inputListener.UseBoard();
    }
}
