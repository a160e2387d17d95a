/*
 * Forwards this object's EventSystem pointer callbacks (enter, exit, down, up and click) to five
 * UnityEvents, which can be wired in the Inspector or from code. The PointerEventData is dropped,
 * so listeners learn only that the event happened.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Torbebex.Falcon.RUNTIME
{
    public class OnPointerEvent : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Each event is created here, so it is non-null even when the component is added from
        /// script. Listeners set in the Inspector are deserialized into it.
        /// </summary>
        public UnityEvent onPointerEnter = new UnityEvent();
        public UnityEvent onPointerExit = new UnityEvent();
        public UnityEvent onPointerDown = new UnityEvent();
        public UnityEvent onPointerUp = new UnityEvent();
        public UnityEvent onPointerClick = new UnityEvent();

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.Invoke();
        }
    }
}
