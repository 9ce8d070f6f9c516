// Stand-in for UnityEngine.Input (Unity engine): touches, keys, mouse, axes and sensors as the host/tests set them through Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        internal static Touch[] s_touches = new Touch[0];
        internal static Vector3 s_mousePosition;
        internal static Vector3 s_acceleration = new Vector3(0f, 0f, -1f);
        internal static DeviceOrientation s_deviceOrientation = DeviceOrientation.Portrait;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        /// <summary>
        /// touchSupported and mousePresent are fixed here at true and false, whatever the host sets
        /// up. Unity reports what the running device actually has.
        /// </summary>
        public static bool touchSupported => true;
        public static bool mousePresent => false;
        public static bool compensateSensors { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; }

        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static int touchCount => s_touches.Length;

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_touches[index];
        }

        public static Vector3 acceleration => s_acceleration;
        public static DeviceOrientation deviceOrientation => s_deviceOrientation;

        public static bool GetKey(KeyCode key) => s_held.Contains(key) || (IsMouse(key, out int b) && GetMouseButton(b));
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key) || (IsMouse(key, out int b) && GetMouseButtonDown(b));
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key) || (IsMouse(key, out int b) && GetMouseButtonUp(b));
        public static bool GetKey(string name) => GetKey(ParseKey(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ParseKey(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ParseKey(name));

        public static bool anyKey => s_held.Count > 0 || s_touches.Length > 0;
        public static bool anyKeyDown => s_down.Count > 0 || Array.Exists(s_touches, t => t.phase == TouchPhase.Began);

        static bool IsMouse(KeyCode key, out int button)
        {
            button = key - KeyCode.Mouse0;
            return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
        }

        /// <summary>
        /// An unknown or empty key name maps to KeyCode.None, so GetKey(string), GetKeyDown(string)
        /// and GetKeyUp(string) return false for it. Unity throws an ArgumentException for a key
        /// name it does not know.
        /// </summary>
        static KeyCode ParseKey(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            switch (name.ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": case "return": return KeyCode.Return;
                case "esc": case "escape": return KeyCode.Escape;
                case "left shift": return KeyCode.LeftShift;
                case "left ctrl": return KeyCode.LeftControl;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None;
        }

        // mouse: its own keys (Mouse0..) or, with simulateMouseWithTouches, the first touch
        static bool TouchMouse(int button, Func<TouchPhase, bool> test) =>
            button == 0 && simulateMouseWithTouches && s_touches.Length > 0 && test(s_touches[0].phase);

        public static bool GetMouseButton(int button) =>
            s_held.Contains(KeyCode.Mouse0 + button) || TouchMouse(button, p => p != TouchPhase.Ended && p != TouchPhase.Canceled);
        public static bool GetMouseButtonDown(int button) => s_down.Contains(KeyCode.Mouse0 + button) || TouchMouse(button, p => p == TouchPhase.Began);
        public static bool GetMouseButtonUp(int button) => s_up.Contains(KeyCode.Mouse0 + button) || TouchMouse(button, p => p == TouchPhase.Ended || p == TouchPhase.Canceled);

        public static Vector3 mousePosition
        {
            get
            {
                if (simulateMouseWithTouches && s_touches.Length > 0) { var p = s_touches[0].position; return new Vector3(p.x, p.y, 0f); }
                return s_mousePosition;
            }
        }

        /// <summary>
        /// This is always zero in this stub. Unity reports the scroll wheel's movement for the
        /// frame.
        /// </summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;

        /// <summary>Axis value set by Engine.SetAxis, else from the default input manager keys (Horizontal/Vertical).</summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        /// <summary>
        /// GetAxis returns this same raw value, without the sensitivity and gravity smoothing that
        /// Unity applies to key-driven axes. An axis name that was neither set through s_axes nor
        /// is Horizontal or Vertical gives 0 here, where Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName)
        {
            if (axisName != null && s_axes.TryGetValue(axisName, out float v)) return v;
            switch (axisName)
            {
                case "Horizontal": return Dir(KeyCode.RightArrow, KeyCode.D) - Dir(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Dir(KeyCode.UpArrow, KeyCode.W) - Dir(KeyCode.DownArrow, KeyCode.S);
            }
            return 0f;
        }

        static float Dir(KeyCode a, KeyCode b) => s_held.Contains(a) || s_held.Contains(b) ? 1f : 0f;

        /// <summary>
        /// An unknown button name gives an empty key list, so GetButtonDown and GetButtonUp return
        /// false, and GetButton is true only through an axis set under that name. Unity throws an
        /// ArgumentException for a button that is not set up.
        /// </summary>
        static KeyCode[] ButtonKeys(string buttonName)
        {
            switch (buttonName)
            {
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 };
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 };
                case "Jump": return new[] { KeyCode.Space, KeyCode.JoystickButton3 };
            }
            return new KeyCode[0];
        }

        public static bool GetButton(string buttonName) => Array.Exists(ButtonKeys(buttonName), GetKey) || GetAxisRaw(buttonName) != 0f;
        public static bool GetButtonDown(string buttonName) => Array.Exists(ButtonKeys(buttonName), GetKeyDown);
        public static bool GetButtonUp(string buttonName) => Array.Exists(ButtonKeys(buttonName), GetKeyUp);

        public static void ResetInputAxes()
        {
            s_axes.Clear();
            s_held.Clear();
        }

        /// <summary>End of frame: Down/Up flags and touches last one frame.</summary>
        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
            s_touches = new Touch[0];
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_axes.Clear();
            s_touches = new Touch[0];
            s_mousePosition = Vector3.zero;
            s_acceleration = new Vector3(0f, 0f, -1f);
            s_deviceOrientation = DeviceOrientation.Portrait;
            multiTouchEnabled = true;
            simulateMouseWithTouches = true;
        }
    }
}
