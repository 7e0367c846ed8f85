// Stand-in for UnityEngine.Input and Cursor (Unity engine stand-in, see README.md). The state is
// fed by the player's input device (and by tests) through StandIn.InputState; a key pressed
// between frames is down during the next frame.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return InputState.held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return InputState.down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return InputState.up.Contains(key);
        }

        public static bool anyKeyDown
        {
            get { return InputState.down.Count > 0; }
        }

        public static string inputString
        {
            get { return InputState.typed; }
        }

        public static Vector3 mousePosition
        {
            get { return InputState.mousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return InputState.scroll; }
        }

        /// <summary>"Mouse X" and "Mouse Y" are the mouse movement of this frame.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X": return InputState.mouseDelta.x;
                case "Mouse Y": return InputState.mouseDelta.y;
                default: return 0f;
            }
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What the keyboard and mouse did: changes made between frames take effect at the start of the next frame.</summary>
    public static class InputState
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static string typed = "";
        internal static Vector3 mousePosition;
        internal static Vector2 mouseDelta, scroll;

        static readonly HashSet<KeyCode> pressing = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releasing = new HashSet<KeyCode>();
        static string typing = "";
        static Vector2 moving, scrolling;

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pressing.Clear();
            releasing.Clear();
            typed = typing = "";
            mouseDelta = scroll = moving = scrolling = Vector2.zero;
            mousePosition = Vector3.zero;
        }

        /// <summary>Presses a key and holds it until Release.</summary>
        public static void Press(KeyCode key)
        {
            pressing.Add(key);
            if (key >= KeyCode.Space && key <= KeyCode.Z)
            {
                typing += (char)key;
            }
        }

        public static void Release(KeyCode key)
        {
            releasing.Add(key);
        }

        /// <summary>Presses a key for one frame.</summary>
        public static void Tap(KeyCode key)
        {
            Press(key);
            Release(key);
        }

        public static void MoveMouse(float dx, float dy)
        {
            moving += new Vector2(dx, dy);
        }

        public static void Scroll(float dy)
        {
            scrolling += new Vector2(0f, dy);
        }

        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var key in pressing)
            {
                if (held.Add(key))
                {
                    down.Add(key);
                }
            }
            // A key tapped between two frames is down in the first and up in the next.
            foreach (var key in releasing)
            {
                if (!pressing.Contains(key) && held.Remove(key))
                {
                    up.Add(key);
                }
            }
            releasing.IntersectWith(pressing);
            pressing.Clear();
            typed = typing;
            typing = "";
            mouseDelta = moving;
            mousePosition += new Vector3(moving.x, moving.y, 0f);
            scroll = scrolling;
            moving = scrolling = Vector2.zero;
        }
    }
}
