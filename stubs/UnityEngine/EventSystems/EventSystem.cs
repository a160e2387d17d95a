// Stand-in for UnityEngine.EventSystems.EventSystem and StandaloneInputModule: the scene's UI event component, current while enabled; the console's click and type are its input.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public int pixelDragThreshold { get; set; } = 10;

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }

    // The console's click and type stand for the mouse and keyboard.
    public class StandaloneInputModule : UIBehaviour
    {
    }
}
