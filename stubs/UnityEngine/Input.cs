// Stand-in for UnityEngine.Input and Screen: the mouse position the tests or the console set, no keyboard, and a screen of fixed size.
namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The pointer's position in pixels from the screen's lower left corner; set by the tests or the console.</summary>
        public static Vector3 mousePosition { get; set; }

        // There is no keyboard: no key is ever held.
        public static bool GetKey(KeyCode key) => false;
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
