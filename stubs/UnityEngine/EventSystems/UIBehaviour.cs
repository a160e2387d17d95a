// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, told when its RectTransform's size changes.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }
}
