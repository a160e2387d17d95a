// Stand-in for UnityEngine.EventSystems.BaseEventData and PointerEventData: what a UI event hands its handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    // The console's pointer has no screen position: the event only says that it happened.
    public class PointerEventData : BaseEventData
    {
    }
}
