// Stand-in for UnityEngine.EventSystems.BaseEventData, PointerEventData and AxisEventData: what a UI event hands its handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    // The console's pointer has no screen position: the event says that it happened, and with which button.
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public InputButton button { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
    }
}
