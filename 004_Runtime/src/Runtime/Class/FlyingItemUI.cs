/*
 * A draggable UI item that follows the mouse while dragged and records where it was dropped. Start
 * reuses or adds a GenericEventsController and routes every pointer event it forwards into
 * OnEvent. BeginDrag turns off raycast hits on the item, Drag moves it under the cursor, and
 * EndDrag turns raycasting back on and stores the drop position. Init looks up the Image,
 * Background and ZoneText children the first time it is needed, and the colour setters call it
 * first. Callbacks given to SetCallbacks run only after the item has updated its own state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torbebex.Falcon.RUNTIME
{
    public class FlyingItemUI : MonoBehaviour
    {
        /// <summary>
        /// Set by pointer Enter and cleared by Exit; nothing in this class reads it.
        /// </summary>
        public bool curseurIsOverMe;
        public GameObject mUILifeSpace;
        /// <summary>
        /// Cleared at each BeginDrag and latched once the cursor enters mUILifeSpace during a drag.
        /// </summary>
        public bool mItemHaveBeenAlreadyGoesInUiLifeSpace;

        public Vector2 mDropedUiPosition =Vector2.zero;
        /// <summary>
        /// Drop point in mUILifeSpace as returned by
        /// UITools.ScreenPosition_to_HomogeneCoordInRectangle, taken from the mouse rather than the
        /// item.
        /// </summary>
        public Vector2 mDropedHomPosition =Vector2.zero;
        /// <summary>
        /// Set on every EndDrag; nothing here clears it.
        /// </summary>
        public bool mHaveBeenDroped;
        /// <summary>
        /// Reset to true on every Init call, so the colour setters also turn movement back on.
        /// </summary>
        public bool mCanBeMoved;


        public GameObject mImage;
        public GameObject mBackground;
        public GameObject mZoneText;

        public Action mOnBeginDrag;
        public Action mOnDrag;
        public Action mOnEndDrag;

        void Start()
        {
            // DisallowMultipleComponent on the controller means this finds the single existing
            // instance or adds one.
            GenericEventsController ec = GetComponent<GenericEventsController>();
            if (ec == null)
            {
                ec = gameObject.AddComponent<GenericEventsController>();
            }

            ec.AddEventCallback(OnEvent);

            Init();


        }
        /// <summary>
        /// mImage doubles as the "already initialised" flag, so references set in the inspector
        /// skip the child lookups entirely.
        /// </summary>
        public void Init()
        {
            mCanBeMoved = true;
            if (mImage != null)
            {
                return;
            }
            mImage = transform.Find("Image").gameObject;
            mBackground = transform.Find("Background").gameObject;
            mZoneText = transform.Find("ZoneText").gameObject;
        }
        public void SetCallbacks(Action onBeginDrag, Action onDrag, Action onEndDrag)
        {
            mOnBeginDrag = onBeginDrag;
            mOnDrag = onDrag;
            mOnEndDrag = onEndDrag;
        }
        void Update()
        {

        }
        public void SetParent(GameObject p)
        {
            this.transform.SetParent(p.transform);
        }
        public void SetUILifeSpace(GameObject g)
        {
            mUILifeSpace = g;
        }
        public void SetText(string t)
        {

            // Needs a "Text" child with a Text component under ZoneText, and mZoneText must
            // already be set by Start, Init or the inspector.
            mZoneText.transform.Find("Text").GetComponent<Text>().text = t;

        }
        public void ShowTextZone(bool show)
        {
            mZoneText.SetActive(show);
        }

        public void SetColor(Color col)
        {
            Init();
            Image mImg = mImage.GetComponent<Image>();
            if (mImg != null) { mImg.color = col; }
        }
        public Color GetColor()
        {
            Init();
            Image mImg = mImage.GetComponent<Image>();
            if (mImg != null) { return mImg.color; }
            return Color.white;
        }
        public void SetBackgroundColor(Color col)
        {
            Init();
            Image mBck = mBackground.GetComponent<Image>();
            if (mBck != null) { mBck.color = col; }
        }
        public void SetTextBackgroundColor(Color col)
        {
            Init();
            // Keeps the zone's current alpha, so only the RGB changes: passing (1,0,0,1) onto a
            // zone with alpha 0.5 gives (1,0,0,0.5).
            col.a = mZoneText.GetComponent<Image>().color.a;
            mZoneText.GetComponent<Image>().color = col;
        }


        public void ShowBackground(bool show)
        {
            mBackground.SetActive(show);
        }

        public void SetRaycastTarget(bool val)
        {
            // Reads the Image on this object itself, not the mImage child.
            GetComponent<Image>().raycastTarget = val;
        }

        public void SetPositionGivingScreenPos(Vector2 screenPos)
        {
            // Three cases. Inside the area, the item moves and the latch is set. Outside before
            // ever entering, it still moves. Outside after entering, it stays put, so once inside
            // it cannot be dragged back out.
            bool ItemIsInUiLifeSpace = UITools.ScreenPointIsInRect(mUILifeSpace, screenPos);
            if (ItemIsInUiLifeSpace)
            {
                mItemHaveBeenAlreadyGoesInUiLifeSpace = true;
            }
            if (ItemIsInUiLifeSpace || !mItemHaveBeenAlreadyGoesInUiLifeSpace)
            {
                // Converts into the parent's rect, because UITools.SetPosition places the item
                // relative to its parent.
                Vector2 p = UITools.ScreenPosition_to_UiInRectangle(transform.parent.gameObject, screenPos);
                UITools.SetPosition(gameObject, p);
            }

        }
        public Vector2 GetPositionUi()
        {
            return UITools.GetPosition(gameObject);
        }

        public void OnEvent(GenericEventsController.eEventType type, BaseEventData eventData)
        {


            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    // Resets the latch so each drag starts free of the life-space limit.
                    mItemHaveBeenAlreadyGoesInUiLifeSpace = false;
                    // Lets raycasts pass through the dragged item to whatever lies beneath it.
                    SetRaycastTarget(false);

                    if (mOnBeginDrag != null)
                        mOnBeginDrag.Invoke();

                    break;
                case GenericEventsController.eEventType.Drag:
                    if (mCanBeMoved)
                        SetPositionGivingScreenPos(Input.mousePosition);

                    if (mOnDrag != null)
                        mOnDrag.Invoke();
                    break;
                case GenericEventsController.eEventType.EndDrag:
                    SetRaycastTarget(true);
                    mDropedUiPosition = UITools.GetPosition(gameObject);
                    mDropedHomPosition = UITools.ScreenPosition_to_HomogeneCoordInRectangle(mUILifeSpace, Input.mousePosition);
                    // Both drop positions are stored before mOnEndDrag runs, so the callback can
                    // read them.
                    mHaveBeenDroped = true;

                    if (mOnEndDrag != null)
                        mOnEndDrag.Invoke();

                    break;
                case GenericEventsController.eEventType.Enter:
                    curseurIsOverMe = true;
                    break;
                case GenericEventsController.eEventType.Exit:
                    curseurIsOverMe = false;
                    break;
                case GenericEventsController.eEventType.Down:
                    break;
                case GenericEventsController.eEventType.Up:
                    break;
            }
        }
    }
}
