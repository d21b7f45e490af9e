// Stand-in for Unity's Input: keys and mouse as the host presses them. A pressed key or button is down for one frame
// and up the frame after; the axes follow the arrow keys and the mouse's moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static Vector3 _mouseDelta;
        private static float _scroll;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>The host presses a key (or KeyCode.Mouse0..2) for the next frame.</summary>
        public static void Press(KeyCode key)
        {
            Down.Add(key);
        }

        /// <summary>The host moves the mouse.</summary>
        public static void MoveMouse(float x, float y)
        {
            var to = new Vector3(x, y, 0f);
            _mouseDelta += to - mousePosition;
            mousePosition = to;
        }

        /// <summary>The host turns the scroll wheel for the next frame.</summary>
        public static void Scroll(float delta)
        {
            _scroll += delta;
        }

        internal static void EndFrame()
        {
            Up.Clear();
            Up.UnionWith(Down);
            Down.Clear();
            _mouseDelta = Vector3.zero;
            _scroll = 0f;
        }

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKey(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        public static bool GetMouseButtonDown(int button) => Down.Contains(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonUp(int button) => Up.Contains(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse X":
                    return _mouseDelta.x * 0.1f;
                case "Mouse Y":
                    return _mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel":
                    return _scroll;
                default:
                    throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }
    }
}
