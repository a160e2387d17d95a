// Stand-in for UnityEngine.UI.LayoutElement, the layout controller interfaces and CanvasUpdateRegistry: sizes a layout would read, kept; no layout pass runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public static class CanvasUpdateRegistry
    {
        // Nothing is drawn, so no graphic is ever being rebuilt.
        public static bool IsRebuildingGraphics() => false;
    }
}
