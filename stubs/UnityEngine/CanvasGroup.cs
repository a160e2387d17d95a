// Stand-in for UnityEngine.CanvasGroup: the alpha of a group of UI objects, kept; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
