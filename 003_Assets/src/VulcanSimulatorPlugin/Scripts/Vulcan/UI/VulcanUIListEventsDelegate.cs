/*
 * Tracks whether the pointer is over and pressed on a UI element, raises a click when the pointer
 * is released while still over it, and passes drag events on to an enclosing ScrollRect. This
 * keeps a list item clickable without stopping its list from scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VulcanUIListEventsDelegate : MonoBehaviour,
    IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public delegate void ClickHandler();

    /// <summary>
    /// Static, so every subscriber hears a release on any instance of this component.
    /// </summary>
    public static event ClickHandler OnClick;
    public bool OnHover;
    public bool PointerDown;

    private ScrollRect m_ScrollRectParent;

    public void Awake()
    {
        // With no ScrollRect ancestor the field stays null and the drag handlers do nothing.
        if (GetComponentInParent<ScrollRect>() != null)
        {
            m_ScrollRectParent = GetComponentInParent<ScrollRect>();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PointerDown = false;
        // A press that is dragged off the element and then released raises no click.
        if (OnHover && OnClick != null)
        {
            OnClick();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PointerDown = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHover = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnHover = false;
    }

    /// <summary>
    /// Because this object implements the drag handlers, drags reach it instead of the ScrollRect
    /// above it. They are forwarded here so the list still scrolls.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (m_ScrollRectParent != null)
        {
            m_ScrollRectParent.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_ScrollRectParent != null)
        {
            m_ScrollRectParent.OnEndDrag(eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (m_ScrollRectParent != null)
        {
            m_ScrollRectParent.OnBeginDrag(eventData);
        }
    }
}
