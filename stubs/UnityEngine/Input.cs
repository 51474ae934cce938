// Stand-in for Unity's Input, KeyCode and Screen, fed by the host: the pointer (mouse button 0) is
// pressed, moved and released between frames, and a key press lasts one frame. The pointer is over UI
// when the host pressed a UI object.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, B = 98, E = 101, F = 102, L = 108, Q = 113, V = 118, W = 119, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public static class Screen
    {
        public static int width => 750;
        public static int height => 1334;
    }

    public static class Input
    {
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>The UI object under the pointer, when the host pressed one.</summary>
        public static GameObject PointerUI { get; private set; }

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKey(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Host: the pointer goes down at a screen position, over a UI object or not.</summary>
        public static void PointerDown(Vector3 position, GameObject ui = null)
        {
            mousePosition = position;
            PointerUI = ui;
            held = down = true;
        }

        public static void PointerMove(Vector3 position) => mousePosition = position;

        public static void PointerUp()
        {
            held = false;
            up = true;
        }

        /// <summary>Host: a key pressed for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            down = false;
            if (up) PointerUI = null;
            up = false;
            keysDown.Clear();
        }

        internal static void Reset()
        {
            held = down = up = false;
            PointerUI = null;
            mousePosition = Vector3.zero;
            keysDown.Clear();
        }
    }
}
