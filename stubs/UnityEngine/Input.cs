// Stand-in for the Unity engine: Input, set by the player's input commands.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_Mouse, s_MouseDelta;
        /// <summary>Moving the mouse adds to this frame's "Mouse X"/"Mouse Y" (0.1 a pixel, the Input Manager's usual sensitivity).</summary>
        public static Vector3 mousePosition { get { return s_Mouse; } set { s_MouseDelta += value - s_Mouse; s_Mouse = value; } }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; set; } = "";
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool mousePresent => true;

        public static void Press(KeyCode k) { if (s_Held.Add(k)) s_Down.Add(k); }
        public static void Release(KeyCode k) { if (s_Held.Remove(k)) s_Up.Add(k); }
        public static void SetAxis(string axis, float v) => s_Axes[axis] = v;
        /// <summary>Called by the player after each frame: the Down/Up edges last one frame.</summary>
        public static void EndFrame() { s_Down.Clear(); s_Up.Clear(); s_MouseDelta = Vector3.zero; }
        public static void ResetAll() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear(); inputString = ""; mouseScrollDelta = Vector2.zero; s_Mouse = s_MouseDelta = Vector3.zero; }

        public static bool GetKey(KeyCode k) => s_Held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_Down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => s_Up.Contains(k);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        /// <summary>
        /// Spaces are dropped and the rest is matched to a KeyCode name regardless of case, so
        /// "left shift" finds LeftShift; an unknown name gives KeyCode.None and therefore false,
        /// where Unity throws an ArgumentException.
        /// </summary>
        static KeyCode Parse(string name)
        {
            name = name.Replace(" ", "");
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        }
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        public static bool GetButton(string b) => GetAxisRaw(b) != 0;
        // The default input's buttons: Fire1 = left Ctrl or mouse 0, Jump = space; Down/Up are one-frame edges.
        static KeyCode[] ButtonKeys(string b) => b == "Fire1" ? new[] { KeyCode.LeftControl, KeyCode.Mouse0 } : b == "Jump" ? new[] { KeyCode.Space } : new KeyCode[0];
        public static bool GetButtonDown(string b) => Array.Exists(ButtonKeys(b), GetKeyDown);
        public static bool GetButtonUp(string b) => Array.Exists(ButtonKeys(b), GetKeyUp);
        /// <summary>
        /// There is no smoothing here, so the raw value is returned at once, while Unity's GetAxis
        /// eases keyboard axes toward their target over several frames.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
        public static float GetAxisRaw(string axis)
        {
            if (s_Axes.TryGetValue(axis, out float v)) return v;
            switch (axis)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
                case "Jump": case "Fire1": return Array.Exists(ButtonKeys(axis), GetKey) ? 1 : 0;
                case "Mouse X": return s_MouseDelta.x * 0.1f;
                case "Mouse Y": return s_MouseDelta.y * 0.1f;
                // An axis or button that isn't set up gives 0 here, and GetButton gives false;
                // Unity throws an ArgumentException.
                default: return 0;
            }
        }
    }
}
