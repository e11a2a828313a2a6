// Stands in for the Unity engine's Input: reports only what the host feeds through StandInEngine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightApple = 309, LeftApple = 310,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public sealed class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> before = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touchList = new Touch[0];
        internal static Vector3 mouse;
        internal static string typed = "", typedPending = "";

        internal static void NextFrame()
        {
            previous = before;
            before = new HashSet<KeyCode>(held);
            typed = typedPending;
            typedPending = "";
        }
        internal static void ResetAll() { held.Clear(); before.Clear(); previous.Clear(); axes.Clear(); touchList = new Touch[0]; mouse = Vector3.zero; typed = typedPending = ""; }

        public static bool GetKey(KeyCode key) { return before.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return before.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !before.Contains(key) && previous.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// An axis the host never set reads 0 here, while Unity throws an ArgumentException for an
        /// axis name that is not set up in its input manager.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool anyKey { get { return before.Count > 0; } }
        public static bool anyKeyDown { get { return before.Any(k => !previous.Contains(k)); } }
        public static string inputString { get { return typed; } }
        public static Vector3 mousePosition { get { return mouse; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
    }
}
