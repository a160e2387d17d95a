// Stand-in for UnityEngine.RectTransformUtility: screen points against UI rectangles; a root canvas covers the screen, rotation and scale are left out.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Rect r = ScreenRect(rect);
            localPoint = new Vector2(screenPoint.x - r.x - rect.pivot.x * r.width, screenPoint.y - r.y - rect.pivot.y * r.height);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Rect r = ScreenRect(rect);
            return screenPoint.x >= r.x && screenPoint.x <= r.x + r.width && screenPoint.y >= r.y && screenPoint.y <= r.y + r.height;
        }

        // The rectangle in screen pixels: the anchors' share of the parent's rectangle, moved by the offsets.
        static Rect ScreenRect(RectTransform rt)
        {
            if (!(rt.parent is RectTransform parent))
            {
                Rect own = rt.rect;
                Vector3 p = rt.GetComponent<Canvas>() != null ? new Vector3(-own.x, -own.y) : rt.position;
                return new Rect(p.x + own.x, p.y + own.y, own.width, own.height);
            }
            Rect pr = ScreenRect(parent);
            float xMin = pr.x + rt.anchorMin.x * pr.width + rt.offsetMin.x, yMin = pr.y + rt.anchorMin.y * pr.height + rt.offsetMin.y;
            float xMax = pr.x + rt.anchorMax.x * pr.width + rt.offsetMax.x, yMax = pr.y + rt.anchorMax.y * pr.height + rt.offsetMax.y;
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
    }
}
