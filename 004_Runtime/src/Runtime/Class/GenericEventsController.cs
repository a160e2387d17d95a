/*
 * Gathers the Unity EventSystem pointer, drag, move, drop, click and select callbacks into one
 * event, onUIEvents, which is tagged with an eEventType. Listeners can then handle every kind with
 * one switch instead of implementing each handler interface. It also keeps a net count of pointer
 * enters minus exits.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Torbebex.Falcon.RUNTIME
{
    [DisallowMultipleComponent]
    public class GenericEventsController : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IMoveHandler,
    IDropHandler,
    IPointerClickHandler,
    ISelectHandler

    {
        /// <summary>
        /// One value for each handler interface implemented below.
        /// </summary>
        public enum eEventType
        {
            BeginDrag,
            Drag,
            EndDrag,
            Enter,
            Exit,
            Down,
            Up,
            Move,
            Drop,
            Click,
            Select,
        }
        public class UIEventArgs : EventArgs
        {
            public eEventType ev;
            public BaseEventData data;

            public UIEventArgs(eEventType _ev, BaseEventData _data)
            {
                ev = _ev;
                data = _data;
            }
        }

        /// <summary>
        /// Goes up on Enter and down on Exit before listeners are told, so a listener already sees
        /// the updated count.
        /// </summary>
        public int mouseOnCount = 0;
        public event EventHandler<UIEventArgs> onUIEvents;


        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// The lambda wrapper means a given cb cannot be removed on its own, and adding the same cb
        /// twice makes it run twice per event.
        /// </summary>
        public void AddEventCallback(Action<eEventType, BaseEventData> cb)
        {
            (this.onUIEvents) += (ev, args) =>
            {
                cb(args.ev, args.data);
            };

        }
        /// <summary>
        /// Removes every subscriber, including any added directly to onUIEvents.
        /// </summary>
        public void RemoveAllEventCallback()
        {
            (this.onUIEvents) = null;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // With no subscribers the null-conditional makes this a no-op, and the same holds for
            // every handler below.
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.BeginDrag, eventData));
        }

        public void OnDrag(PointerEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Drag, eventData));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.EndDrag, eventData));
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Down, eventData));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Up, eventData));
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            mouseOnCount++;
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Enter, eventData));
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            mouseOnCount--;
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Exit, eventData));
        }
        public void OnMove(AxisEventData eventData)
        {
            // Move events carry AxisEventData, which is passed on as BaseEventData, so listeners
            // must cast it to read the direction.
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Move, eventData));
        }

        public void OnDrop(PointerEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Drop, eventData));
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Click, eventData));
        }

        public void OnSelect(BaseEventData eventData)
        {
            onUIEvents?.Invoke(this, new GenericEventsController.UIEventArgs(eEventType.Select, eventData));

        }

    }
}
