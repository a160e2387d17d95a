// Stand-in for UnityEngine.EventSystems.EventSystem: the scene's UI event component; the console's click and type are its input.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
    }
}
