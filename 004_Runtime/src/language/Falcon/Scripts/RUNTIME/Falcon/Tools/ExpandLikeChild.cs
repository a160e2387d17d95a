/*
 * Every frame, in edit mode as well as play mode, resizes this UI object to the size of its first
 * active child plus fixed padding, axis by axis. An axis that is not set to expand keeps the
 * object's current size. The resulting width and height can also be copied into a LayoutElement's
 * minimum and preferred sizes.
 */
using Torbebex.Falcon.RUNTIME;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
    [ExecuteInEditMode]
    public class ExpandLikeChild : MonoBehaviour
    {
        public bool expandHorizontaly;
        public bool expandVerticaly;
        public int addHorizontaly;
        public int addVerticaly;
        [ShowOnly]
        public float width;
        [ShowOnly]
        public float height;
        public bool applyXToLayoutMinElementIfExist;
        public bool applyYToLayoutMinElementIfExist;
        public bool applyXToLayoutPreferedElementIfExist;
        public bool applyYToLayoutPreferedElementIfExist;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (transform.childCount == 0) return;

            // Only the first child that is active in the hierarchy counts, in sibling order. For
            // example, with A inactive and B and C active, B sets the size.
            GameObject childActive = null;
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                if (child.activeInHierarchy)
                {
                    childActive = child;
                    break;
                }
            }
            // When every child is inactive nothing is resized, and width and height keep their
            // previous values.
            if (childActive != null)
            {

                Vector2 parentSize = UITools.GetSize(gameObject);
                Vector2 sizeChild = UITools.GetSize(childActive);
                // For example, a child 100 wide with addHorizontaly 10 gives a width of 110 when
                // expandHorizontaly is on. When it is off, the width stays at this object's
                // current width.
                width = expandHorizontaly ? sizeChild.x + addHorizontaly : parentSize.x;
                height = expandVerticaly ? sizeChild.y + addVerticaly : parentSize.y;

                UITools.SetSize(gameObject, new Vector2(width, height));

                // Each flag writes independently, so minimum and preferred sizes can be set
                // together. Without a LayoutElement, only the rect size changes.
                LayoutElement layout = GetComponent<LayoutElement>();
                if (layout != null)
                {
                    if (applyXToLayoutMinElementIfExist) layout.minWidth = width;
                    if (applyYToLayoutMinElementIfExist) layout.minHeight = height;
                    if (applyXToLayoutPreferedElementIfExist) layout.preferredWidth = width;
                    if (applyYToLayoutPreferedElementIfExist) layout.preferredHeight = height;
                }
            }
        }
    }
}
