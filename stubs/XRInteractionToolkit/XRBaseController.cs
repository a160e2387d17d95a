// Stand-in for the XR Interaction Toolkit's controller: there is no device, the flag is kept.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public abstract class XRBaseController : MonoBehaviour
    {
        public bool enableInputActions { get; set; } = true;
    }
}
