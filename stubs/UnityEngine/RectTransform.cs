// Stand-in for UnityEngine.RectTransform: a UI object's Transform, with anchors, pivot and size; its rect follows its parent's, a root canvas's is the screen.
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition = Vector2.zero;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => Resize(() => m_AnchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => Resize(() => m_AnchorMax = value);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => Resize(() => m_SizeDelta = value);
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => m_AnchoredPosition = value;
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        // The corners relative to the anchors; setting one moves that corner only, as the engine does.
        public Vector2 offsetMin
        {
            get => new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set => Resize(() =>
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += new Vector2(offset.x * (1f - m_Pivot.x), offset.y * (1f - m_Pivot.y));
            });
        }

        public Vector2 offsetMax
        {
            get => new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y));
            set => Resize(() =>
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += new Vector2(offset.x * m_Pivot.x, offset.y * m_Pivot.y);
            });
        }

        // The size is the anchors' share of the parent's rect plus sizeDelta; the position is around the pivot.
        public Rect rect
        {
            get
            {
                // Any root Canvas takes the screen's size here, whatever its render mode. In Unity
                // only a screen-space canvas is sized by the screen, and a world-space one keeps
                // its own size.
                if (!(parent is RectTransform) && gameObject.GetComponent<Canvas>() != null)
                    return new Rect(-m_Pivot.x * Screen.width, -m_Pivot.y * Screen.height, Screen.width, Screen.height);
                Vector2 parentSize = ParentSize();
                float width = parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float height = parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size) => Resize(() =>
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
                m_SizeDelta.x = size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
            else
                m_SizeDelta.y = size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
        });

        // When the size changes, the engine tells the components of the object and of its children.
        void Resize(System.Action change)
        {
            Vector2 before = rect.size;
            change();
            Vector2 after = rect.size;
            if (after.x == before.x && after.y == before.y)
                return;
            foreach (MonoBehaviour mb in gameObject.GetComponentsInChildren<MonoBehaviour>())
                if (mb.m_Awoken && mb.isActiveAndEnabled)
                    Engine.Send(mb, "OnRectTransformDimensionsChange");
        }

        Vector2 ParentSize() => parent is RectTransform p ? p.rect.size : Vector2.zero;

        // Adding a RectTransform to a GameObject replaces its Transform, in the same place of the hierarchy.
        internal static RectTransform Replace(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform { m_GameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            Transform parent = old.parent;
            if (parent != null)
            {
                rt.SetParent(parent, false);
                parent.m_Children.Remove(rt);
                parent.m_Children[parent.m_Children.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.m_Children.ToArray())
                child.SetParent(rt, false);
            go.m_Components[0] = rt;
            old.m_Destroyed = true;
            return rt;
        }
    }
}
