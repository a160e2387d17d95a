// Stand-in for UnityEngine.Input and Screen: the mouse and keys the tests or the console set, and a screen of fixed size.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();

        /// <summary>The pointer's position in pixels from the screen's lower left corner; set by the tests or the console.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        /// <summary>Holds a key down, or releases it.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                s_Held.Add(key);
            else
                s_Held.Remove(key);
        }
    }

    public enum KeyCode
    {
        E = 101,
        V = 118,
        LeftShift = 304,
        LeftControl = 306
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
    }
}
