// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIUtility, TextEditor) and GL: there is no screen, so nothing is drawn and no control is clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
    }

    public sealed class GUISkin
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle textArea { get; set; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft = 0
    }

    public sealed class GUILayoutOption
    {
    }

    // A control shows its value and gives it back unchanged; a button is never pressed.
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
        public static string TextArea(string text, params GUILayoutOption[] options) => text;
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }

    // The system clipboard is this process's own.
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public class TextEditor
    {
        int m_SelectStart, m_SelectEnd;

        public string text { get; set; } = "";

        public void SelectAll()
        {
            m_SelectStart = 0;
            m_SelectEnd = text.Length;
        }

        public void Copy() => GUIUtility.systemCopyBuffer = text.Substring(m_SelectStart, m_SelectEnd - m_SelectStart);
    }

    // Low-level drawing: there is no graphics device, so the lines are not drawn.
    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void Vertex(Vector3 v) { }
        public static void End() { }
    }
}
