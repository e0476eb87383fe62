// Part of a plain stand-in for the Unity engine: Input (touches, mouse, keys), set by the host for one
// frame through EngineHost.Touch, MouseClick and KeyDown.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static readonly bool[] buttonsDown = new bool[3], buttonsHeld = new bool[3], buttonsUp = new bool[3];
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Count;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        public static bool GetMouseButton(int button) => buttonsHeld[button];
        public static bool GetMouseButtonUp(int button) => buttonsUp[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>By the key's lower-case name: "escape", "space", "r", "1"...</summary>
        public static bool GetKeyDown(string name) => keys.Any(k => NameOf(k) == name.ToLowerInvariant());
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        public static bool GetKey(string name) => GetKeyDown(name);

        static string NameOf(KeyCode k) =>
            k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9 ? ((char)k).ToString() : k.ToString().ToLowerInvariant();

        /// <summary>The end of a frame: touches, buttons and keys go (the mouse stays where it is).</summary>
        internal static void Clear()
        {
            touchList.Clear();
            System.Array.Clear(buttonsDown);
            System.Array.Clear(buttonsHeld);
            System.Array.Clear(buttonsUp);
            keys.Clear();
        }
    }
}
