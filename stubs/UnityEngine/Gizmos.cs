// Stand-in for UnityEngine.Gizmos: the editor's scene view drawing; nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
