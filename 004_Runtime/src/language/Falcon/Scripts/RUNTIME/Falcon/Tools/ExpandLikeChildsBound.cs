/*
 * Every frame, in edit mode and play mode, resizes this UI object to the bounding box of its
 * active children that have a RectTransform, plus padding. Each child's box starts at the position
 * UITools reports and extends by the child's rect size. The extent of the combined box becomes
 * this object's size and can be copied into a LayoutElement's minimum width and height.
 */
using Torbebex.Falcon.RUNTIME;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Torbebex.Falcon.RUNTIME
{
    [ExecuteInEditMode]
    public class ExpandLikeChildsBound : MonoBehaviour
    {
        public int addHorizontaly;
        public int addVerticaly;
        [ShowOnly]
        public float width;
        [ShowOnly]
        public float height;
        public bool applyXToLayoutElementIfExist;
        public bool applyYToLayoutElementIfExist;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (transform.childCount == 0) return;

            // Starting begin at MaxValue and end at MinValue lets the first counted child set both
            // corners.
            Vector2 begin = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 end = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.activeInHierarchy)
                {
                    RectTransform rt = child.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        Vector2 pos = UITools.GetPosition(child);
                        Vector2 size = rt.rect.size;
                        if (pos.x < begin.x) begin.x = pos.x;
                        if (pos.y < begin.y) begin.y = pos.y;

                        // Far edges are position plus size. For example, children at x 0 width 50
                        // and at x 80 width 30 give begin.x 0 and end.x 110.
                        if (pos.x + size.x > end.x) end.x = pos.x + size.x;
                        if (pos.y + size.y > end.y) end.y = pos.y + size.y;

                    }
                }
            }
            // If begin is still above end, no child was counted and the size is left unchanged.
            if (begin.x > end.x) return;


            // Only the extent is used, so neither the children nor this object are moved. For the
            // example above with addHorizontaly 10, the width becomes 120.
            Vector2 finaleSize = end - begin + new Vector2(addHorizontaly, addVerticaly);
            UITools.SetSize(gameObject, finaleSize);
            width = finaleSize.x;
            height = finaleSize.y;


            LayoutElement layout = GetComponent<LayoutElement>();
            if (layout != null)
            {
                if (applyXToLayoutElementIfExist) layout.minWidth = width;
                if (applyYToLayoutElementIfExist) layout.minHeight = height;
            }
        }
    }
}
